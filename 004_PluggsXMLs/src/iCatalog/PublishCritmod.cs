/*
 * Bulk publication form: it lists critères that are not in quarantine, together with their model.
 * The Publier and Retirer buttons send the chosen critères, or every listed one, to Publication
 * with published set to 1 or 0 for the chosen site. Publication looks up the si_critmod rows the
 * site already has, builds one insert-or-update per distinct critère, reuses an existing key or
 * takes a new one from no_seq, and hands all of them to the replicator at once. SetContext can
 * narrow the list to a selection filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AvForm;
using AvTextBox;
using Browse;
using LienSGBDM;
using LoadResources;
using Parametre;
using RepGestionBase.Replication;
using VegaControl;
using static RepCommon.Constantes;

namespace iCatalog
{
    /// <summary>
    /// Publication en masse des produits : les critères choisis (sinon tous ceux de la liste) sont publiés sur le site,
    /// ou retirés (si_critmod.published)
    /// </summary>
    public class PublishCritmod : VForm
    {
        public readonly AvRechFile Site = new AvRechFile { TableToUse = AvRechFile.table.si_site, Width = 250 };

        /// <summary>
        /// LEFT JOIN keeps critères that have no model; the reference field no_critmod is what
        /// CritmodsChoisis reads back for each row.
        /// </summary>
        public readonly Browse.Browse ListeCritmods = new Browse.Browse { Dock = DockStyle.Fill, MultiSelect = true,
            SqlAddTable = "critmod LEFT JOIN modele USING (no_modele)", SqlChampDeReference = "critmod.no_critmod", SqlAddWhere = "critmod.quarantaine = 0" };

        public PublishCritmod()
        {
            Text = LoadPack.Translate("Publication en masse des produits");
            Width = 700;
            Height = 500;
            ListeCritmods.Columns.Add(new BrowseColumnHeader { ChampSQL = "modele.code_modele", Text = LoadPack.Translate("Modèle"), Width = 150 });
            ListeCritmods.Columns.Add(new BrowseColumnHeader { ChampSQL = "modele.libelle", Text = LoadPack.Translate("Libellé"), Width = 250 });
            ListeCritmods.Columns.Add(new BrowseColumnHeader { ChampSQL = "critmod.no_critmod", Text = LoadPack.Translate("Critère"), Width = 100 });
            var publier = new VButton { Text = LoadPack.Translate("Publier"), AutoSize = true };
            var retirer = new VButton { Text = LoadPack.Translate("Retirer du site"), AutoSize = true };
            var haut = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            haut.Controls.AddRange(new Control[] { new VLabel { Text = LoadPack.Translate("Site Internet :"), AutoSize = true }, Site, publier, retirer });
            Controls.Add(ListeCritmods);
            Controls.Add(haut);
            Site.Choix = CurrentUser.Params.LocalComportement.NoWebsiteDefaut;
            publier.Click += (s, e) => Publie(true);
            retirer.Click += (s, e) => Publie(false);
            // SetContext only changes SqlAddWhere and does not regenerate the list, so it has to
            // be called before Load for this listing to use it.
            Load += (s, e) => ListeCritmods.GeneListe();
        }

        /// <summary>
        /// Limite la liste aux critères de la sélection reçue (son filtre, appliqué aux critères et à leurs modèles)
        /// </summary>
        public void SetContext(object Context)
        {
            // Any other context leaves the list as it is.
            var selection = Context as Filters.FilterComponent;
            if (selection == null)
                return;
            var filtre = new ExtractionWindow.FrontEndFilterComponent();
            filtre.FilterQuery("FROM critmod, modele");
            filtre.XMLFilter = selection.XMLFilter;
            // Replaces the whole condition while keeping the quarantine test; the filter's SQL
            // must select critère numbers.
            ListeCritmods.SqlAddWhere = "critmod.quarantaine = 0 AND critmod.no_critmod IN (" + filtre.GetSQL("critmod.no_critmod") + ")";
        }

        /// <summary>
        /// Critères choisis dans la liste, sinon tous ses critères
        /// </summary>
        public List<long> CritmodsChoisis()
        {
            IEnumerable<int> lignes = ListeCritmods.SelectedIndices.Cast<int>();
            // No selected row means every row: with 3 rows and none selected, the indices are 0, 1
            // and 2.
            if (!lignes.Any())
                lignes = Enumerable.Range(0, ListeCritmods.Items.Count);
            return lignes.Select(l => Convert.ToInt64(ListeCritmods.GetChampDeReference(l))).ToList();
        }

        private void Publie(bool Publie)
        {
            // ChoixNo 0 means that no site is chosen: the chooser is flagged and nothing is sent.
            if (Site.ChoixNo == 0)
            {
                Site.CheckMustExist(true);
                return;
            }
            List<long> critmods = CritmodsChoisis();
            using (var ctx = new ContexteFrontEnd(new DesignProgress.Traitment()))
                Publication(ctx, Site.ChoixNo, critmods, Publie);
            MessageBox.Show(this, LoadPack.StringFormat(Publie ? "{0} critère(s) publié(s)." : "{0} critère(s) retiré(s) du site.", critmods.Count), Text);
        }

        /// <summary>
        /// Met si_critmod.published des critères pour le site (la ligne est créée si besoin), en un message au réplicateur
        /// </summary>
        public static void Publication(RepGestionBase.ContexteMetier Ctx, long NoSiSite, IList<long> Critmods, bool Publie)
        {
            // An empty list returns before any query is run, which also avoids an empty IN ().
            if (Critmods.Count == 0)
                return;
            var existants = new Dictionary<long, long>();
            Ctx.SQLReader(string.Format("SELECT no_critmod, no_si_critmod FROM si_critmod WHERE no_si_site = {0} AND no_critmod IN ({1})",
                NoSiSite, string.Join(",", Critmods)), r => existants[Convert.ToInt64(r.DataReader.GetValue(0))] = Convert.ToInt64(r.DataReader.GetValue(1)));
            // Distinct keeps one instruction per critère. The Select runs at ToList below, so each
            // new row asks no_seq for a key at that point: critère 42, already in si_critmod as
            // 900, reuses 900, while critère 43, which is absent, gets nextval.
            var instructions = Critmods.Distinct().Select(c => new InsUpdateMagic("si_critmod", new[] { new Field("no_critmod", c), new Field("no_si_site", NoSiSite),
                new Field("published", Publie ? 1 : 0) }, existants.TryGetValue(c, out long no) ? no : Ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')")));
            Ctx.SendToReplicateur(int.MaxValue, instructions.ToList(), RepPriorities.Normal, JobTypes.Admin, null);
        }
    }
}
