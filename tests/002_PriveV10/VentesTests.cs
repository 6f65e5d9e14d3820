using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GestionVteBis.Reservation;
using GestionVteBis.TicketService;
using ImpressionDirect;
using LienSGBDM;
using LienSGBDM.Impressions;
using Parametre;
using piu_Systeme.IMail;
using ralrifen_Ventes;
using Ventes;
using Ventes.GestionVente;
using Xunit;

namespace Tests.Ventes
{
    /// <summary>
    /// xUnit creates one instance per test, so each test gets its own database, temporary folder
    /// and sale window, all released in Dispose.
    /// </summary>
    public class VentesTests : IDisposable
    {
        private readonly string _Cs = Database.Create();
        private readonly FenetreVente _Fenetre;
        /// <summary>
        /// A Guid in the folder name keeps runs from sharing device or mail files.
        /// </summary>
        private readonly string _Dossier = Path.Combine(Path.GetTempPath(), "polaris-" + Guid.NewGuid().ToString("N"));

        private OVentesNF525 Lieur
        {
            get { return (OVentesNF525)_Fenetre.Lieur; }
        }

        public VentesTests()
        {
            // Devices write text files under this folder, and mails are written as files in the
            // mails folder. Both paths are set before the window is created.
            ImpressionDirect.Port.Dossier = Path.Combine(_Dossier, "peripheriques");
            UMessage.Dossier = Directory.CreateDirectory(Path.Combine(_Dossier, "mails")).FullName;
            ParamIDirect.OptionIDirect = new OptionIDirect();
            CurrentUser.Params.Valeurs["ParamsMagasin"] = "16384";
            CurrentUser.Params.Valeurs["ParamsCaisse"] = "1";
            // Ticket mail is off by default; only the email test turns it on.
            CurrentUser.Params.LocalComportement.OptionsTicketMail = false;
            _Fenetre = new FenetreVente();
            _Fenetre.Show();
            // Tests start only once the window has created its first sale.
            Attend(() => Lieur.Debit != null);
        }

        public void Dispose()
        {
            // ToArray takes a snapshot because disposing removes forms from Application.OpenForms.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                f.Dispose();
            Directory.Delete(_Dossier, true);
        }

        private static void Attend(Func<bool> fini)
        {
            // This polls for up to 20 seconds and pumps messages so UI work and Windows Forms
            // timers run on the test thread. The final assert reports a timeout.
            for (var fin = DateTime.Now.AddSeconds(20); !fini() && DateTime.Now < fin; Thread.Sleep(10))
                Application.DoEvents();
            Assert.True(fini());
        }

        private static string Fichier(string peripherique)
        {
            string chemin = Path.Combine(ImpressionDirect.Port.Dossier, peripherique + ".txt");
            // A device that has written nothing reads as "", so conditions like Contains keep
            // waiting instead of throwing.
            if (!File.Exists(chemin))
                return "";
            // lu en laissant le périphérique écrire : le ticket d'un autre fil peut arriver pendant la lecture
            using (var lecteur = new StreamReader(new FileStream(chemin, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return lecteur.ReadToEnd();
        }

        private T Sql<T>(string sql)
        {
            return SGBDM.Replicateur.NewContexte("test").SqlQueryScalar<T>(sql);
        }

        private static T Fenetre<T>()
        {
            Attend(() => Application.OpenForms.OfType<T>().Any());
            return Application.OpenForms.OfType<T>().Single();
        }

        /// <summary>
        /// Vente de deux articles (le second défectueux), réglée par carte et par chèque ; enregistrée si demandé
        /// </summary>
        private MetierDebit Lignes(bool enregistre)
        {
            var ctx = SGBDM.Replicateur.NewContexte("test");
            MetierDebit debit = Lieur.Debit;
            debit.AddDetail(ctx, "PULL", TAction.aRien, 1, 30m);
            // The chained assignment sets IsMessageDefectueux of the last detail to true, then
            // assigns that same true to Defectueux of the detail AddDetail returned.
            debit.AddDetail(ctx, "ROBE", TAction.aRien, 1, 20m).Defectueux = debit.GetDetVtes().Last().IsMessageDefectueux = true;
            // Payments of 30 + 20 match the two lines of 30 and 20.
            debit.AddModReg("cb", 30m, null, null, null);
            debit.AddModReg("ch", 20m, null, null, null);
            if (enregistre)
                debit.Sauvegarde(ctx, true);
            return debit;
        }

        private void Vente()
        {
            MetierDebit debit = Lignes(false);
            Lieur.FinVente();
            // FinVente replaces the sale before its printing ends, so the test waits for both the
            // new sale and the roll printout.
            Attend(() => Lieur.Debit != debit && Fichier("bande").Contains("ROBE"));
        }

        [Fact]
        public void PrintedSaleGoesToTheDevicesAndTracesTheCustomerRequest()
        {
            Vente();
            Attend(() => Sql<bool>("SELECT impression_demande FROM ligvte"));
            Assert.Contains("PULL", Fichier("ticket"));
            Assert.Contains("Carte bancaire 30", Fichier("ticket"));
            Assert.Contains("ARTICLE DÉFECTUEUX", Fichier("ticket"));
            Assert.Contains("OUVERTURE", Fichier("tiroir"));
            Assert.StartsWith("Chèque de 20", Fichier("cheque"));
            Assert.False(Sql<bool>("SELECT impression_email FROM ligvte"));
        }

        [Fact]
        public void EmailedTicketIsSentAndTracedOnceTheCustomerAnswers()
        {
            CurrentUser.Params.LocalComportement.OptionsTicketMail = true;
            Lignes(false);
            Lieur.FinVente();
            var appel = Fenetre<AppelImpression>();
            // A click with no address leaves the window open; the second click, after the address
            // is set, sends the mail.
            appel.Envoyer.PerformClick();
            Assert.True(appel.Visible);
            appel.Email = "client@example.org";
            appel.Envoyer.PerformClick();
            Attend(() => Sql<bool>("SELECT impression_email FROM ligvte"));
            string mail = File.ReadAllText(Directory.GetFiles(UMessage.Dossier, "*.eml").Single());
            Assert.Contains("To: client@example.org", mail);
            Assert.Contains("PULL", mail);
            // An emailed ticket is neither printed nor traced as a print request.
            Assert.DoesNotContain("PULL", Fichier("ticket"));
            Assert.False(Sql<bool>("SELECT impression_demande FROM ligvte"));
        }

        private class PortVerrou : PortTicket
        {
            public object Mutex;
            public readonly List<bool> Verrous = new List<bool>();

            public override void PrintTicket(ContexteFrontEnd c, MetierDebit debit, bool duplicata, string motif, string email, bool forcePhysique)
            {
                // This records whether the current thread holds the edition mutex while the ticket
                // prints.
                Verrous.Add(Monitor.IsEntered(Mutex));
                base.PrintTicket(c, debit, duplicata, motif, email, forcePhysique);
            }
        }

        [Fact]
        public void TicketModesAuditADisabledTicketSkipMembersAndLockTheDuplicate()
        {
            var port = new PortVerrou { Mutex = Lieur._MutexEdition };
            ParamIDirect.OptionIDirect.PortTicket = port;
            var trace = new StringWriter();
            // The listener captures the trace line written when ticket printing is disabled.
            Trace.Listeners.Add(new TextWriterTraceListener(trace));
            MetierDebit debit = Lignes(true);
            string url = "";
            _Fenetre.TicketMode.Value = 0;
            Lieur.FinImpressionTicket(debit, debit, true, ref url, "");
            Attend(() => Fichier("bande") != "");
            Assert.Empty(port.Verrous);
            // D12 pads the sale number to 12 digits, so 42 is traced as "000000000042".
            Assert.Contains("Impression ticket " + debit.GetLigVteNoLigVte().Value.ToString("D12") + " désactivée", trace.ToString());

            // The member must exist before its card is added to the sale.
            Database.Execute(_Cs, "INSERT INTO membre (no_membre, nom) VALUES (5, 'Durand')");
            debit.AddCarte(SGBDM.Replicateur.NewContexte("test"), null, 5);
            _Fenetre.TicketMode.Value = 2;
            Lieur.FinImpressionTicket(debit, debit, true, ref url, "");
            Assert.Empty(port.Verrous);

            // Mode 3 prints twice, both times under the mutex, and one print is a duplicate.
            _Fenetre.TicketMode.Value = 3;
            Lieur.FinImpressionTicket(debit, debit, true, ref url, "");
            Assert.Equal(new[] { true, true }, port.Verrous);
            Assert.Contains("DUPLICATA", Fichier("ticket"));
        }

        [Fact]
        public void VouchersPrepaidCardsAndCardLabelsOfTheSaleArePrinted()
        {
            MetierDebit debit = Lignes(true);
            long no = debit.GetLigVteNoLigVte().Value;
            Database.Execute(_Cs, "INSERT INTO code VALUES (1, 0, 'BON-1'); INSERT INTO bon (no_bon, no_code, montant, no_ligvte) VALUES (1, 1, 15, " + no + @");
                INSERT INTO cpcarte VALUES (2, " + no + ", 'CP-9', 40)");
            string url = "";
            Lieur.FinImpressionTicket(debit, debit, true, ref url, "");
            Attend(() => Fichier("ticket").Contains("Carte prépayée CP-9"));
            Assert.Contains("Bon d'achat BON-1", Fichier("ticket"));
            Assert.Contains("Carte 2", Fichier("eltron"));
        }

        [Fact]
        public void InvoiceOfTheLastSaleIsPreviewedAndPrinted()
        {
            Vente();
            Lieur.ImpressionFacture();
            var apercu = Fenetre<Apercu>();
            Assert.Contains("PULL", apercu.Texte.Text);
            Assert.DoesNotContain("SPECIMEN", apercu.Texte.Text);
            apercu.Imprimer.PerformClick();
            Assert.Contains("Chèque", Fichier("imprimante"));
            Assert.Equal(1L, Sql<long>("SELECT COUNT(*) FROM facture"));
        }

        [Fact]
        public void InvoiceIsMailedAsPdf()
        {
            Vente();
            Lieur.EnvoiFacture("client@example.org");
            Attend(() => Directory.GetFiles(UMessage.Dossier, "*.eml").Select(File.ReadAllText).Any(t => t.Contains("Subject: Votre Facture de Magasin du")));
            // The PDF is checked as text: its header, and ROBE as a literal string opened by "(",
            // which expects uncompressed page content.
            string pdf = File.ReadAllText(Directory.GetFiles(UMessage.Dossier, "*.pdf").Single());
            Assert.StartsWith("%PDF-1.4", pdf);
            Assert.Contains("(ROBE", pdf);
        }

        [Fact]
        public void ServiceTicketIsPrintedWithItsDuplicateThenWithItsFollowUp()
        {
            Vente();
            Lieur.ImpressionTicketService("Montre", DateTime.Today);
            // The service ticket prints twice, numbered (1) and (2).
            Attend(() => Fichier("ticket").Contains("(2)"));
            Assert.Contains("(1)", Fichier("ticket"));
            var modif = Suivi(Sql<long>("SELECT no_ticketservice FROM ticketservice"));
            modif.Note.Text = "Pile changée";
            modif.Valider.PerformClick();
            Attend(() => Fichier("ticket").Contains("Pile changée"));
            Assert.Equal("Pile changée", Sql<string>("SELECT note_client FROM tssuivi"));
        }

        private ModifGestionService Suivi(long no)
        {
            Lieur.SuiviService();
            var liste = Fenetre<ListeTicketService>();
            liste.Tickets.Selected = liste.Tickets.IndexReference(no.ToString());
            liste.Choisit();
            return Fenetre<ModifGestionService>();
        }

        [Fact]
        public void RecalledReservationTakesARoundedDepositAndItsCustomerAndAQuoteIsPreviewed()
        {
            Database.Execute(_Cs, @"INSERT INTO membre (no_membre, nom, mail) VALUES (5, 'Durand', 'durand@example.org');
                INSERT INTO si_entcdecli (no_si_entcdecli, type_cde, no_membre, libelle, montant_total) VALUES (10, 1, 5, 'Canapé', 199), (11, 2, NULL, 'Cuisine', 5000)");
            Lieur.RappelReservation();
            var liste = Fenetre<ListeReservation>();
            liste.Commandes.Selected = liste.Commandes.IndexReference("10");
            liste.Choisit();
            var acompte = Fenetre<GenerationAcompteReservation>();
            acompte.DialogResult = DialogResult.OK;
            acompte.Close();
            // The deposit on the 199 order is stored rounded to a whole 60.
            Attend(() => Sql<decimal>("SELECT acompte FROM si_entcdecli WHERE no_si_entcdecli = 10") == 60m);
            // The deposit shows on the sale as a negative payment of type EPA.
            Assert.Equal(new[] { "EPA -60" }, Lieur.Debit.GetModRegs().Select(m => m.TypeReg + " " + m.Rg.ToString("0")));
            // The order's customer is attached to the sale after the deposit, so the test waits
            // for it.
            Attend(() => Lieur.Debit.IsMembre());
            Assert.Equal("durand@example.org", Lieur.Debit.MetierCarteClient.GetMembreMail1());

            // Order 11 (type_cde 2, no member) opens a preview instead of the deposit window.
            Lieur.RappelReservation();
            liste = Fenetre<ListeReservation>();
            liste.Commandes.Selected = liste.Commandes.IndexReference("11");
            liste.Choisit();
            Assert.Contains("Cuisine", Fenetre<Apercu>().Texte.Text);
        }

        [Fact]
        public void SecondDepositIsAddedToTheFirst()
        {
            Database.Execute(_Cs, "INSERT INTO si_entcdecli (no_si_entcdecli, type_cde, libelle, montant_total, acompte) VALUES (10, 0, 'Table', 245.50, 98)");
            Lieur.RappelReservation();
            var liste = Fenetre<ListeReservation>();
            liste.Commandes.Selected = liste.Commandes.IndexReference("10");
            liste.Choisit();
            var acompte = Fenetre<GenerationAcompteReservation>();
            acompte.P100 = 10;
            acompte.DialogResult = DialogResult.OK;
            acompte.Close();
            // 10% of 245.50 is 24.55, rounded to 25 and added to the existing 98: 123.
            Attend(() => Sql<decimal>("SELECT acompte FROM si_entcdecli") == 123m);
        }

        /// <summary>
        /// Contrôle de la fenêtre de vente à decalage de celui qui porte ce texte
        /// </summary>
        private Control Champ(string texte, int decalage = 0)
        {
            var controles = _Fenetre.Controls.OfType<FlowLayoutPanel>().Single().Controls.Cast<Control>().ToList();
            // decalage -1 reaches the input just before the button. If no control has the text,
            // FindIndex gives -1 and the index is out of range.
            return controles[controles.FindIndex(c => c.Text == texte) + decalage];
        }

        [Fact]
        public void EmptyOrNonNumericAmountIsRefused()
        {
            ((Button)Champ("Ajouter")).PerformClick();
            // Neither the empty amount nor "abc" may create a line or a payment.
            Champ("Régler", -1).Text = "abc";
            ((Button)Champ("Régler")).PerformClick();
            Assert.Empty(Lieur.Debit.GetDetVtes());
            Assert.Empty(Lieur.Debit.GetModRegs());
        }

        [Fact]
        public void VoucherIsTakenInPaymentByItsCodeAndShownOnTheTicket()
        {
            Database.Execute(_Cs, "INSERT INTO code VALUES (1, 0, 'BON-1'); INSERT INTO bon (no_bon, no_code, montant) VALUES (1, 1, 15)");
            Lignes(false);
            Champ("Reprendre le bon", -1).Text = "BON-1";
            ((Button)Champ("Reprendre le bon")).PerformClick();
            Attend(() => Lieur.Debit.GetBonRetour().Any());
            bool refus = false;
            // Taking the same voucher a second time shows a modal refusal, which the timer closes.
            // refus proves the refusal appeared.
            using (var message = new System.Windows.Forms.Timer { Interval = 50, Enabled = true })
            {
                message.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => { refus = true; f.Close(); });
                ((Button)Champ("Reprendre le bon")).PerformClick();
                Attend(() => refus);
            }
            Assert.Single(Lieur.Debit.GetBonRetour());
            Lieur.FinVente();
            Attend(() => System.Text.RegularExpressions.Regex.IsMatch(Fichier("ticket"), @"RB +15"));
            // The voucher must be printed once, with one payment row, and marked as returned.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Fichier("ticket"), @"RB +15"));
            Assert.Equal("1,1", Sql<long>("SELECT count(*) FROM regvte WHERE no_bon = 1") + "," + Sql<long>("SELECT count(*) FROM bon WHERE date_retour IS NOT NULL"));
        }

        [Fact]
        public void SalesListShowsEachSaleWithItsPayments()
        {
            Vente();
            Lieur.ListeVentes();
            var liste = Fenetre<ListeVentesNF525>();
            // The sale's row is followed by one row per payment, hence three rows and Skip(1).
            Attend(() => liste.Ventes.Items.Count == 3);
            Assert.Equal(new object[] { "Carte bancaire", "Chèque" }, liste.Ventes.Items.Skip(1).Select(i => i.data[1].donnee));
            liste.BFermer.PerformClick();
            Assert.True(liste.IsDisposed);
        }
    }
}
