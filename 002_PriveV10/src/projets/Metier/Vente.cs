/*
 * Sale-side business objects read from the database. MetierFacture finds a sale's invoice that is
 * not cancelled, or creates one through the replicator, and builds one text report per invoice
 * from its header, detail lines and payments. MetierCPCarte loads a prepaid card's code and amount
 * and lists the cards sold by a sale. Signature pads a sale line number to twelve digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomReports;
using logger;
using LoadResources;
using RepGestionBase;
using RepGestionBase.Replication;
using static RepCommon.Constantes;

namespace norteRo.Metier.Vente
{
    /// <summary>
    /// Facture (facture) d'une vente
    /// </summary>
    public class MetierFacture
    {
        private long _NoFacture;

        /// <summary>
        /// Facture de la vente, créée si besoin ; une vente sans article n'en a pas (erreur 16777378)
        /// </summary>
        public static MetierFacture CreateOrFacture(ContexteMetier ctx, string noLigVte, bool create, params object[] adresse)
        {
            // Cancelled invoices are ignored. Casting to long? makes FirstOrDefault give null, not
            // 0, when there is none, so "no invoice" stays distinct from a number.
            long? no = ctx.SqlQueryListInt64(string.Format("SELECT no_facture FROM facture WHERE no_ligvte = {0} AND NOT t_annulation", Convert.ToInt64(noLigVte))).Cast<long?>().FirstOrDefault();
            // Without create, a missing invoice gives null instead of an exception.
            if (no == null && create)
            {
                // Before a new invoice is numbered, the sale must have at least one detvte row.
                if (ctx.SqlQueryScalar<long>(string.Format("SELECT COUNT(*) FROM detvte WHERE no_ligvte = {0}", Convert.ToInt64(noLigVte))) == 0)
                    throw new UEG_Exception(16777378U, LoadPack.Translate("Vente sans article"));
                // The new invoice takes the next no_seq value and is dated with the current local
                // time.
                no = ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')");
                ctx.SendToReplicateur(new InsUpdateMagic("facture", new[] { new Field("no_ligvte", Convert.ToInt64(noLigVte)), new Field("date_facture", DateTime.Now) }, no),
                    RepPriorities.Normal, JobTypes.Admin);
            }
            // Null is returned only when there is no invoice and create is false.
            return no == null ? null : new MetierFacture { _NoFacture = no.Value };
        }

        public long GetFactureNoFacture()
        {
            return _NoFacture;
        }

        /// <summary>
        /// Rapport de chaque facture : ses détails, son total et ses règlements ; annulee devient vrai pour une facture annulée
        /// </summary>
        public static CustomReport[] GetFacturesReports(ContexteMetier ctx, string[] noFactures, ref bool annulee, string motif, object options)
        {
            var reports = new List<CustomReport>();
            foreach (string no in noFactures)
            {
                var lignes = new List<string>();
                string titre = "";
                long noLigVte = 0;
                bool annulation = false;
                ctx.SQLReader(string.Format(@"SELECT f.no_ligvte, f.date_facture, f.t_annulation, m.nom FROM facture AS f JOIN ligvte AS l ON (l.no_ligvte = f.no_ligvte)
                    JOIN entvte AS e ON (e.no_entvte = l.no_entvte) LEFT JOIN magasin AS m ON (m.no_magasin = e.no_magasin) WHERE f.no_facture = {0}", Convert.ToInt64(no)), r =>
                {
                    noLigVte = r.DataReader.GetInt64(0);
                    annulation = r.DataReader.GetBoolean(2);
                    titre = LoadPack.StringFormat("Facture {0} du {1:d}, {2}", no, r.DataReader.GetDateTime(1), r.DataReader.IsDBNull(3) ? "" : r.DataReader.GetString(3));
                });
                decimal total = 0;
                ctx.SQLReader(string.Format("SELECT COALESCE(libelle, code), qte, pvt FROM detvte WHERE no_ligvte = {0} ORDER BY no_detvte", noLigVte), r =>
                {
                    // The total sums pvt over the detail lines. For example, lines of 10.00 and
                    // 5.50 give a Total TTC of 15.50.
                    total += r.DataReader.GetDecimal(2);
                    // Label is padded to 30 characters, quantity to 4 and amount to 10, making 46
                    // characters with the spaces.
                    lignes.Add(string.Format("{0,-30} {1,4} {2,10:N2}", r.DataReader.GetString(0), r.DataReader.GetInt32(1), r.DataReader.GetDecimal(2)));
                });
                // The 35-character label plus the 10-wide amount keeps the totals aligned with the
                // 46-character detail lines.
                lignes.Add(string.Format("{0,-35} {1,10:N2}", LoadPack.Translate("Total TTC"), total));
                ctx.SQLReader(string.Format("SELECT t.libelle, g.rg FROM regvte AS g JOIN reglement AS t ON (t.no_reglement = g.no_reglement) WHERE g.no_ligvte = {0} ORDER BY g.no_regvte", noLigVte),
                    r => lignes.Add(string.Format("{0,-35} {1,10:N2}", r.DataReader.GetString(0), r.DataReader.GetDecimal(1))));
                // The motif line comes last, after the payments.
                lignes.Add(motif);
                // The OR means annulee becomes true once any listed invoice is cancelled. This
                // method never sets it back to false.
                annulee |= annulation;
                reports.Add(new CustomReport(titre, lignes));
            }
            return reports.ToArray();
        }
    }

    /// <summary>
    /// Carte prépayée (cpcarte) vendue
    /// </summary>
    public class MetierCPCarte
    {
        private string _Code;
        private decimal _Montant;

        public static MetierCPCarte LoadFromCPCarte(ContexteMetier ctx, long noCPCarte)
        {
            var carte = new MetierCPCarte();
            // With no matching row, the card keeps a null code and a zero amount.
            ctx.SQLReader(string.Format("SELECT code, montant FROM cpcarte WHERE no_cpcarte = {0}", noCPCarte), r =>
            {
                carte._Code = r.DataReader.GetString(0);
                carte._Montant = r.DataReader.GetDecimal(1);
            });
            return carte;
        }

        /// <summary>
        /// Cartes prépayées vendues par la vente
        /// </summary>
        public static List<long> GetCPCartesVente(ContexteMetier ctx, long noLigVte)
        {
            return ctx.SqlQueryListInt64(string.Format("SELECT no_cpcarte FROM cpcarte WHERE no_ligvte = {0} ORDER BY no_cpcarte", noLigVte));
        }

        public string GetCPCarteCode()
        {
            return _Code;
        }

        public decimal GetCPCarteMontant()
        {
            return _Montant;
        }
    }

    public static class Signature
    {
        /// <summary>
        /// Numéro interne NF525 d'un document de vente
        /// </summary>
        public static string FormatNF525DocumentNoInterne(long noLigVte)
        {
            // Pads to twelve digits; for example, 12345 gives "000000012345". Longer numbers are
            // not cut.
            return noLigVte.ToString("D12");
        }
    }
}
