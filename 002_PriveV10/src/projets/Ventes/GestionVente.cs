/*
 * Two dialogs used at the end of a sale, plus layout helpers. AppelImpression asks for the
 * customer's e-mail and returns OK to send, Yes to print or Cancel. GenerationAcompteReservation
 * returns a percentage of the total and whether it is a down payment or a reservation. Fenetres
 * builds translated buttons, buttons that close a form with a given result, and a top-docked flow
 * panel holding controls in the order given.
 */
using System.Windows.Forms;
using AvForm;
using LoadResources;

namespace Ventes.GestionVente
{
    /// <summary>
    /// Ticket de fin de vente : Envoyer par e-mail (OK), Imprimer (Yes, quand OnImpression) ou Annuler
    /// </summary>
    public class AppelImpression : VForm
    {
        private readonly TextBox _Email = new TextBox { Width = 260 };
        internal readonly Button Envoyer;
        /// <summary>
        /// Both fields are set by the caller before showing the form. OnImpression is read only on
        /// Load.
        /// </summary>
        public long? NoMembre;
        public bool OnImpression;

        public string Email
        {
            get { return _Email.Text; }
            set { _Email.Text = value; }
        }

        public AppelImpression()
        {
            Text = LoadPack.Translate("Ticket de caisse");
            ClientSize = new System.Drawing.Size(440, 80);
            // Imprimer closes the form with Yes directly, with no e-mail check.
            Button imprimer = Fenetres.Ferme(this, "Imprimer", DialogResult.Yes);
            Envoyer = Fenetres.Bouton("Envoyer", delegate
            {
                // A blank or whitespace-only e-mail marks the box and keeps the dialog open.
                if (_Email.Text.Trim() == "")
                {
                    new VegaControl.VCtrlHotSpot(_Email, 150994945);
                    return;
                }
                DialogResult = DialogResult.OK;
                Close();
            });
            Fenetres.Range(this, new Label { Text = LoadPack.Translate("E-mail du client"), AutoSize = true }, _Email,
                Envoyer, imprimer, Fenetres.Ferme(this, "Annuler", DialogResult.Cancel));
            // OnImpression must be set before the form is shown; when it is false, the Imprimer
            // button is hidden.
            Load += delegate { imprimer.Visible = OnImpression; };
        }
    }

    /// <summary>
    /// Acompte (ou réservation) sur une commande rappelée : son pourcentage du total
    /// </summary>
    public class GenerationAcompteReservation : VForm
    {
        /// <summary>
        /// Percentage from 0 to 100, starting at 30. Setting P100 outside that range makes
        /// NumericUpDown throw.
        /// </summary>
        private readonly NumericUpDown _P100 = new NumericUpDown { Maximum = 100, Value = 30 };
        /// <summary>
        /// Checked means a down payment, and unchecked means a reservation.
        /// </summary>
        private readonly CheckBox _Acompte = new CheckBox { Checked = true, AutoSize = true };

        public decimal P100
        {
            get { return _P100.Value; }
            set { _P100.Value = value; }
        }

        public bool Acompte
        {
            get { return _Acompte.Checked; }
            set { _Acompte.Checked = value; }
        }

        public GenerationAcompteReservation()
        {
            Text = LoadPack.Translate("Acompte");
            ClientSize = new System.Drawing.Size(440, 80);
            _Acompte.Text = LoadPack.Translate("Acompte (sinon réservation)");
            Fenetres.Range(this, new Label { Text = LoadPack.Translate("Pourcentage du total"), AutoSize = true }, _P100, _Acompte,
                Fenetres.Ferme(this, "Valider", DialogResult.OK), Fenetres.Ferme(this, "Annuler", DialogResult.Cancel));
        }
    }
}

namespace Ventes
{
    internal static class Fenetres
    {
        internal static Button Bouton(string texte, System.EventHandler clic)
        {
            // The text is translated before it is shown, and the button sizes itself to it.
            var bouton = new Button { Text = LoadPack.Translate(texte), AutoSize = true };
            bouton.Click += clic;
            return bouton;
        }

        /// <summary>
        /// Bouton qui ferme la fenêtre avec ce résultat
        /// </summary>
        internal static Button Ferme(Form fenetre, string texte, DialogResult resultat)
        {
            // The result is set before Close, so a modal ShowDialog returns that value.
            return Bouton(texte, delegate
            {
                fenetre.DialogResult = resultat;
                fenetre.Close();
            });
        }

        /// <summary>
        /// Contrôles à la suite, en haut de la fenêtre
        /// </summary>
        internal static FlowLayoutPanel Range(Form fenetre, params Control[] controles)
        {
            // Each call adds a new panel to the form. Callers may change Dock on the returned
            // panel, as the dialogs do to put their button row at the bottom.
            var panneau = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            panneau.Controls.AddRange(controles);
            fenetre.Controls.Add(panneau);
            return panneau;
        }
    }
}
