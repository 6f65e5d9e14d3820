/*
 * Represents a sales day for one register of one store. AutoCreateVente looks up the entvte row
 * matching the date, store and register, and also reads the store's name. Sauvegarde inserts the
 * row through the replicator only when that lookup found none. The number drawn for a new row
 * becomes its key, so NoEntVte is readable only after a lookup hit or a save. CreateDebit passes
 * the day itself to each new debit.
 */
using System;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using static RepCommon.Constantes;

namespace ralrifen_Ventes
{
    /// <summary>
    /// Journée de vente (entvte) d'une caisse d'un magasin : les ventes de ce jour s'y rattachent
    /// </summary>
    public class MetierJourneeVente
    {
        /// <summary>
        /// Null until the row is found or saved. NoEntVte reads .Value, so reading it earlier
        /// throws InvalidOperationException.
        /// </summary>
        private long? _NoEntVte;
        private DateTime _DateVte;
        private long _NoMagasin;
        private short _Caisse;
        private string _NomMagasin;

        internal long NoEntVte
        {
            get { return _NoEntVte.Value; }
        }

        internal long NoMagasin
        {
            get { return _NoMagasin; }
        }

        /// <summary>
        /// Journée de ce jour pour le magasin et la caisse, lue ou nouvelle
        /// </summary>
        public static MetierJourneeVente AutoCreateVente(ContexteMetier ctx, DateTime dateVte, long noMagasin, short caisse, bool creation)
        {
            // The time of day is dropped so that, for example, 14:30 on a date matches the row of
            // that date. Sauvegarde writes this same truncated value.
            var jv = new MetierJourneeVente { _DateVte = dateVte.Date, _NoMagasin = noMagasin, _Caisse = caisse };
            // _NoEntVte is only assigned from a returned row, so when nothing matches it stays
            // null and Sauvegarde knows to create the day.
            ctx.SQLReader(string.Format("SELECT no_entvte FROM entvte WHERE date_vte = '{0}' AND no_magasin = {1} AND caisse = {2}", StringSQL.FormatSQLDate(jv._DateVte), noMagasin, caisse),
                r => jv._NoEntVte = r.DataReader.GetInt64(0));
            jv._NomMagasin = ctx.SqlQueryScalar<string>(string.Format("SELECT nom FROM magasin WHERE no_magasin = {0}", noMagasin));
            return jv;
        }

        public void Sauvegarde(ContexteMetier ctx, bool replication)
        {
            // An existing day is never inserted twice, and a second call after a save does
            // nothing.
            if (_NoEntVte != null)
                return;
            // The key is drawn from the sequence before the insert, so it can travel with the
            // insert and be kept here without reading it back.
            var no = ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')");
            ctx.SendToReplicateur(new InsUpdateMagic("entvte", new[] { new Field("date_vte", _DateVte), new Field("no_magasin", _NoMagasin), new Field("caisse", _Caisse) }, no),
                RepPriorities.Normal, JobTypes.Admin);
            _NoEntVte = no;
        }

        public DateTime GetEntVteDateVte()
        {
            return _DateVte;
        }

        public long GetEntVteNoMagasin()
        {
            return _NoMagasin;
        }

        public string GetNomMagasin()
        {
            return _NomMagasin;
        }

        public MetierDebit CreateDebit(ContexteMetier ctx, long noVendeur, bool retour)
        {
            return new MetierDebit(this, noVendeur);
        }
    }
}
