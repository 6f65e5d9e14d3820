/*
 * Holds the state objects behind the point-of-sale window's end-of-sale work: printing or
 * e-mailing the ticket, invoices, service tickets, cheques, vouchers, prepaid cards, reservation
 * prints and deposit payments. The objects link into chains: TicketServicePrintClosure,
 * SuiviServiceClosure and TicketDeviceClosure reach the sale through TicketPrintClosure and
 * PrintContextClosure. Each print callback receives a ContexteFrontEnd from SGBDM.Action. Device
 * calls run under a lock on the shared _MutexEdition object, so two callbacks never drive the
 * devices at the same moment. Most callbacks also set an AutoResetEvent so a caller blocked in
 * WaitHandle.WaitAll can continue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using logger;
using RepGestionBase;
using LienSGBDM;
using DesignProgress;
using AvForm;
using ImpressionDirect;
using GestionVte.Bons;
using GestionVteBis.TicketService;
using norteRo.Metier.Mouvement;
using norteRo.Metier.Vente;
using piu_Ventes;
using piu_Ventes.CdeClient;
using piu_ClientApi.ExternalApi;
using CustomReports;
using VReport.Formaters;
using piu_Systeme.IMail;

namespace Ventes
{
    #region OVentesNF525
    public partial class OVentesNF525 : AvSaisie.Lieur.IOVentesNF525
    {
        #region Closures

        #region Closure 1
        private sealed partial class FinVenteClosure
        {
            /// <summary>
            /// Chooses between asking for an e-mail address and printing directly. The e-mail
            /// dialog opens only when the user's ticket-by-mail option is on, the sale has no
            /// external sale line, and the sale window's Ticket setting is not zero. The result
            /// code is 0 for nothing, 1 for a client-requested print and 2 for an e-mail.
            /// </summary>
            internal void PrintTicketOrAskEmail(DesignProgress.Traitment t)
            {
                // This local is captured by both delegates below, so each one reads and writes the
                // same variable.
                int typedeImpressionTicket = 0;
                if (Parametre.CurrentUser.Params.LocalComportement.OptionsTicketMail && !metierdebit.GetLigVteExterieur() && owner._FenetreVente.Ticket != 0)
                {
                    // envoi par mail
                    // ouverture d'une fenetre permettant de prendre l'adresse email
                    Ventes.GestionVente.AppelImpression appelImpression = new Ventes.GestionVente.AppelImpression();
                    // For a member, the dialog is pre-filled with the card's first mail address
                    // when the card has mail, and it always gets the member number.
                    if (metierdebit.IsMembre())
                    {
                        if (metierdebit.MetierCarteClient.IsMail)
                        {
                            appelImpression.Email = metierdebit.MetierCarteClient.GetMembreMail1();
                        }
                        appelImpression.NoMembre = metierdebit.MetierCarteClient.GetCarteClientNoMembre();
                    }
                    appelImpression.OnImpression = true;
                    // Runs when the dialog hands control back to the sale window. The choice is
                    // read from the dialog's DialogResult at that moment.
                    appelImpression.ApresParentReactive += delegate (object sender, EventArgs e)
                    {
                        // Yes means print (code 1, and FinImpressionTicket is told true). OK means
                        // e-mail (code 2). For example, DialogResult.OK gives 2 and calls
                        // FinImpressionTicket with false.
                        if (appelImpression.DialogResult == DialogResult.OK || appelImpression.DialogResult == DialogResult.Yes)
                        {
                            typedeImpressionTicket = 2;
                            if (appelImpression.DialogResult == DialogResult.Yes)
                            {
                                typedeImpressionTicket = 1;
                            }
                            // url is passed by ref, so FinImpressionTicket can set the payment
                            // link that is checked further down.
                            owner.FinImpressionTicket(metierdebit, metierdebitold, isclone, ref url, appelImpression.Email, appelImpression.DialogResult == DialogResult.Yes);
                            // Queues the client document for the chosen code through a
                            // TicketTypeClosure, because this delegate can run after the code at
                            // the end of the method.
                            SGBDM.Action(owner._FenetreVente.GetForm(), new TicketTypeClosure { typedeImpressionTicket = typedeImpressionTicket, printTicket = this }.PrintClientDocument);
                        }
                        else
                        {
                            // Any other result counts as a cancel. The cash drawer opens if the
                            // sale requires it. If the current debit already has a sale line
                            // number, a blank debit replaces it and is shown.
                            if (metierdebit.IsOpenTiroir())
                            {
                                SGBDM.Action(owner._FenetreVente.GetForm(), delegate (LienSGBDM.ContexteFrontEnd c)
                                {
                                    ParamIDirect.OptionIDirect.PortTiroir.OpenTiroir(c);
                                });
                            }
                            if (owner._MetierDebit != null)
                            {
                                long? noLigVte = owner._MetierDebit.GetLigVteNoLigVte();
                                if (noLigVte != null)
                                {
                                    owner.InitNewDebit(null, null, false, "", null);
                                    owner.AfficheDebit();
                                }
                            }
                        }
                        // The link is opened in the default handler only when FinImpressionTicket
                        // returned a non-empty url and the ParamsSolPayOpen user setting is on.
                        if (url != "" && Parametre.CurrentUser.Params.GetBool("ParamsSolPayOpen"))
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                    };
                    // The callback above does the rest of the e-mail path once the dialog hands
                    // control back.
                    appelImpression.ShowOwned(owner._FenetreVente.GetForm());
                }
                else
                {
                    // impression normal
                    typedeImpressionTicket = 1;
                    // Direct printing passes an empty e-mail address and keeps
                    // FinImpressionTicket's default for the final argument.
                    owner.FinImpressionTicket(metierdebit, metierdebitold, isclone, ref url, "");
                    if (url != "" && Parametre.CurrentUser.Params.GetBool("ParamsSolPayOpen"))
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                }
                // In the direct branch the code is 1 here, so ImpressionDemandeClient is queued.
                // In the e-mail branch the value depends on whether the dialog callback has
                // already run.
                if (typedeImpressionTicket != 0)
                {
                    SGBDM.Action(owner._FenetreVente.GetForm(), delegate (LienSGBDM.ContexteFrontEnd c)
                    {
                        switch (typedeImpressionTicket)
                        {
                            case 1:
                                metierdebit.ImpressionDemandeClient(c, true);
                                break;
                            case 2:
                                metierdebit.ImpressionEmail(c, true);
                                break;
                        }
                    });
                }
            }

            /// <summary>
            /// Starts a new blank debit only when the current one exists and already has a sale
            /// line number. A debit that has no number is left as it is.
            /// </summary>
            internal void ResetDebit()
            {
                if (owner._MetierDebit != null)
                {
                    long? noLigVte = owner._MetierDebit.GetLigVteNoLigVte();
                    if (noLigVte != null)
                    {
                        owner.InitNewDebit(null, null, false, "", null);
                        owner.AfficheDebit();
                    }
                }
            }
        }
        #endregion

        #region Closure 2
        /// <summary>
        /// Carries the print choice (1 or 2) and the FinVenteClosure whose sale it applies to, so
        /// the choice can be printed later inside a database action.
        /// </summary>
        private sealed class TicketTypeClosure
        {
            public int typedeImpressionTicket;
            public OVentesNF525.FinVenteClosure printTicket;

            /// <summary>
            /// Code 1 prints the client-requested document and code 2 sends the e-mail version. Any
            /// other value does nothing.
            /// </summary>
            internal void PrintClientDocument(LienSGBDM.ContexteFrontEnd c)
            {
                switch (typedeImpressionTicket)
                {
                    case 1:
                        printTicket.metierdebit.ImpressionDemandeClient(c, true);
                        break;
                    case 2:
                        printTicket.metierdebit.ImpressionEmail(c, true);
                        break;
                }
            }
        }
        #endregion

        #region Closure 3
        /// <summary>
        /// Dialog-close handler that records the choice in a shared TicketTypeClosure instead of a
        /// local, so a later PrintClientDocument call on that object uses it.
        /// </summary>
        private sealed class AppelImpressionClosure
        {
            public Ventes.GestionVente.AppelImpression appelImpression;

            public OVentesNF525.TicketTypeClosure ticketType;

            /// <summary>
            /// Uses the same decision rules as the inline callback in PrintTicketOrAskEmail, but it
            /// does not queue the client document itself.
            /// </summary>
            internal void OnAppelImpressionClosed(object sender, EventArgs e)
            {
                if (appelImpression.DialogResult == DialogResult.OK || appelImpression.DialogResult == DialogResult.Yes)
                {
                    ticketType.typedeImpressionTicket = 2;
                    if (appelImpression.DialogResult == DialogResult.Yes)
                    {
                        ticketType.typedeImpressionTicket = 1;
                    }
                    // The payment url field is passed by ref, so FinImpressionTicket can change it
                    // before the check at the end of this handler.
                    ticketType.printTicket.owner.FinImpressionTicket(ticketType.printTicket.metierdebit, ticketType.printTicket.metierdebitold, ticketType.printTicket.isclone, ref ticketType.printTicket.url, appelImpression.Email, appelImpression.DialogResult == DialogResult.Yes);
                }
                else
                {
                    if (ticketType.printTicket.metierdebit.IsOpenTiroir())
                    {
                        SGBDM.Action(ticketType.printTicket.owner._FenetreVente.GetForm(), delegate (LienSGBDM.ContexteFrontEnd c)
                        {
                            ParamIDirect.OptionIDirect.PortTiroir.OpenTiroir(c);
                        });
                    }
                    if (ticketType.printTicket.owner._MetierDebit != null)
                    {
                        long? noLigVte = ticketType.printTicket.owner._MetierDebit.GetLigVteNoLigVte();
                        if (noLigVte != null)
                        {
                            ticketType.printTicket.owner.InitNewDebit(null, null, false, "", null);
                            ticketType.printTicket.owner.AfficheDebit();
                        }
                    }
                }
                if (ticketType.printTicket.url != "" && Parametre.CurrentUser.Params.GetBool("ParamsSolPayOpen"))
                {
                    System.Diagnostics.Process.Start(ticketType.printTicket.url);
                }
            }
        }
        #endregion

        #region Closure 4
        /// <summary>
        /// Holds the sale being finished and its output settings. email is the address used for
        /// electronic copies. forcePhysique is passed on to every device call so a paper copy is
        /// forced.
        /// </summary>
        private sealed class PrintContextClosure
        {
            public string email;
            public MetierDebit metierdebit;
            public bool forcePhysique;
            public OVentesNF525 owner;
            public MetierDebit metierdebitold;

            /// <summary>
            /// Builds one formatter that holds every report of the sale's invoice. The sale must
            /// have a sale line number, because Value on a null long? throws. It returns null when
            /// no invoice is created or found, or when there are no reports.
            /// </summary>
            internal IPrintableFormater BuildFactureFormater(ContexteMetier ctx)
            {
                MetierFacture metierFacture = MetierFacture.CreateOrFacture(ctx, this.metierdebit.GetLigVteNoLigVte().Value.ToString(), true, null, null, null, null, null, null, null, null, null, null, null, null);
                if (metierFacture != null)
                {
                    // GetFacturesReports can set this flag through ref. The flag feeds the
                    // SPECIMEN marking below.
                    bool last = false;
                    CustomReport[] reports = MetierFacture.GetFacturesReports(ctx, new string[] { metierFacture.GetFactureNoFacture().ToString() }, ref last, "Demande automatique", null);
                    if (reports != null && reports.Length > 0)
                    {
                        // The formatter is marked SPECIMEN when the context is isolated, in school
                        // mode, or when the flag from GetFacturesReports is set. Every report
                        // renders into the same formatter.
                        CustomReportFormater fc = new CustomReportFormater(ctx.IsolatedMode || ctx.ModeEcoleCaisse || last, "SPECIMEN");
                        foreach (CustomReport cr in reports)
                        {
                            cr.RenderInto(ctx, fc, null);
                        }
                        return fc;
                    }
                }
                return null;

            }

            /// <summary>
            /// Returns true only for a UEG_Exception with this specific error id, after telling the
            /// user that an invoice cannot be generated for a sale without items. Any other
            /// exception returns false, so the caller must deal with it.
            /// </summary>
            internal bool HandleFactureError(Exception e)
            {
                UEG_Exception ueg_exception = e as UEG_Exception;
                if (ueg_exception != null && ueg_exception.UError.IdErr == 16777378U)
                {
                    System.Windows.Forms.MessageBox.Show(owner._FenetreVente.GetForm(), LoadResources.LoadPack.Translate("Impossible de générer une facture pour une vente sans article !"), LoadResources.LoadPack.Translate("Erreur"));
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Closure 5
        /// <summary>
        /// Shared state for one sale's device printing. _MutexEdition is the object that every
        /// print callback locks. ticket is the print mode code read by TicketDeviceClosure.
        /// listCpCarte holds the card ids used for label and prepaid-card printing.
        /// </summary>
        private sealed class TicketPrintClosure
        {
            public object _MutexEdition;

            public int ticket;

            public List<long> listCpCarte;

            public OVentesNF525.PrintContextClosure printContext;
        }
        #endregion

        #region Closure 6
        /// <summary>
        /// Links a service ticket's business object to the sale's print state.
        /// </summary>
        private sealed class TicketServiceClosure
        {
            public MetierTicketService metierticketservice;

            public OVentesNF525.TicketPrintClosure ticketPrint;
        }
        #endregion

        #region Closure 7
        /// <summary>
        /// Prints a service ticket. autoEvents[0] is set once the print lock is held, so a waiting
        /// caller can resume while printing continues.
        /// </summary>
        private sealed class TicketServicePrintClosure
        {
            public ImpressionService impressionservice;

            public AutoResetEvent[] autoEvents;

            public string[] message;

            public DateTime? dateprevisionnel;

            public int nombredecopy;

            public OVentesNF525.TicketServiceClosure ticketService;

            internal void PrintTicketService(LienSGBDM.ContexteFrontEnd c)
            {
                lock (ticketService.ticketPrint._MutexEdition)
                {
                    autoEvents[0].Set();
                    // Copy numbers run from 1 to nombredecopy and are passed to TicketService.
                    // With nombredecopy 0 no numbered copy is printed.
                    for (int u = 1; u <= nombredecopy; u++)
                    {
                        ParamIDirect.OptionIDirect.PortTicket.TicketService(c, ticketService.metierticketservice, ticketService.ticketPrint.printContext.email, ticketService.ticketPrint.printContext.metierdebit, message, dateprevisionnel, u, null, ticketService.ticketPrint.printContext.forcePhysique);
                    }
                    // A duplicate is printed with copy number 2 even when that number was already
                    // printed. For example, nombredecopy 2 with a duplicate gives calls numbered
                    // 1, 2 and 2.
                    if (impressionservice.GetDuplicata())
                    {
                        ParamIDirect.OptionIDirect.PortTicket.TicketService(c, ticketService.metierticketservice, ticketService.ticketPrint.printContext.email, ticketService.ticketPrint.printContext.metierdebit, message, dateprevisionnel, 2, null, ticketService.ticketPrint.printContext.forcePhysique);
                    }
                }
            }

        }
        #endregion

        #region Closure 8
        /// <summary>
        /// Close handler for the service-follow-up window. Window is the dialog whose result is
        /// checked, and gestionService supplies the follow-up record.
        /// </summary>
        private sealed class SuiviServiceClosure
        {
            public VForm Window;

            public ModifGestionService gestionService;

            public OVentesNF525.TicketServiceClosure ticketService;

            internal void OnSuiviServiceClosed(object sender, EventArgs e)
            {
                // Only an OK result prints. The copy count comes from the service's InfoService,
                // and the client notes and follow-up number come from the follow-up record.
                if (Window.DialogResult == DialogResult.OK)
                {
                    MetierSuiviService metiersuiviservice = (MetierSuiviService)gestionService.Metier;
                    int nombredecopy = ticketService.metierticketservice.InfoService.NombreDeCopy;
                    AutoResetEvent[] autoEvents = new AutoResetEvent[] { new AutoResetEvent(false) };
                    int u;
                    SGBDM.Action(ticketService.ticketPrint.printContext.owner._FenetreVente.GetForm(), delegate (LienSGBDM.ContexteFrontEnd c)
                    {
                        lock (ticketService.ticketPrint._MutexEdition)
                        {
                            autoEvents[0].Set();
                            // Prints numbered copies 1 to nombredecopy inside one lock, without
                            // the duplicate step that PrintTicketService has.
                            for (u = 1; u <= nombredecopy; u++)
                            {
                                ParamIDirect.OptionIDirect.PortTicket.TicketService(c, ticketService.metierticketservice, ticketService.ticketPrint.printContext.email, ticketService.ticketPrint.printContext.metierdebit, metiersuiviservice.GetTSSuivieNoteClients(), null, u, metiersuiviservice.GetTSSuivieNoTSSuivis(), ticketService.ticketPrint.printContext.forcePhysique);
                            }
                        }
                    });
                    // Blocks for at most 60000 ms until the callback has taken the print lock and
                    // set the event. Printing itself can still be running when this returns.
                    WaitHandle.WaitAll(autoEvents, 60000, true);
                }
            }
        }
        #endregion

        #region Closure 10
        /// <summary>
        /// Prints everything a finished sale produces on the devices. autoEvents[0] is always set
        /// in the finally block, so a waiting caller is released even if a device call throws.
        /// </summary>
        private sealed class TicketDeviceClosure
        {
            public AutoResetEvent[] autoEvents;

            public OVentesNF525.TicketPrintClosure ticketPrint;

            /// <summary>
            /// Each device call takes the lock on its own instead of holding it for the whole
            /// method, so other print callbacks can run between the steps.
            /// </summary>
            internal void PrintTicketAndBande(LienSGBDM.ContexteFrontEnd c)
            {
                try
                {
                    if (ticketPrint.printContext.metierdebit.IsOpenTiroir())
                    {
                        lock (ticketPrint._MutexEdition)
                        {
                            ParamIDirect.OptionIDirect.PortTiroir.OpenTiroir(c);
                        }
                    }
                    // Codes 1, 3 and 4 always take this path. Code 2 takes it only when the sale
                    // has no member. Code 0 skips it and is audited further down.
                    if (ticketPrint.ticket == 1 || ticketPrint.ticket == 3 || ticketPrint.ticket == 4 || (ticketPrint.ticket == 2 && !ticketPrint.printContext.metierdebit.IsMembre()))
                    {
                        lock (ticketPrint._MutexEdition)
                        {
                            // When the ticket printer has no settings, an NF525
                            // printer-unavailable audit entry that carries the sale's formatted
                            // document number is written instead of printing.
                            if (!ParamIDirect.OptionIDirect.PortTicket.IsParametrage)
                            {
                                ULog.ThreadLog.NF525.Audit150_ImprimanteIndisponible(string.Format("Impression ticket {0} aucun paramétre", Signature.FormatNF525DocumentNoInterne((long)ticketPrint.printContext.metierdebit.GetLigVteNoLigVte())), null);
                            }
                            else
                            {
                                ParamIDirect.OptionIDirect.PortTicket.PrintTicket(c, ticketPrint.printContext.metierdebit, false, "Demande automatique", ticketPrint.printContext.email, ticketPrint.printContext.forcePhysique);
                            }
                        }
                        // Prints each voucher created by the debit, tagged with the store number
                        // of the sale day.
                        foreach (MetierBon metierBon in ticketPrint.printContext.metierdebit.GetBonDebit(c))
                        {
                            lock (ticketPrint._MutexEdition)
                            {
                                ListeBon.PrintBon(c, metierBon, ticketPrint.printContext.metierdebit.MetierJourneeVente.GetEntVteNoMagasin().ToString(), ticketPrint.printContext.email, ticketPrint.printContext.metierdebit, ticketPrint.printContext.forcePhysique);
                            }
                        }
                        // When the SiliconSalad setting is on, the codes of the return vouchers
                        // are sent to that service. A failure is only logged as a warning, so the
                        // remaining printing still goes ahead.
                        if (c.UserParams.GetBool("ParamsSiliconSaladUse"))
                        {
                            List<string> codes = new List<string>();
                            foreach (MetierBon bonRetour in ticketPrint.printContext.metierdebit.GetBonRetour())
                            {
                                lock (ticketPrint._MutexEdition)
                                {
                                    codes.Add(bonRetour.GetBonCode());
                                }
                            }
                            try
                            {
                                new SiliconSaladApi(c.UserParams.GetString("ParamsSiliconSaladAdresseServeur"), c.UserParams.GetString("ParamSiliconSaladLogin"), c.UserParams.GetString("ParamSiliconSaladPW")).Customers(codes.ToArray());
                            }
                            catch (Exception ex)
                            {
                                c.Logs.Warning("erreur Silicon Salad " + ex.ToString());
                            }
                        }
                        // Defect messages come from the previous debit's lines, and only from
                        // lines that are both defective and flagged to print a message.
                        foreach (MetierDebit.DetVte detVte in ticketPrint.printContext.metierdebitold.GetDetVtes())
                        {
                            if (detVte.Defectueux)
                            {
                                if (detVte.IsMessageDefectueux)
                                {
                                    lock (ticketPrint._MutexEdition)
                                    {
                                        ParamIDirect.OptionIDirect.PortTicket.MessageDefectueur(c, detVte.Libelle, detVte.Code);
                                    }
                                }
                            }
                        }
                        // Card labels print only when the Eltron card option is on, with one label
                        // for each id in listCpCarte.
                        if (ParamIDirect.OptionIDirect.EltronCarte)
                        {
                            foreach (long cpId in ticketPrint.listCpCarte)
                            {
                                lock (ticketPrint._MutexEdition)
                                {
                                    ParamIDirect.OptionIDirect.PortEltronCarte.PrintEtiquetteCarteInterne(c, cpId.ToString());
                                }
                            }
                        }
                    }
                    if (ticketPrint.ticket == 0)
                    {
                        ULog.ThreadLog.NF525.Audit150_ImprimanteIndisponible(string.Format("Impression ticket {0} désactivée", Signature.FormatNF525DocumentNoInterne((long)ticketPrint.printContext.metierdebit.GetLigVteNoLigVte())), null);
                    }
                    // Codes 3 and 4 call PrintTicket again. The third argument is true only for 3,
                    // and code 4 always forces a physical print.
                    if (ticketPrint.ticket == 3 || ticketPrint.ticket == 4)
                    {
                        // Without braces, the lock covers only the single PrintTicket call that
                        // follows.
                        lock (ticketPrint._MutexEdition)
                        ParamIDirect.OptionIDirect.PortTicket.PrintTicket(c, ticketPrint.printContext.metierdebit, ticketPrint.ticket == 3, "Demande automatique", ticketPrint.printContext.email, ticketPrint.ticket == 4 || ticketPrint.printContext.forcePhysique);
                    }
                    // The cash-register tape is printed for every code, including 0.
                    lock (ticketPrint._MutexEdition)
                    {
                        ParamIDirect.OptionIDirect.PortBand.PrintBandeCaisse(c, ticketPrint.printContext.metierdebit);
                    }
                }
                finally
                {
                    this.autoEvents[0].Set();
                }
            }
        }
        #endregion

        #region Closure 11
        /// <summary>
        /// Pairs a payment line with the device print state, so the cheque and voucher callbacks
        /// can reach both the line and the shared lock.
        /// </summary>
        private sealed class ModRegClosure
        {
            public MetierDebit.ModReg modreg;

            public OVentesNF525.TicketDeviceClosure ticketDevice;
        }
        #endregion

        #region Closure 12
        /// <summary>
        /// Prints a cheque using the given cheque options. The event is set as soon as the shared
        /// print lock is held.
        /// </summary>
        private sealed class ChequeClosure
        {
            public AutoResetEvent[] autoEvents;

            public Port.OptionCheque optionCheque;

            public OVentesNF525.ModRegClosure modRegState;

            internal void PrintCheque(LienSGBDM.ContexteFrontEnd c)
            {
                lock (modRegState.ticketDevice.ticketPrint._MutexEdition)
                {
                    autoEvents[0].Set();
                    ParamIDirect.OptionIDirect.PortCheque.PrintCheque(c, optionCheque);
                }
            }
        }
        #endregion

        #region Closure 13
        /// <summary>
        /// Prints the voucher tied to the stored payment line under the shared print lock.
        /// </summary>
        private sealed class BonCdClosure
        {
            public AutoResetEvent[] autoEvents;

            public OVentesNF525.ModRegClosure modRegState;

            internal void PrintBonCD(LienSGBDM.ContexteFrontEnd c)
            {
                lock (modRegState.ticketDevice.ticketPrint._MutexEdition)
                {
                    autoEvents[0].Set();
                    ParamIDirect.OptionIDirect.PortTicket.PrintBonCD(c, modRegState.modreg);
                }
            }
        }
        #endregion

        #region Closure 14
        /// <summary>
        /// Loads each prepaid card by its id in listCpCarte and prints its ticket. An empty list
        /// prints nothing, but the event is still set.
        /// </summary>
        private sealed class CartePrePayerClosure
        {
            public AutoResetEvent[] autoEvents;

            public OVentesNF525.TicketDeviceClosure ticketDevice;

            internal void PrintCartesPrePayer(LienSGBDM.ContexteFrontEnd c)
            {
                lock (ticketDevice.ticketPrint._MutexEdition)
                {
                    autoEvents[0].Set();
                    foreach (long cpid in ticketDevice.ticketPrint.listCpCarte)
                    {
                        MetierCPCarte cpCarte = MetierCPCarte.LoadFromCPCarte(c, cpid);
                        ParamIDirect.OptionIDirect.PortTicket.TicketCartePrePayer(c, cpCarte, ticketDevice.ticketPrint.printContext.email, ticketDevice.ticketPrint.printContext.metierdebit, ticketDevice.ticketPrint.printContext.forcePhysique);
                    }
                }
            }
        }
        #endregion

        #region Closure 15
        /// <summary>
        /// E-mails the sale's invoice as PDF attachments to the address in the print context.
        /// modeecole is passed by ref to GetFacturesReports, which can change it, and it decides
        /// whether the PDFs are marked SPECIMEN.
        /// </summary>
        private sealed class FactureMailClosure
        {
            public AutoResetEvent[] autoEvents;

            public bool modeecole;

            public OVentesNF525.TicketDeviceClosure ticketDevice;

            internal void SendFactureMail(LienSGBDM.ContexteFrontEnd c)
            {
                lock (ticketDevice.ticketPrint._MutexEdition)
                {
                    autoEvents[0].Set();
                    // The sale must have a sale line number, because Value throws on a null long?.
                    // When no invoice is created or found, nothing is sent.
                    MetierFacture metierFacture = MetierFacture.CreateOrFacture(c, this.ticketDevice.ticketPrint.printContext.metierdebit.GetLigVteNoLigVte().Value.ToString(), true, null, null, null, null, null, null, null, null, null, null, null, null);
                    if (metierFacture != null)
                    {
                        CustomReport[] reports = MetierFacture.GetFacturesReports(c, new string[] { metierFacture.GetFactureNoFacture().ToString() }, ref modeecole, "Demande automatique", null);
                        if (reports != null && reports.Length > 0)
                        {
                            // Each report produces a separate message with one attachment, so an
                            // invoice with two reports sends two e-mails.
                            foreach (CustomReport customReport in reports)
                            {
                                CustomReportFormater fc = new CustomReportFormater(c.IsolatedMode || c.ModeEcoleCaisse || modeecole, "SPECIMEN");
                                UMessage message = new UMessage();
                                message.BigBody = c.UserParams.LocalComportement.OptionVente.ParamsMessageFacturePDF;
                                // The format puts the store name at {1} and the sale date at
                                // {0:d}, which is the short date pattern.
                                message.Subject = LoadResources.LoadPack.StringFormat("Votre Facture de {1} du {0:d}", this.ticketDevice.ticketPrint.printContext.metierdebit.MetierJourneeVente.GetEntVteDateVte(), this.ticketDevice.ticketPrint.printContext.metierdebit.MetierJourneeVente.GetNomMagasin());
                                message.AddRecipient(this.ticketDevice.ticketPrint.printContext.email);
                                // The report is rendered to a PDF file, which is attached
                                // uncompressed with a .pdf extension and named after the subject.
                                message.AddAttachment(RepGestionBase.Utilitaire.IMessage.UMessageAttachment.CreateFromFile(customReport.BuildAndRenderToPDF(c, null, null, null, true, c.IsolatedMode || c.ModeEcoleCaisse || modeecole, "SPECIMEN", new string[] { metierFacture.GetFactureNoFacture().ToString() }), message.Subject, null, true), ".pdf", RepGestionBase.Utilitaire.IMessage.UMessageAttachmentZipMethod.NoCompression, null);
                                message.Send(c, "{{mag}}");
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Closure 17
        /// <summary>
        /// Keeps the form and list that GenereListe needs, so the list can be generated and the
        /// form closed through parameterless delegates.
        /// </summary>
        private sealed class RunListeClosure
        {
            public OVentesNF525 owner;

            public System.Windows.Forms.Form Form;

            public Listes.ListeAvecBouton Liste;

            internal void Run()
            {
                this.owner.GenereListe(this.Form, this.Liste);
            }

            internal void CloseForm()
            {
                this.Form.Close();
            }
        }
        #endregion

        #region Closure 18
        /// <summary>
        /// Close handler for the reservation list. lr is the dialog that supplies the order type,
        /// order number, total and return member.
        /// </summary>
        private sealed class ReservationClosure
        {
            public GestionVteBis.Reservation.ListeReservation lr;

            public OVentesNF525 owner;

            internal void OnReservationClosed(object sender, System.EventArgs e)
            {
                if (lr.DialogResult == DialogResult.OK)
                {
                    // Orders and reservations can take a deposit. A quote is handled separately
                    // further down.
                    if (lr.TypeCommande == MetierCdeClient.TypeCdeClient.Commande
                        || lr.TypeCommande == MetierCdeClient.TypeCdeClient.Reservation)
                    {
                        AcompteClosure acompte = new AcompteClosure();
                        acompte.reservation = this;
                        acompte.no_entcdecli = lr.No_Si_EntCdeCli;
                        acompte.total = lr.MontantTotal;
                        var no_membreret = lr.No_MembreRet;

                        // The deposit dialog opens only for a nonzero total. Pending keystrokes
                        // are flushed first so they cannot reach the new dialog.
                        if (acompte.total != 0)
                        {
                            System.Windows.Forms.SendKeys.Flush();
                            acompte.gar = new Ventes.GestionVente.GenerationAcompteReservation();
                            acompte.gar.ApresParentReactive += new EventHandler(acompte.OnAcompteClosed);
                            acompte.gar.ShowOwned(owner._FenetreVente.GetForm());
                        }

                        ((System.Windows.Forms.Control)owner._FenetreVente.ControlRecherche).Focus();
                        // When the current debit has no member and the dialog returned a member
                        // number, the sale switches to that client. Convert.ToInt64 throws if the
                        // text is not numeric.
                        if (!owner._MetierDebit.IsMembre()
                            && no_membreret != "")
                        {
                            owner.ChangeClient(Convert.ToInt64(no_membreret));
                        }
                    }
                }

                // For a quote, a dictionary with a single Devis entry holding the order number is
                // printed as a reservation document.
                if ((lr.DialogResult == DialogResult.OK)
                    && lr.TypeCommande == MetierCdeClient.TypeCdeClient.Devis)
                {
                    var dict = new Dictionary<MetierCdeClient.TypeCdeClient, List<string>>(); dict.Add(MetierCdeClient.TypeCdeClient.Devis, new List<string>());
                    dict[MetierCdeClient.TypeCdeClient.Devis].Add(lr.No_Si_EntCdeCli);

                    CustomReportFormater liasse = null;

                    // liasse is captured so the formatter built by the first delegate can be
                    // handed to the report viewer by the second. Nothing is shown if it stays
                    // null.
                    SGBDM.Action(lr.FindForm(),
                                 ctx =>
                                 {
                                     liasse = ParamIDirect.OptionIDirect.PortTicket.ImpressionReservation(ctx, dict);
                                 },
                                 dt =>
                                 {
                                     if (liasse != null)
                                     {
                                         LienSGBDM.Impressions.VReporter.LoadPrintEnvAndLaunch(lr, ctx => liasse);
                                     }
                                 });
                }
            }
        }

        #endregion

        #region Closure 19
        /// <summary>
        /// Deposit state for one reservation. total is the order amount and no_entcdecli the order
        /// number, while gar is the dialog where the percentage and deposit kind are chosen.
        /// </summary>
        private sealed class AcompteClosure
        {
            public decimal total;

            public string no_entcdecli;

            public Ventes.GestionVente.GenerationAcompteReservation gar;

            public OVentesNF525.ReservationClosure reservation;

            /// <summary>
            /// On OK, computes the deposit amount, adds it as a negative payment line on the
            /// current debit, and then saves it through SGBDM.Action with SaveAcompte and
            /// OnAcompteSaved.
            /// </summary>
            internal void OnAcompteClosed(object sender, System.EventArgs e)
            {
                if (this.gar.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    AcompteReglementClosure acompteReglement = new AcompteReglementClosure();
                    acompteReglement.acompte = this;
                    // P100 is a percentage of total, and decimal Math.Round rounds to a whole
                    // number, with halves going to the nearest even number. For example, total
                    // 125.50 at 30 gives 37.65, which rounds to 38.
                    decimal montant = Math.Round(this.total * this.gar.P100 / 100);
                    // The amount is capped at the total, so 150 percent of 100 gives 100, not 150.
                    if (montant > this.total)
                    {
                        montant = this.total;
                    }

                    acompteReglement.modreg = null;
                    // The payment code depends on the dialog's Acompte flag: "epa" when it is set
                    // and "era" otherwise. Either way the amount is entered as negative.
                    if (this.gar.Acompte)
                    {
                        acompteReglement.modreg = this.reservation.owner._MetierDebit.AddModReg("epa", -montant, null, null, null);
                    }
                    else
                    {
                        acompteReglement.modreg = this.reservation.owner._MetierDebit.AddModReg("era", -montant, null, null, null);
                    }

                    LienSGBDM.SGBDM.Action(this.reservation.owner._FenetreVente.GetForm(), acompteReglement.SaveAcompte, acompteReglement.OnAcompteSaved, null, "");
                }
            }
        }
        #endregion

        #region Closure 20
        private sealed partial class AcompteReglementClosure
        {
            /// <summary>
            /// Holds the payment line added for the deposit, so the save callbacks can reach it,
            /// and links back to the deposit state.
            /// </summary>
            public MetierDebit.ModReg modreg;

            public OVentesNF525.AcompteClosure acompte;
        }
        #endregion

        #endregion
    }
    #endregion
}
