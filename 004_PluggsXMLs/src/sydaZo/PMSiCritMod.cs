/*
 * Reads and writes the per-site internet fields of a criterion through the base table's GetValeur
 * and SetValeur, keyed by the MagicNumber of a site row. AddSiCritMod creates the row for a site
 * and returns the key that the getters and setters then take. Each getter turns a missing value
 * into a default: false, an empty string, a one-element empty array or today's date.
 */
using System;
using RepGestionBase.Replication;

namespace sydaZo
{
    /// <summary>
    /// Données Internet d'un critère (table si_critmod), une ligne par site : publication, toujours en stock (flags bit 0),
    /// libellé, description, résumé et date de publication
    /// </summary>
    public class PMSiCritMod : iCatalog.PluginsBaseSetup.PMSiTable
    {
        public PMSiCritMod() : base("critmod")
        {
        }

        public MagicNumber MagicCritMod
        {
            get { return MagicParent; }
        }

        public static DateTime DefaultNewUntil()
        {
            // DateTime.Today is the local date at 00:00, computed again on each call.
            return DateTime.Today;
        }

        public MagicNumber AddSiCritMod(long NoSiSite)
        {
            return AddSiSite(NoSiSite);
        }

        public bool GetSiCritModPublished(MagicNumber MagicSi)
        {
            // published is stored as an integer; any value above 0 reads as true, and a missing
            // value reads as 0, so false.
            return Convert.ToInt32(GetValeur(MagicSi, "published") ?? 0) > 0;
        }

        public void SetSiCritModPublished(MagicNumber MagicSi, bool Published)
        {
            SetValeur(MagicSi, "published", Published ? 1 : 0);
        }

        public bool GetSiCritModIsAlswaysStock(MagicNumber MagicSi)
        {
            // Only bit 0 of flags is read; the other bits are ignored.
            return (Convert.ToInt32(GetValeur(MagicSi, "flags") ?? 0) & 1) != 0;
        }

        public void SetSiCritModIsAlswaysStock(MagicNumber MagicSi, bool AlwaysStock)
        {
            // A null key is skipped; otherwise bit 0 is cleared and set from AlwaysStock while
            // other bits are kept, so flags 6 with true gives 7 and flags 7 with false gives 6.
            if (MagicSi != null)
                SetValeur(MagicSi, "flags", Convert.ToInt32(GetValeur(MagicSi, "flags") ?? 0) & ~1 | (AlwaysStock ? 1 : 0));
        }

        public string GetSiCritModLibelle(MagicNumber MagicSi)
        {
            return (string)GetValeur(MagicSi, "libelle") ?? "";
        }

        public void SetSiCritModLibelle(MagicNumber MagicSi, string Libelle)
        {
            // The label is stored trimmed; a null argument makes Trim throw.
            SetValeur(MagicSi, "libelle", Libelle.Trim());
        }

        public string[] GetSiCritModDescription(MagicNumber MagicSi)
        {
            // Carriage returns are removed before splitting on line feeds, so "a\r\nb" gives
            // ["a","b"]; a missing description gives [""], not an empty array.
            return ((string)GetValeur(MagicSi, "description") ?? "").Replace("\r", "").Split('\n');
        }

        public void SetSiCritModDescription(MagicNumber MagicSi, string Description)
        {
            // Stored as given, without the trimming applied to label and summary.
            SetValeur(MagicSi, "description", Description);
        }

        public string GetSiCritModSummary(MagicNumber MagicSi)
        {
            return (string)GetValeur(MagicSi, "summary") ?? "";
        }

        public void SetSiCritModSummary(MagicNumber MagicSi, string Summary)
        {
            SetValeur(MagicSi, "summary", Summary.Trim());
        }

        public DateTime GetSiCritModNewUntil(MagicNumber MagicSi)
        {
            return (DateTime?)GetValeur(MagicSi, "new_until") ?? DefaultNewUntil();
        }

        public void SetSiCritModNewUntil(MagicNumber MagicSi, DateTime NewUntil)
        {
            SetValeur(MagicSi, "new_until", NewUntil);
        }
    }
}
