/*
 * Service tickets and their follow-up notes. MetierTicketService loads a ticketservice row or
 * sends one to the replicator, and MetierSuiviService sends a tssuivi note tied to a ticket
 * number. The two dialogs let the user write a note for a ticket or pick a saved ticket. Both
 * Sauvegarde methods take keys from the no_seq sequence and send an InsUpdateMagic job. A ticket
 * keeps its number after its first save, so later saves target the same row, while a follow-up
 * draws a fresh number on every save.
 */
using System;
using System.Windows.Forms;
using AvForm;
using Browse;
using LienSGBDM;
using Listes;
using LoadResources;
using RepGestionBase;
using RepGestionBase.Replication;
using Ventes;
using static RepCommon.Constantes;

namespace GestionVteBis.TicketService
{
    /// <summary>
    /// Print options stored with each ticket: one copy and a duplicata unless Load replaces them
    /// with nombre_copy and duplicata.
    /// </summary>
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
        /// <summary>
        /// Null until Load sets it or the first Sauvegarde assigns one. It is the only field of the
        /// ticket that can change after construction.
        /// </summary>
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

        public long? GetTicketServiceNoLigVte()
        {
            return _NoLigVte;
        }

        /// <summary>
        /// Ticket de service enregistré de ce numéro
        /// </summary>
        public static MetierTicketService Load(ContexteMetier ctx, long noTicketService)
        {
            // Load returns null when no row matches.
            MetierTicketService ticket = null;
            ctx.SQLReader(string.Format("SELECT no_ligvte, libelle, date_prevision, nombre_copy, duplicata FROM ticketservice WHERE no_ticketservice = {0}", noTicketService), r =>
            {
                // A NULL no_ligvte or date_prevision stays null and a NULL libelle becomes "". The
                // object initializer can set the private number because the code is inside the
                // same class.
                ticket = new MetierTicketService(r.DataReader.IsDBNull(0) ? (long?)null : r.DataReader.GetInt64(0), r.DataReader.IsDBNull(1) ? "" : r.DataReader.GetString(1),
                    r.DataReader.IsDBNull(2) ? (DateTime?)null : r.DataReader.GetDateTime(2)) { _NoTicketService = noTicketService };
                // nombre_copy and duplicata are read as a plain int and bool.
                ticket.InfoService.NombreDeCopy = r.DataReader.GetInt32(3);
                ticket.InfoService.Duplicata = r.DataReader.GetBoolean(4);
            });
            return ticket;
        }

        public void Sauvegarde(ContexteMetier ctx)
        {
            // The sequence is used only when no number exists yet. For example, a ticket loaded as
            // 42 is sent back under key 42.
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

        /// <summary>
        /// Reads the ticket's InfoService when called, so a change made after construction is seen.
        /// </summary>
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
        /// <summary>
        /// Stays 0 until Sauvegarde runs.
        /// </summary>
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
            // Carriage returns are dropped before splitting on line feeds. For example, "a\r\nb"
            // gives ["a", "b"], and an empty note gives one empty string.
            return _NoteClient.Replace("\r", "").Split('\n');
        }

        public long GetTSSuivieNoTSSuivis()
        {
            return _NoTSSuivi;
        }

        public void Sauvegarde(ContexteMetier ctx)
        {
            // Each call draws a new number, so saving the same object twice sends two jobs with
            // different keys.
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

        /// <summary>
        /// Holds the saved follow-up; null until Valider's save completes.
        /// </summary>
        public object Metier { get; private set; }

        public ModifGestionService(MetierTicketService ticket)
        {
            Text = LoadPack.StringFormat("Suivi du ticket de service {0}", ticket.GetTicketServiceNo());
            ClientSize = new System.Drawing.Size(420, 220);
            Controls.Add(Note);
            Valider = Fenetres.Bouton("Valider", delegate
            {
                // The note text is read when the button is clicked.
                var suivi = new MetierSuiviService(ticket.GetTicketServiceNo(), Note.Text);
                // Metier, the OK result and closing happen in the second delegate passed to
                // SGBDM.Action, not in the save delegate.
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

    /// <summary>
    /// Tickets de service enregistrés (ticketservice) : Choisir rend celui de la ligne choisie
    /// </summary>
    public class ListeTicketService : VForm
    {
        /// <summary>
        /// 0 until a row is chosen.
        /// </summary>
        public long No_TicketService;

        internal readonly Browse.Browse Tickets = new Browse.Browse { Dock = DockStyle.Fill, SqlAddTable = "ticketservice", SqlChampDeReference = "no_ticketservice" };

        public ListeTicketService()
        {
            Text = LoadPack.Translate("Tickets de service");
            ClientSize = new System.Drawing.Size(460, 360);
            Tickets.Columns.AddRange(new BColumnHeader[]
            {
                new BrowseColumnHeader { Text = LoadPack.Translate("Ticket"), ChampSQL = "no_ticketservice", Width = 90 },
                new BrowseColumnHeader { Text = LoadPack.Translate("Libellé"), ChampSQL = "libelle", Width = 200 },
                new BrowseColumnHeader { Text = LoadPack.Translate("Prévu le"), ChampSQL = "date_prevision", Width = 100, FormatChamp = RepCommon.ColumnCasing.Date }
            });
            Controls.Add(Tickets);
            Fenetres.Range(this, Fenetres.Bouton("Choisir", delegate { Choisit(); }), Fenetres.Ferme(this, "Annuler", DialogResult.Cancel)).Dock = DockStyle.Bottom;
        }

        internal void Choisit()
        {
            if (!Tickets.SelectValide())
                return;
            // The grid's reference column is no_ticketservice, converted to a long here.
            No_TicketService = Convert.ToInt64(Tickets.ChampDeReference);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
