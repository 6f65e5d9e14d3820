using System;
using System.Windows.Forms;
using AvForm;
using LienSGBDM;
using LoadResources;
using RepGestionBase;
using RepGestionBase.Replication;
using Ventes;
using static RepCommon.Constantes;

namespace GestionVteBis.TicketService
{
    public class InfoService
    {
        public int NombreDeCopy = 1;
        public bool Duplicata = true;
    }

    /// <summary>
    /// Ticket de service (ticketservice) : l'article laissé par le client de la vente, sa date prévue
    /// </summary>
    public class MetierTicketService
    {
        private long? _NoTicketService;
        private readonly long? _NoLigVte;
        private readonly string _Libelle;
        private readonly DateTime? _DatePrevision;

        public InfoService InfoService { get; } = new InfoService();

        public MetierTicketService(long? noLigVte, string libelle, DateTime? datePrevision)
        {
            _NoLigVte = noLigVte;
            _Libelle = libelle;
            _DatePrevision = datePrevision;
        }

        public long? GetTicketServiceNo()
        {
            return _NoTicketService;
        }

        public void Sauvegarde(ContexteMetier ctx)
        {
            _NoTicketService = _NoTicketService ?? ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')");
            ctx.SendToReplicateur(new InsUpdateMagic("ticketservice", new[] { new Field("no_ligvte", _NoLigVte), new Field("libelle", _Libelle), new Field("date_prevision", _DatePrevision),
                new Field("nombre_copy", InfoService.NombreDeCopy), new Field("duplicata", InfoService.Duplicata) }, _NoTicketService), RepPriorities.Normal, JobTypes.Admin);
        }
    }

    /// <summary>
    /// Options d'impression d'un ticket de service
    /// </summary>
    public class ImpressionService
    {
        private readonly MetierTicketService _Ticket;

        public ImpressionService(MetierTicketService ticket)
        {
            _Ticket = ticket;
        }

        public bool GetDuplicata()
        {
            return _Ticket.InfoService.Duplicata;
        }
    }

    /// <summary>
    /// Suivi (tssuivi) d'un ticket de service : la note pour le client
    /// </summary>
    public class MetierSuiviService
    {
        private long _NoTSSuivi;
        private readonly long? _NoTicketService;
        private readonly string _NoteClient;

        public MetierSuiviService(long? noTicketService, string noteClient)
        {
            _NoTicketService = noTicketService;
            _NoteClient = noteClient;
        }

        public string[] GetTSSuivieNoteClients()
        {
            return _NoteClient.Replace("\r", "").Split('\n');
        }

        public long GetTSSuivieNoTSSuivis()
        {
            return _NoTSSuivi;
        }

        public void Sauvegarde(ContexteMetier ctx)
        {
            _NoTSSuivi = ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')");
            ctx.SendToReplicateur(new InsUpdateMagic("tssuivi", new[] { new Field("no_ticketservice", _NoTicketService), new Field("note_client", _NoteClient) }, _NoTSSuivi),
                RepPriorities.Normal, JobTypes.Admin);
        }
    }

    /// <summary>
    /// Suivi d'un ticket de service : Valider enregistre la note pour le client
    /// </summary>
    public class ModifGestionService : VForm
    {
        internal readonly TextBox Note = new TextBox { Multiline = true, Dock = DockStyle.Fill };
        internal readonly Button Valider;

        public object Metier { get; private set; }

        public ModifGestionService(MetierTicketService ticket)
        {
            Text = LoadPack.StringFormat("Suivi du ticket de service {0}", ticket.GetTicketServiceNo());
            ClientSize = new System.Drawing.Size(420, 220);
            Controls.Add(Note);
            Valider = Fenetres.Bouton("Valider", delegate
            {
                var suivi = new MetierSuiviService(ticket.GetTicketServiceNo(), Note.Text);
                SGBDM.Action(this, c => suivi.Sauvegarde(c), t =>
                {
                    Metier = suivi;
                    DialogResult = DialogResult.OK;
                    Close();
                });
            });
            Fenetres.Range(this, Valider, Fenetres.Ferme(this, "Annuler", DialogResult.Cancel)).Dock = DockStyle.Bottom;
        }
    }
}
