/*
 * Stock sheet window. Choosing a model in the search field reads its code and label, limits the
 * criteria list to that model's rows with quarantaine = 0, raises EvEventInfo and then notifies
 * the plug-in tabs. Selecting another criterion or tab also notifies them, with a flag that is
 * true only for the tab whose page is shown. The "Modifier le modèle" button opens
 * ParamModeleModif for the current model and the selected criterion. GetNoCritmods gives the
 * selected criterion, or every listed one when none is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AvForm;
using AvTextBox;
using Browse;
using LoadResources;
using Npgsql;
using PlugIns;
using VegaControl;

namespace FicheStock
{
    /// <summary>
    /// Fiche stock d'un modèle : ses critères, le magasin courant et les onglets des plug-ins (conteneurTabForm1),
    /// prévenus par ContextControlChanged quand le modèle, le critère ou l'onglet visible change
    /// </summary>
    public class TabFicheStock : VForm
    {
        public delegate void EventInfoHandler(object sender, EventInfo e);

        public class EventInfo : EventArgs
        {
            public InfoModele InfoCurrentModele;
        }

        public event EventInfoHandler EvEventInfo;

        public readonly AvRechFile Modele = new AvRechFile { TableToUse = AvRechFile.table.modele, Width = 250 };

        public AvMagasin CurrentMagasin { get; } = new AvMagasin { Width = 250, Checked = true };

        /// <summary>
        /// The "FALSE" condition keeps the list empty until ChargeModele replaces it with a model
        /// filter.
        /// </summary>
        public Browse.Browse BrowseCritmod { get; } = new Browse.Browse { Dock = DockStyle.Top, Height = 120, SqlAddTable = "critmod",
            SqlChampDeReference = "no_critmod", SqlAddWhere = "FALSE" };

        protected readonly VTabControl conteneurTabForm1 = new VTabControl { Name = "conteneurTabForm1", Dock = DockStyle.Fill };

        public InfoModele CurrentModele { get; private set; }

        public readonly List<Control> Onglets;

        public TabFicheStock()
        {
            Text = LoadPack.Translate("Fiche stock");
            Width = 960;
            Height = 600;
            BrowseCritmod.Columns.Add(new BrowseColumnHeader { ChampSQL = "no_critmod", Text = LoadPack.Translate("Critère"), Width = 100 });
            // The SQL expression is a subquery that returns the level-1 label of each criterion
            // row.
            BrowseCritmod.Columns.Add(new BrowseColumnHeader { ChampSQL = "(SELECT libelle FROM niveau1 AS n WHERE n.no_niveau1 = critmod.no_niveau1)",
                Text = LoadPack.Translate("Niveau 1"), Width = 200 });
            var modifier = new VButton { Text = LoadPack.Translate("Modifier le modèle"), AutoSize = true };
            var haut = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            haut.Controls.AddRange(new Control[] { new VLabel { Text = LoadPack.Translate("Modèle :"), AutoSize = true }, Modele,
                new VLabel { Text = LoadPack.Translate("Magasin :"), AutoSize = true }, CurrentMagasin, modifier });
            Controls.Add(conteneurTabForm1);
            Controls.Add(BrowseCritmod);
            Controls.Add(haut);
            Onglets = PluginHost.AddTabs(this);

            // A validated choice in the search field reloads the whole sheet for that number.
            Modele.DataValidated += (s, e) => ChargeModele(Modele.ChoixNo);
            BrowseCritmod.SelectedIndexChanged += (s, e) => ContexteChange();
            conteneurTabForm1.SelectedIndexChanged += (s, e) => ContexteChange();
            modifier.Click += (s, e) =>
            {
                // The click does nothing unless a model is loaded and a criterion row is validly
                // selected.
                if (CurrentModele != null && BrowseCritmod.SelectValide())
                    new ParamModeleModif(CurrentModele.NoModele, Convert.ToInt64(BrowseCritmod.ChampDeReference)).ShowOwned(this);
            };
        }

        /// <summary>
        /// Affiche le modèle et ses critères
        /// </summary>
        public void ChargeModele(long NoModele)
        {
            // Cleared first, so a number with no matching row leaves CurrentModele null.
            CurrentModele = null;
            using (var cnx = new NpgsqlConnection(LienSGBDM.SGBDM.ListeConnexions))
            {
                cnx.Open();
                var cmd = new NpgsqlCommand("SELECT code_modele, libelle FROM modele WHERE no_modele = @no", cnx);
                cmd.Parameters.AddWithValue("no", NoModele);
                // Only the first row is read; if there is none, CurrentModele stays null.
                using (var reader = cmd.ExecuteReader())
                    if (reader.Read())
                        CurrentModele = new InfoModele { NoModele = NoModele, CodeModele = Convert.ToString(reader.GetValue(0)), Libelle = Convert.ToString(reader.GetValue(1)) };
            }
            // A direct call with another number brings the search field into line; it is rewritten
            // only when it differs.
            if (Modele.ChoixNo != NoModele)
                Modele.Choix = NoModele.ToString();
            // With model 42 found, the filter reads "quarantaine = 0 AND no_modele = 42"; with no
            // model found it uses 0. The value is a long, so only digits are inserted.
            BrowseCritmod.SqlAddWhere = "quarantaine = 0 AND no_modele = " + (CurrentModele == null ? 0 : NoModele);
            BrowseCritmod.GeneListe();
            // Subscribers receive a null InfoCurrentModele when the model was not found.
            EvEventInfo?.Invoke(this, new EventInfo { InfoCurrentModele = CurrentModele });
            ContexteChange();
        }

        /// <summary>
        /// Critère choisi, sinon tous ceux du modèle
        /// </summary>
        public string[] GetNoCritmods()
        {
            // A valid selection gives a one-element array; otherwise every row's reference is
            // returned in list order, or an empty array if the list has no rows.
            if (BrowseCritmod.SelectValide())
                return new[] { Convert.ToString(BrowseCritmod.ChampDeReference) };
            return Enumerable.Range(0, BrowseCritmod.Items.Count).Select(i => Convert.ToString(BrowseCritmod.GetChampDeReference(i))).ToArray();
        }

        private void ContexteChange()
        {
            // Tabs are not notified when there is no model or the model has no criteria rows.
            if (CurrentModele == null || BrowseCritmod.Items.Count == 0)
                return;
            // Only TabForm entries are notified; the boolean is true for the tab placed on the
            // selected page.
            foreach (var onglet in Onglets.OfType<FormFlottante.TabForm>())
                onglet.ContextControlChanged(this, onglet.Parent == conteneurTabForm1.SelectedTab);
        }
    }
}
