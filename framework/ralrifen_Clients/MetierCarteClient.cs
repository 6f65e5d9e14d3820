/*
 * Holds one customer card of a member: loads the member's mail and highest non-quarantined card
 * number, takes new field values through setters, and writes the card row in one replication
 * message.
 */
using System;
using RepGestionBase;
using RepGestionBase.Replication;
using static RepCommon.Constantes;

namespace ralrifen_Clients
{
    /// <summary>
    /// Carte de client d'un membre
    /// </summary>
    public class MetierCarteClient
    {
        /// <summary>
        /// Emission date defaults to when the object was created, unless SetCarteClientDateEmit
        /// replaces it.
        /// </summary>
        private DateTime _DateEmit = DateTime.Now;
        private long _NoTypeCarte;
        private long? _NoMembre;
        private long? _NoCarteClient;
        private string _Mail;

        /// <summary>
        /// Dernière carte du membre, avec son adresse e-mail
        /// </summary>
        public static MetierCarteClient LoadFromMembre(ContexteMetier ctx, long? noMembre)
        {
            var carte = new MetierCarteClient { _NoMembre = noMembre };
            // A null member number is queried as 0; with no member row both mail and card number
            // stay null while the member number is kept.
            ctx.SQLReader(string.Format("SELECT m.mail, (SELECT MAX(no_carteclient) FROM carteclient WHERE no_membre = m.no_membre AND quarantaine = 0) FROM membre AS m WHERE m.no_membre = {0}", noMembre ?? 0),
                r =>
                {
                    carte._Mail = r.DataReader.IsDBNull(0) ? null : r.DataReader.GetString(0);
                    // MAX over no cards gives NULL, leaving the card number null so the next save
                    // creates a card.
                    carte._NoCarteClient = r.DataReader.IsDBNull(1) ? (long?)null : r.DataReader.GetInt64(1);
                });
            return carte;
        }

        public bool IsMail
        {
            get { return !string.IsNullOrEmpty(_Mail); }
        }

        public string GetMembreMail1()
        {
            return _Mail;
        }

        public long? GetCarteClientNoMembre()
        {
            return _NoMembre;
        }

        public void SetCarteClientDateEmit(DateTime date)
        {
            _DateEmit = date;
        }

        public void SetCarteClientNoTypeCarte(ContexteMetier ctx, long noTypeCarte)
        {
            _NoTypeCarte = noTypeCarte;
        }

        public void SetCarteClientNoMembre(long? noMembre)
        {
            _NoMembre = noMembre;
        }

        public void Sauvegarde(ContexteMetier ctx, bool replication)
        {
            // A card with no number gets a fresh one from no_seq, so the first save inserts and
            // later saves update the same row.
            if (_NoCarteClient == null)
                _NoCarteClient = ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')");
            ctx.SendToReplicateur(new InsUpdateMagic("carteclient", new[] { new Field("no_membre", _NoMembre), new Field("no_typecarte", _NoTypeCarte),
                new Field("date_emit", _DateEmit) }, _NoCarteClient), RepPriorities.Normal, JobTypes.Admin);
        }
    }
}
