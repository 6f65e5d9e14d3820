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
        private DateTime _DateEmit = DateTime.Now;
        private long _NoTypeCarte;
        private long? _NoMembre;
        private long? _NoCarteClient;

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
            if (_NoCarteClient == null)
                _NoCarteClient = ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')");
            ctx.SendToReplicateur(new InsUpdateMagic("carteclient", new[] { new Field("no_membre", _NoMembre), new Field("no_typecarte", _NoTypeCarte),
                new Field("date_emit", _DateEmit) }, _NoCarteClient), RepPriorities.Normal, JobTypes.Admin);
        }
    }
}
