/*
 * Windows Forms plug-in that registers a counter-sale window under the Ventes menu. The window
 * adds items, payments and voucher redemptions to the debit held by its OVentesNF525 binder and
 * redraws that debit in a monospaced list after each change. Closing the sale, invoices, service
 * tickets, reservations and the sale list are handed to the same binder. The binder receives the
 * window itself, and the day is opened on Load with the store and register numbers taken from the
 * current user's parameters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using AvSaisie.Lieur;
using LienSGBDM;
using LoadResources;
using PlugIns;

namespace Ventes
{
    /// <summary>
    /// Plug-in du point de vente : la fenêtre de vente
    /// </summary>
    public class PluginVentes : Plugin
    {
        protected override string GetName()
        {
            return "Ventes";
        }

        protected override PluginEntry[] GetEntries()
        {
            // One entry: caption, menu path joined by "|", description and the form type to open.
            return new PluginEntry[]
            {
                new VFormPluginEntry(LoadPack.Translate("Caisse"), LoadPack.Translate("&Ventes") + "|" + LoadPack.Translate("&Caisse"), LoadPack.Translate("Vente au comptoir"), typeof(FenetreVente))
            };
        }
    }

    /// <summary>
    /// Fenêtre de vente : les détails et les règlements de la vente en cours ; sa fin et ses documents passent par le lieur NF525
    /// </summary>
    public class FenetreVente : AvForm.VForm, IFenetreVente
    {
        /// <summary>
        /// Created at the end of the constructor. The button delegates read it only when clicked.
        /// </summary>
        internal readonly IOVentesNF525 Lieur;
        private readonly TextBox _Code = new TextBox { Width = 90 }, _Libelle = new TextBox(), _Prix = new TextBox { Width = 60 },
            _Montant = new TextBox { Width = 60 }, _Email = new TextBox { Width = 160 }, _Bon = new TextBox { Width = 90 };
        private readonly CheckBox _Defectueux = new CheckBox { AutoSize = true };
        private readonly ComboBox _Mode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 50 };
        /// <summary>
        /// The range 0 to 4 matches the Ticket codes of IFenetreVente; it starts at 1, printed.
        /// </summary>
        internal readonly NumericUpDown TicketMode = new NumericUpDown { Maximum = 4, Value = 1, Width = 40 };
        private readonly ListBox _Lignes = new ListBox { Dock = DockStyle.Fill, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9) };

        public FenetreVente()
        {
            Text = LoadPack.Translate("Caisse");
            ClientSize = new System.Drawing.Size(760, 480);
            _Defectueux.Text = LoadPack.Translate("Défectueux");
            _Mode.Items.AddRange(new object[] { "CB", "CH", "ES" });
            // Selecting the first item means a payment mode is set from the start.
            _Mode.SelectedIndex = 0;
            Controls.Add(_Lignes);
            Fenetres.Range(this, Etiquette("Code"), _Code, Etiquette("Libellé"), _Libelle, Etiquette("Prix"), _Prix, _Defectueux, Fenetres.Bouton("Ajouter", Ajoute),
                Etiquette("Règlement"), _Mode, _Montant, Fenetres.Bouton("Régler", Regle), Etiquette("Bon d'achat"), _Bon, Fenetres.Bouton("Reprendre le bon", RegleBon), Etiquette("Ticket"), TicketMode,
                Fenetres.Bouton("Encaisser", delegate { Lieur.FinVente(); }), Etiquette("E-mail"), _Email,
                Fenetres.Bouton("Facture", delegate { Lieur.ImpressionFacture(); }), Fenetres.Bouton("Facture par e-mail", delegate { Lieur.EnvoiFacture(_Email.Text); }),
                Fenetres.Bouton("Réservations", delegate { Lieur.RappelReservation(); }), Fenetres.Bouton("Ticket de service", delegate { Lieur.ImpressionTicketService(_Libelle.Text, DateTime.Today.AddDays(7)); }),
                Fenetres.Bouton("Suivi du service", delegate { Lieur.SuiviService(); }), Fenetres.Bouton("Ventes NF525", delegate { Lieur.ListeVentes(); }));
            Lieur = new OVentesNF525(this);
            var p = Parametre.CurrentUser.Params;
            // The store and register numbers are converted when the form loads, so a non-numeric
            // parameter throws there.
            Load += delegate { Lieur.OuvreJournee(Convert.ToInt64(p.GetString("ParamsMagasin")), Convert.ToInt16(p.GetString("ParamsCaisse"))); };
        }

        private static Label Etiquette(string texte)
        {
            return new Label { Text = LoadPack.Translate(texte), AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
        }

        private static decimal? Montant(TextBox texte)
        {
            decimal montant;
            // A comma is turned into a dot before an invariant parse, so "12,50" gives 12.50. A
            // thousands separator then breaks the value: "1,234.5" becomes "1.234.5" and fails.
            if (decimal.TryParse(texte.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out montant))
                return montant;
            // On failure the box is marked, with one code for an empty entry and 0 otherwise. The
            // caller gets null and stops.
            new VegaControl.VCtrlHotSpot(texte, texte.Text.Trim() == "" ? 150994945 : 0);
            return null;
        }

        private void Ajoute(object sender, EventArgs e)
        {
            // The texts and checkbox are read before SGBDM.Action, and the delegate uses these
            // copies.
            string code = _Code.Text, libelle = _Libelle.Text;
            decimal? prix = Montant(_Prix);
            if (prix == null)
                return;
            bool defectueux = _Defectueux.Checked;
            SGBDM.Action(this, c =>
            {
                // Each item is added with quantity 1 at the entered price. An empty label falls
                // back to the code.
                MetierDebit.DetVte det = Lieur.Debit.AddDetail(c, code, TAction.aRien, 1, prix.Value);
                det.Libelle = libelle == "" ? code : libelle;
                det.Defectueux = det.IsMessageDefectueux = defectueux;
            }, t => AfficheDebit(Lieur.Debit));
        }

        private void Regle(object sender, EventArgs e)
        {
            decimal? montant = Montant(_Montant);
            if (montant == null)
                return;
            // Payments are added to the debit without a database context and redrawn at once.
            Lieur.Debit.AddModReg((string)_Mode.SelectedItem, montant.Value, null, null, null);
            AfficheDebit(Lieur.Debit);
        }

        /// <summary>
        /// Règlement par le bon d'achat de ce code ; un bon inconnu ou déjà repris est refusé
        /// </summary>
        private void RegleBon(object sender, EventArgs e)
        {
            string code = _Bon.Text;
            MetierDebit.ModReg bon = null;
            // bon stays null when AddBonModReg returns null. The message is then shown, but the
            // list is still redrawn.
            SGBDM.Action(this, c => bon = Lieur.Debit.AddBonModReg(c, code), t =>
            {
                if (bon == null)
                    MessageBox.Show(this, LoadPack.Translate("Bon d'achat inconnu ou déjà repris"), Text);
                AfficheDebit(Lieur.Debit);
            });
        }

        public Form GetForm()
        {
            return this;
        }

        public int Ticket
        {
            get { return (int)TicketMode.Value; }
        }

        public object ControlRecherche
        {
            get { return _Code; }
        }

        public void AfficheDebit(MetierDebit debit)
        {
            // The list is rebuilt from scratch: the member line, then details, then payments, then
            // the total.
            _Lignes.Items.Clear();
            if (debit.IsMembre())
                _Lignes.Items.Add(LoadPack.StringFormat("Membre {0}", debit.MetierCarteClient.GetCarteClientNoMembre()));
            foreach (MetierDebit.DetVte det in debit.GetDetVtes())
                _Lignes.Items.Add(string.Format("{0,-12} {1,-24} {2,3} {3,10:N2} {4}", det.Code, det.Libelle, det.Qte, det.PVT, det.Defectueux ? LoadPack.Translate("défectueux") : ""));
            foreach (MetierDebit.ModReg mod in debit.GetModRegs())
                _Lignes.Items.Add(string.Format("{0,-41} {1,10:N2}", mod.TypeReg, mod.Rg));
            decimal total = debit.GetDetVtes().Sum(d => d.PVT);
            // Remaining amount is the total minus all payments. For example, details of 10.00 and
            // 5.50 with a 12.00 payment show 15.50 and 3.50.
            _Lignes.Items.Add(LoadPack.StringFormat("Total {0:N2}, reste à régler {1:N2}", total, total - debit.GetModRegs().Sum(m => m.Rg)));
        }
    }
}
