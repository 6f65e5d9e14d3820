// Stand-in for the point-of-sale devices of ImpressionDirect (ticket printer, cash drawer, cheque printer, journal band,
// Eltron card printer): each device writes what it is sent at the end of its file in the folder Port.Dossier
// (peripheriques beside the program). A ticket sent to an e-mail address goes to the mail stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GestionVteBis.TicketService;
using LienSGBDM;
using LoadResources;
using norteRo.Metier.Vente;
using piu_Systeme.IMail;
using piu_Ventes.CdeClient;
using VReport.Formaters;

namespace ImpressionDirect
{
    public static class ParamIDirect
    {
        public static OptionIDirect OptionIDirect = new OptionIDirect();
    }

    /// <summary>
    /// Périphériques de la caisse
    /// </summary>
    public class OptionIDirect
    {
        public bool EltronCarte = true;
        public PortTiroir PortTiroir = new PortTiroir();
        public PortTicket PortTicket = new PortTicket();
        public PortCheque PortCheque = new PortCheque();
        public PortBand PortBand = new PortBand();
        public PortEltronCarte PortEltronCarte = new PortEltronCarte();
    }

    public class Port
    {
        public class OptionCheque
        {
            public decimal Montant;
            public string Ordre;
        }

        public static string Dossier = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "peripheriques");

        private readonly string _Nom;

        public Port(string nom)
        {
            _Nom = nom;
        }

        public void Ecrit(string texte)
        {
            Directory.CreateDirectory(Dossier);
            File.AppendAllText(Path.Combine(Dossier, _Nom + ".txt"), texte + Environment.NewLine + "--------" + Environment.NewLine);
        }

        /// <summary>
        /// Texte d'un ticket : le magasin, le numéro NF525, les détails, le total et les règlements
        /// </summary>
        protected static string Ticket(MetierDebit debit)
        {
            var t = new StringBuilder();
            t.AppendLine(LoadPack.StringFormat("Ticket {0} du {1:d}", Signature.FormatNF525DocumentNoInterne(debit.GetLigVteNoLigVte() ?? 0), debit.MetierJourneeVente.GetEntVteDateVte()));
            t.AppendLine(debit.MetierJourneeVente.GetNomMagasin());
            foreach (MetierDebit.DetVte det in debit.GetDetVtes())
                t.AppendLine(string.Format("{0,-24} {1,3} {2,10:N2}", det.Libelle ?? det.Code, det.Qte, det.PVT));
            t.AppendLine(string.Format("{0,-28} {1,10:N2}", LoadPack.Translate("TOTAL"), debit.GetDetVtes().Sum(d => d.PVT)));
            foreach (MetierDebit.ModReg mod in debit.GetModRegs())
                t.AppendLine(string.Format("{0,-28} {1,10:N2}", mod.TypeReg, mod.Rg));
            return t.ToString();
        }
    }

    public class PortTiroir : Port
    {
        public PortTiroir() : base("tiroir") { }

        public void OpenTiroir(ContexteFrontEnd c)
        {
            Ecrit(LoadPack.Translate("OUVERTURE DU TIROIR"));
        }
    }

    public class PortTicket : Port
    {
        public bool IsParametrage = true;

        public PortTicket() : base("ticket") { }

        /// <summary>
        /// Sort un document : par e-mail à l'adresse donnée, sur papier sans adresse ou quand forcePhysique
        /// </summary>
        public void Sort(ContexteFrontEnd c, string texte, string email, bool forcePhysique)
        {
            if (!string.IsNullOrEmpty(email))
            {
                var message = new UMessage { Subject = texte.Split('\n')[0].Trim(), BigBody = texte };
                message.AddRecipient(email);
                message.Send(c, "{{mag}}");
            }
            if (string.IsNullOrEmpty(email) || forcePhysique)
                Ecrit(texte);
        }

        public virtual void PrintTicket(ContexteFrontEnd c, MetierDebit debit, bool duplicata, string motif, string email, bool forcePhysique)
        {
            Sort(c, (duplicata ? LoadPack.Translate("DUPLICATA") + Environment.NewLine : "") + Ticket(debit) + motif, email, forcePhysique);
        }

        public void TicketService(ContexteFrontEnd c, MetierTicketService ticket, string email, MetierDebit debit, string[] message, DateTime? datePrevisionnel, int copie, long? noSuivi, bool forcePhysique)
        {
            var t = new StringBuilder(LoadPack.StringFormat("Ticket de service {0} ({1})", ticket.GetTicketServiceNo(), copie)).AppendLine();
            if (datePrevisionnel != null)
                t.AppendLine(LoadPack.StringFormat("Prévu le {0:d}", datePrevisionnel));
            if (noSuivi != null)
                t.AppendLine(LoadPack.StringFormat("Suivi {0}", noSuivi));
            Sort(c, t.Append(string.Join(Environment.NewLine, message)).ToString(), email, forcePhysique);
        }

        public void MessageDefectueur(ContexteFrontEnd c, string libelle, string code)
        {
            Ecrit(LoadPack.StringFormat("ARTICLE DÉFECTUEUX\n{0} {1}", libelle, code));
        }

        public void PrintBonCD(ContexteFrontEnd c, MetierDebit.ModReg modreg)
        {
            Ecrit(LoadPack.StringFormat("Carte bancaire {0:N2} {1}", modreg.Rg, modreg.TransacId));
        }

        public void TicketCartePrePayer(ContexteFrontEnd c, MetierCPCarte carte, string email, MetierDebit debit, bool forcePhysique)
        {
            Sort(c, LoadPack.StringFormat("Carte prépayée {0} : {1:N2}", carte.GetCPCarteCode(), carte.GetCPCarteMontant()), email, forcePhysique);
        }

        /// <summary>
        /// Liasse des commandes, réservations ou devis donnés
        /// </summary>
        public CustomReportFormater ImpressionReservation(ContexteFrontEnd c, Dictionary<MetierCdeClient.TypeCdeClient, List<string>> commandes)
        {
            var liasse = new CustomReportFormater(false, "");
            foreach (var type in commandes)
                foreach (string no in type.Value)
                {
                    MetierCdeClient cde = MetierCdeClient.Load(c, no);
                    liasse.AjoutePage(LoadPack.StringFormat("{0} {1}", LoadPack.Translate(type.Key.ToString()), no),
                        new[] { cde.GetLibelle(), LoadPack.StringFormat("Total {0:N2}", cde.GetMontantTotal()) });
                }
            return liasse;
        }
    }

    public class PortCheque : Port
    {
        public PortCheque() : base("cheque") { }

        public void PrintCheque(ContexteFrontEnd c, OptionCheque option)
        {
            Ecrit(LoadPack.StringFormat("Chèque de {0:N2} à l'ordre de {1}, le {2:d}", option.Montant, option.Ordre, DateTime.Today));
        }
    }

    public class PortBand : Port
    {
        public PortBand() : base("bande") { }

        public void PrintBandeCaisse(ContexteFrontEnd c, MetierDebit debit)
        {
            Ecrit(Ticket(debit));
        }
    }

    public class PortEltronCarte : Port
    {
        public PortEltronCarte() : base("eltron") { }

        public void PrintEtiquetteCarteInterne(ContexteFrontEnd c, string noCarte)
        {
            Ecrit(LoadPack.StringFormat("Carte {0}", noCarte));
        }
    }
}
