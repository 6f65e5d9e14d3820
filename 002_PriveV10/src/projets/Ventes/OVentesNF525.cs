/*
 * Links the NF525 sale window to the sale logic. It holds the store's sale day, the sale being
 * entered and the last finished sale. OuvreJournee must run first, since new sales are created
 * from the day it opens. Database work goes through SGBDM.Action, whose second delegate runs after
 * the first. Printing after a sale chains several jobs through Lance, each waiting up to 60
 * seconds for its turn. Invoice, e-mail and service-ticket actions use the last finished sale,
 * falling back to the current one.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using AvSaisie.Lieur;
using DesignProgress;
using GestionVteBis.TicketService;
using ImpressionDirect;
using LienSGBDM;
using norteRo.Metier.Vente;
using piu_Ventes.CdeClient;

namespace Ventes
{
    /// <summary>
    /// Lieur NF525 de la fenêtre de vente : fin de la vente, ticket et périphériques, facture, tickets de service,
    /// rappel des commandes et liste des ventes
    /// </summary>
    public partial class OVentesNF525
    {
        private readonly IFenetreVente _FenetreVente;
        /// <summary>
        /// The sale currently being entered, replaced by a new one after each finished sale.
        /// </summary>
        internal MetierDebit _MetierDebit;
        /// <summary>
        /// The last finished sale, set at the end of FinImpressionTicket. It stays null until a
        /// first sale is printed.
        /// </summary>
        internal MetierDebit _DernierDebit;
        /// <summary>
        /// A single lock object handed to every print closure.
        /// </summary>
        internal readonly object _MutexEdition = new object();
        private MetierJourneeVente _JourneeVente;
        private TicketServiceClosure _TicketService;

        public OVentesNF525(IFenetreVente fenetreVente)
        {
            _FenetreVente = fenetreVente;
        }

        public MetierDebit Debit
        {
            get { return _MetierDebit; }
        }

        /// <summary>
        /// Journée de vente du magasin et de la caisse, puis une vente neuve
        /// </summary>
        public void OuvreJournee(long noMagasin, short caisse)
        {
            SGBDM.Action(_FenetreVente.GetForm(), c =>
            {
                // The sale day is today's, for the given store and register, and is saved before
                // the first sale is created.
                _JourneeVente = MetierJourneeVente.AutoCreateVente(c, DateTime.Today, noMagasin, caisse, true);
                _JourneeVente.Sauvegarde(c, true);
            }, t =>
            {
                // The new empty sale is created only after the day is saved, in the continuation.
                InitNewDebit(null, null, false, "", null);
                AfficheDebit();
            });
        }

        public void InitNewDebit(long? noMembre, long? noVendeur, bool retour, string libelle, MetierDebit origine)
        {
            // Needs _JourneeVente from OuvreJournee. A null seller is passed as 0.
            _MetierDebit = _JourneeVente.CreateDebit(null, noVendeur ?? 0, retour);
            // An empty label leaves the sale label untouched.
            if (libelle != "")
                _MetierDebit.SetLigVteLibelle(libelle);
            if (noMembre != null)
                ChangeClient(noMembre.Value);
        }

        public void AfficheDebit()
        {
            _FenetreVente.AfficheDebit(_MetierDebit);
        }

        public void ChangeClient(long noMembre)
        {
            // The member card is added in the database action, and the sale is redisplayed
            // afterwards.
            SGBDM.Action(_FenetreVente.GetForm(), c => _MetierDebit.AddCarte(c, null, noMembre), t => AfficheDebit());
        }

        /// <summary>
        /// Enregistre la vente puis imprime son ticket, ou le propose par e-mail
        /// </summary>
        public void FinVente()
        {
            // The closure captures the current sale as both the new and the old sale. Saving and
            // the continuation therefore work on that sale, even if _MetierDebit changes
            // meanwhile.
            var fin = new FinVenteClosure { owner = this, metierdebit = _MetierDebit, metierdebitold = _MetierDebit, url = "" };
            SGBDM.Action(_FenetreVente.GetForm(), c => fin.metierdebit.Sauvegarde(c, true), fin.PrintTicketOrAskEmail);
        }

        /// <summary>
        /// Ticket et bande sur les périphériques, puis chèques, facturettes et cartes prépayées, dans l'ordre, et une vente neuve
        /// </summary>
        public void FinImpressionTicket(MetierDebit debit, MetierDebit debitOld, bool isClone, ref string url, string email, bool forcePhysique = false)
        {
            // The ticket and the tape print first. Each Lance waits for its job before the next
            // one starts, which keeps the documents in order.
            var ticketDevice = new TicketDeviceClosure { autoEvents = new[] { new AutoResetEvent(false) }, ticketPrint = Impression(debit, debitOld, email, forcePhysique) };
            Lance(ticketDevice.PrintTicketAndBande, ticketDevice.autoEvents);
            foreach (MetierDebit.ModReg modreg in debit.GetModRegs())
            {
                var modRegState = new ModRegClosure { modreg = modreg, ticketDevice = ticketDevice };
                // Only cheque (CH) and card (CB) payments produce an extra print. Other payment
                // types produce none.
                if (modreg.TypeReg == "CH")
                {
                    var cheque = new ChequeClosure { autoEvents = new[] { new AutoResetEvent(false) }, modRegState = modRegState,
                        optionCheque = new Port.OptionCheque { Montant = modreg.Rg, Ordre = debit.MetierJourneeVente.GetNomMagasin() } };
                    Lance(cheque.PrintCheque, cheque.autoEvents);
                }
                else if (modreg.TypeReg == "CB")
                {
                    var bonCd = new BonCdClosure { autoEvents = new[] { new AutoResetEvent(false) }, modRegState = modRegState };
                    Lance(bonCd.PrintBonCD, bonCd.autoEvents);
                }
            }
            // Prepaid cards print last, and only if the sale has any.
            if (ticketDevice.ticketPrint.listCpCarte.Count > 0)
            {
                var cartes = new CartePrePayerClosure { autoEvents = new[] { new AutoResetEvent(false) }, ticketDevice = ticketDevice };
                Lance(cartes.PrintCartesPrePayer, cartes.autoEvents);
            }
            // The finished sale is recorded before being replaced, so invoice and service-ticket
            // actions still find it.
            _DernierDebit = debit;
            // A cloned sale leaves the sale being entered in place.
            if (!isClone)
            {
                InitNewDebit(null, null, false, "", null);
                AfficheDebit();
            }
        }

        private TicketPrintClosure Impression(MetierDebit debit, MetierDebit debitOld, string email, bool forcePhysique)
        {
            return new TicketPrintClosure
            {
                _MutexEdition = _MutexEdition,
                ticket = _FenetreVente.Ticket,
                listCpCarte = MetierCPCarte.GetCPCartesVente(new ContexteFrontEnd(new Traitment()), debit.GetLigVteNoLigVte() ?? 0),
                printContext = new PrintContextClosure { email = email, metierdebit = debit, forcePhysique = forcePhysique, owner = this, metierdebitold = debitOld }
            };
        }

        /// <summary>
        /// Lance une impression et attend qu'elle ait pris son tour
        /// </summary>
        private void Lance(SGBDM.ActionProc impression, AutoResetEvent[] tour)
        {
            SGBDM.Action(_FenetreVente.GetForm(), impression);
            // Returns once the job signals its event or after 60 seconds, whichever comes first.
            // The wait result is not checked.
            WaitHandle.WaitAll(tour, 60000, true);
        }

        /// <summary>
        /// Facture de la dernière vente, en aperçu
        /// </summary>
        public void ImpressionFacture()
        {
            PrintContextClosure printContext = Impression(_DernierDebit ?? _MetierDebit, _DernierDebit ?? _MetierDebit, "", false).printContext;
            try
            {
                LienSGBDM.Impressions.VReporter.LoadPrintEnvAndLaunch(_FenetreVente.GetForm(), printContext.BuildFactureFormater);
            }
            catch (Exception e)
            {
                // Errors the print context does not handle are rethrown unchanged.
                if (!printContext.HandleFactureError(e))
                    throw;
            }
        }

        /// <summary>
        /// Facture de la dernière vente, envoyée en PDF à l'adresse donnée
        /// </summary>
        public void EnvoiFacture(string email)
        {
            // The invoice is mailed from a print context built on the last sale and the given
            // address.
            var factureMail = new FactureMailClosure { autoEvents = new[] { new AutoResetEvent(false) },
                ticketDevice = new TicketDeviceClosure { ticketPrint = Impression(_DernierDebit ?? _MetierDebit, _DernierDebit ?? _MetierDebit, email, false) } };
            Lance(factureMail.SendFactureMail, factureMail.autoEvents);
        }

        /// <summary>
        /// Ticket de service de la dernière vente : enregistré puis imprimé en ses copies
        /// </summary>
        public void ImpressionTicketService(string libelle, DateTime? datePrevision)
        {
            MetierDebit debit = _DernierDebit ?? _MetierDebit;
            _TicketService = new TicketServiceClosure { metierticketservice = new MetierTicketService(debit.GetLigVteNoLigVte(), libelle, datePrevision), ticketPrint = Impression(debit, debit, "", false) };
            var impression = new TicketServicePrintClosure { impressionservice = new ImpressionService(_TicketService.metierticketservice), autoEvents = new[] { new AutoResetEvent(false) },
                message = new[] { libelle }, dateprevisionnel = datePrevision, nombredecopy = _TicketService.metierticketservice.InfoService.NombreDeCopy, ticketService = _TicketService };
            // The service ticket is saved and printed in the same database action.
            Lance(c =>
            {
                impression.ticketService.metierticketservice.Sauvegarde(c);
                impression.PrintTicketService(c);
            }, impression.autoEvents);
        }

        /// <summary>
        /// Suivi d'un ticket de service enregistré, choisi avec sa vente, imprimé avec ses notes une fois validé
        /// </summary>
        public void SuiviService()
        {
            var liste = new ListeTicketService();
            liste.ApresParentReactive += delegate
            {
                // Closing the list any way other than OK does nothing.
                if (liste.DialogResult != DialogResult.OK)
                    return;
                MetierTicketService ticket = null;
                MetierDebit debit = null;
                SGBDM.Action(_FenetreVente.GetForm(), c =>
                {
                    ticket = MetierTicketService.Load(c, liste.No_TicketService);
                    // If the ticket's sale cannot be loaded, an empty sale of the current day
                    // stands in.
                    debit = MetierDebit.Load(c, ticket.GetTicketServiceNoLigVte()) ?? _JourneeVente.CreateDebit(c, 0, false);
                }, t =>
                {
                    _TicketService = new TicketServiceClosure { metierticketservice = ticket, ticketPrint = Impression(debit, debit, "", false) };
                    var modif = new ModifGestionService(_TicketService.metierticketservice);
                    // The follow-up window's closing handler receives the window and the ticket
                    // context.
                    modif.ApresParentReactive += new SuiviServiceClosure { Window = modif, gestionService = modif, ticketService = _TicketService }.OnSuiviServiceClosed;
                    modif.ShowOwned(_FenetreVente.GetForm());
                });
            };
            liste.ShowOwned(_FenetreVente.GetForm());
        }

        /// <summary>
        /// Rappel d'une commande, d'une réservation ou d'un devis
        /// </summary>
        public void RappelReservation()
        {
            var lr = new GestionVteBis.Reservation.ListeReservation();
            lr.ApresParentReactive += new ReservationClosure { lr = lr, owner = this }.OnReservationClosed;
            lr.ShowOwned(_FenetreVente.GetForm());
        }

        /// <summary>
        /// Liste des ventes NF525 et de leurs règlements
        /// </summary>
        public void ListeVentes()
        {
            var liste = new ListeVentesNF525();
            var run = new RunListeClosure { owner = this, Form = liste, Liste = liste.Ventes };
            // The list is filled when the window is shown, not when it is built.
            liste.Shown += delegate { run.Run(); };
            liste.BFermer.Click += delegate { run.CloseForm(); };
            liste.ShowOwned(_FenetreVente.GetForm());
        }

        private void GenereListe(Form form, Listes.ListeAvecBouton liste)
        {
            form.Cursor = Cursors.WaitCursor;
            liste.GeneListe();
            form.Cursor = Cursors.Default;
        }

        private sealed partial class FinVenteClosure
        {
            public MetierDebit metierdebit;
            public MetierDebit metierdebitold;
            public bool isclone;
            public string url;
            public OVentesNF525 owner;
        }

        private sealed partial class AcompteReglementClosure
        {
            /// <summary>
            /// Acompte pris sur la commande rappelée
            /// </summary>
            internal void SaveAcompte(ContexteFrontEnd c)
            {
                // The down payment is stored as the negative of the payment amount. For example, a
                // payment of 50 stores -50 on the order.
                MetierCdeClient.SetCdeCliAcompte(c, acompte.no_entcdecli, -modreg.Rg);
            }

            internal void OnAcompteSaved(Traitment t)
            {
                // Redisplays the current sale through the window link that owns the recalled
                // order.
                acompte.reservation.owner.AfficheDebit();
            }
        }
    }
}
