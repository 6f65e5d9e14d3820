/*
 * Lists non-quarantined models with multiple selection and adds one button per plug-in model
 * action. A click creates the action's pluggable type and runs it with a criteria filter. The
 * filter is built from the selected rows, or from every listed row when none is selected. The list
 * itself is filled when the form loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AvForm;
using Browse;
using ExtractionWindow;
using LoadResources;
using PlugIns;
using VegaControl;

namespace Polaris
{
    /// <summary>
    /// Liste de sélection des modèles : chaque action des plug-ins (PluginSelectModele) reçoit le filtre des modèles choisis
    /// (sinon de tous ceux de la liste)
    /// </summary>
    public class SelectionModeles : VForm
    {
        /// <summary>
        /// Each row keeps its no_modele value, which Selection reads back through
        /// GetChampDeReference to build the filter.
        /// </summary>
        public readonly Browse.Browse ListeModeles = new Browse.Browse { Dock = DockStyle.Fill, MultiSelect = true, SqlAddTable = "modele",
            SqlChampDeReference = "no_modele", SqlAddWhere = "quarantaine = 0" };

        public SelectionModeles()
        {
            Text = LoadPack.Translate("Sélection de modèles");
            Width = 640;
            Height = 480;
            ListeModeles.Columns.Add(new BrowseColumnHeader { ChampSQL = "code_modele", Text = LoadPack.Translate("Modèle"), Width = 150 });
            ListeModeles.Columns.Add(new BrowseColumnHeader { ChampSQL = "libelle", Text = LoadPack.Translate("Libellé"), Width = 300 });
            var actions = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            foreach (var entry in PluginHost.GetEntries<PluginSelectModele>())
            {
                var action = new VButton { Text = entry.Titre, AutoSize = true };
                action.Click += (s, e) => Execute(entry);
                actions.Controls.Add(action);
            }
            Controls.Add(ListeModeles);
            Controls.Add(actions);
            Load += (s, e) => ListeModeles.GeneListe();
        }

        /// <summary>
        /// Filtre des articles des modèles choisis
        /// </summary>
        public FrontEndFilterComponent Selection()
        {
            IEnumerable<int> lignes = ListeModeles.SelectedIndices.Cast<int>();
            // An empty selection stands for all rows: with 3 listed models and none selected, rows
            // 0, 1 and 2 are used. An empty list adds no model at all.
            if (!lignes.Any())
                lignes = Enumerable.Range(0, ListeModeles.Items.Count);
            var filtre = new FrontEndFilterComponent();
            filtre.FilterQuery("FROM article, critmod, modele");
            // Every model is excluded first and then each chosen model number is included, so the
            // filter keeps only those models.
            filtre.ExcludeAll("Modele");
            foreach (int ligne in lignes)
                filtre.Include("Modele", Convert.ToString(ListeModeles.GetChampDeReference(ligne)));
            return filtre;
        }

        public void Execute(PluginSelectModele entry)
        {
            var action = (IPluggable)Activator.CreateInstance(entry.PluggableType);
            // The parameters are the Critere kind followed by the filter. The filter is rebuilt on
            // every click, so it always follows the current selection.
            action.RunPlug(entry, new object[] { PluginSelectList.TypeParam.Critere, Selection() });
        }
    }
}
