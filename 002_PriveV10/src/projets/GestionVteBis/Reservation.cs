/*
 * Dialog that lists customer orders, reservations and quotes from si_entcdecli in a Browse grid
 * and fills the grid when the form loads. Choisir copies the selected row's type, reference
 * number, total and member number into public fields, then closes with OK. A caller reads those
 * fields after ShowDialog returns OK.
 */
using System;
using System.Windows.Forms;
using AvForm;
using Browse;
using Listes;
using LoadResources;
using piu_Ventes.CdeClient;
using Ventes;

namespace GestionVteBis.Reservation
{
    /// <summary>
    /// Commandes, réservations et devis des clients (si_entcdecli) : Choisir rend celle de la ligne choisie
    /// </summary>
    public class ListeReservation : VForm
    {
        public MetierCdeClient.TypeCdeClient TypeCommande;
        public string No_Si_EntCdeCli = "";
        public decimal MontantTotal;
        public string No_MembreRet = "";

        /// <summary>
        /// The order of SqlAddColSelect sets the GetCustomData indexes Choisit reads: 0 is
        /// type_cde, 1 is montant_total and 2 is no_membre. Reordering one without the other mixes
        /// up the values.
        /// </summary>
        internal readonly Browse.Browse Commandes = new Browse.Browse { Dock = DockStyle.Fill, SqlAddTable = "si_entcdecli", SqlChampDeReference = "no_si_entcdecli",
            SqlAddColSelect = "type_cde, montant_total, no_membre" };

        public ListeReservation()
        {
            Text = LoadPack.Translate("Commandes, réservations et devis");
            ClientSize = new System.Drawing.Size(560, 360);
            // The Type column casts type_cde to the enum and translates its name. For example, a
            // stored 1 becomes TypeCdeClient.Reservation, then "Reservation", then its
            // translation.
            Commandes.Columns.AddRange(new BColumnHeader[]
            {
                new BrowseColumnHeader { Text = LoadPack.Translate("Type"), ChampSQL = "type_cde", Width = 90, procStyle = (p, t, data) => LoadPack.Translate(((MetierCdeClient.TypeCdeClient)Convert.ToInt32(data[0])).ToString()) },
                new BrowseColumnHeader { Text = LoadPack.Translate("Libellé"), ChampSQL = "libelle", Width = 200 },
                new BrowseColumnHeader { Text = LoadPack.Translate("Total"), ChampSQL = "montant_total", FormatChamp = RepCommon.ColumnCasing.Devise },
                new BrowseColumnHeader { Text = LoadPack.Translate("Acompte"), ChampSQL = "acompte", FormatChamp = RepCommon.ColumnCasing.Devise }
            });
            Controls.Add(Commandes);
            Fenetres.Range(this, Fenetres.Bouton("Choisir", delegate { Choisit(); }), Fenetres.Ferme(this, "Annuler", DialogResult.Cancel)).Dock = DockStyle.Bottom;
            // The query runs when the form is loaded, not when it is built.
            Load += delegate { Commandes.GeneListe(); };
        }

        internal void Choisit()
        {
            // With no valid selection, Choisir does nothing and the dialog stays open.
            if (!Commandes.SelectValide())
                return;
            // All result fields are set before DialogResult, so a caller that sees OK also finds
            // the chosen row's values.
            TypeCommande = (MetierCdeClient.TypeCdeClient)Convert.ToInt32(Commandes.GetCustomData(0));
            No_Si_EntCdeCli = Convert.ToString(Commandes.ChampDeReference);
            MontantTotal = Convert.ToDecimal(Commandes.GetCustomData(1));
            No_MembreRet = Convert.ToString(Commandes.GetCustomData(2));
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
