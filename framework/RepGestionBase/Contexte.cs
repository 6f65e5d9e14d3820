using System;
using logger;
using Npgsql;
using RepGestionSQL;

namespace RepGestionBase
{
    /// <summary>
    /// Contexte d'exécution : son journal et l'accès à la base de données
    /// </summary>
    public abstract class Contexte
    {
        public ULog Logs { get; private set; }

        public readonly string ConnectionString;

        protected Contexte(string connectionString, ULog logs)
        {
            ConnectionString = connectionString;
            Logs = logs;
        }

        /// <summary>
        /// Ouvre un journal enfant jusqu'au Dispose, qui rétablit le précédent
        /// </summary>
        public IDisposable UseLog(string logName, bool propagate)
        {
            var previous = Logs;
            Logs = previous.OpenLog(logName, propagate);
            return new FinLog(() => Logs = previous);
        }

        private class FinLog : IDisposable
        {
            private Action _Fin;

            public FinLog(Action fin)
            {
                _Fin = fin;
            }

            public void Dispose()
            {
                _Fin?.Invoke();
                _Fin = null;
            }
        }

        public NpgsqlConnection GetNewConnexion()
        {
            var cnx = new NpgsqlConnection(ConnectionString);
            cnx.Open();
            return cnx;
        }

        /// <summary>
        /// Première colonne de la première ligne (null si aucune)
        /// </summary>
        public object SQLReader(string sql)
        {
            using (var cnx = GetNewConnexion())
            using (var cmd = new NpgsqlCommand(sql, cnx))
            {
                var resu = cmd.ExecuteScalar();
                return resu is DBNull ? null : resu;
            }
        }

        /// <summary>
        /// Appelle le traitement pour chaque ligne lue
        /// </summary>
        public void SQLReader(string sql, Action<SQLReaderResult> traitment)
        {
            using (var cnx = GetNewConnexion())
            using (var cmd = new NpgsqlCommand(sql, cnx))
            using (var reader = cmd.ExecuteReader())
            {
                var result = new SQLReaderResult(reader);
                while (reader.Read())
                    traitment(result);
            }
        }
    }

    /// <summary>
    /// Contexte d'une tâche exécutée par le réplicateur
    /// </summary>
    public class ContexteReplicateur : Contexte
    {
        public readonly IOLicence.Licence IOLicence;

        public readonly ReplicateurDaemon Daemon;

        public ContexteReplicateur(string connectionString, ULog logs, IOLicence.Licence licence, ReplicateurDaemon daemon)
            : base(connectionString, logs)
        {
            IOLicence = licence;
            Daemon = daemon;
        }
    }

    /// <summary>
    /// Service de réplication : ce programme est le serveur principal (TLR), ni isolé ni en mode école
    /// </summary>
    public class ReplicateurDaemon
    {
        public bool IsTLR
        {
            get { return true; }
        }

        public bool IsIsolated
        {
            get { return false; }
        }

        public bool ModeEcoleCaisse
        {
            get { return false; }
        }
    }
}
