using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LienSGBDM;
using logger;
using Npgsql;
using RepClient;
using RepGestionBase.Replication;
using RepGestionSQL;
using static RepCommon.Constantes;

namespace RepGestionBase
{
    /// <summary>
    /// Contexte d'exécution : son journal et l'accès à la base de données
    /// </summary>
    public abstract partial class Contexte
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
            // Nested uses must be disposed in reverse order. Each Dispose restores the journal
            // that was current when its own UseLog was called.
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
                // A second Dispose does nothing.
                _Fin = null;
            }
        }

        public NpgsqlConnection OpenConnexion()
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
            using (var cnx = OpenConnexion())
            using (var cmd = new NpgsqlCommand(sql, cnx))
            {
                var resu = cmd.ExecuteScalar();
                // Both no row and a NULL value give null.
                return resu is DBNull ? null : resu;
            }
        }

        /// <summary>
        /// Appelle le traitement pour chaque ligne lue
        /// </summary>
        public void SQLReader(string sql, Action<SQLReaderResult> traitment)
        {
            using (var cnx = OpenConnexion())
            using (var cmd = new NpgsqlCommand(sql, cnx))
            using (var reader = cmd.ExecuteReader())
            {
                // The same result object, wrapping the live reader, is passed for every row. Read
                // it during the call only.
                var result = new SQLReaderResult(reader);
                while (reader.Read())
                    traitment(result);
            }
        }

        /// <summary>
        /// Première colonne de chaque ligne
        /// </summary>
        public List<T> SqlQueryList<T>(string sql, int column = 0)
        {
            var resu = new List<T>();
            // NULL gives default(T), for example 0 for long. Other values are converted with the
            // current culture.
            SQLReader(sql, r => resu.Add(r.DataReader.IsDBNull(column) ? default(T) : (T)Convert.ChangeType(r.DataReader.GetValue(column), typeof(T))));
            return resu;
        }

        public List<long> SqlQueryListInt64(string sql)
        {
            return SqlQueryList<long>(sql);
        }

        public List<string> SqlQueryListString(string sql)
        {
            return SqlQueryList<string>(sql);
        }

        public T SqlQueryScalar<T>(string sql, int column = 0)
        {
            // All rows are read; no row gives default(T).
            return SqlQueryList<T>(sql, column).FirstOrDefault();
        }

        public string GetTempFilename()
        {
            // Path.GetTempFileName creates an empty file and returns its path.
            return Path.GetTempFileName();
        }

        /// <summary>
        /// Envoie des instructions au réplicateur, par messages de nbParMessage instructions
        /// </summary>
        public RepMessage SendToReplicateur(int nbParMessage, IEnumerable<Instruction> instructions, RepPriorities priority, JobTypes jobType, string[] magasins)
        {
            var resu = new RepMessage(Codes.OK);
            var liste = instructions.ToList();
            // nbParMessage must be above zero, since the index advances by it. With 250
            // instructions and 100 per message, three messages of 100, 100 and 50 are sent. An
            // empty list sends nothing and returns OK.
            for (int i = 0; i < liste.Count && resu.AnswerCode == Codes.OK; i += nbParMessage)
                resu = SendToReplicateur(liste.Skip(i).Take(nbParMessage), priority, jobType, magasins);
            return resu;
        }

        public RepMessage SendToReplicateur(Instruction instruction, RepPriorities priority, JobTypes jobType, string[] magasins = null, bool attente = true)
        {
            return SendToReplicateur(new[] { instruction }, priority, jobType, magasins);
        }

        private RepMessage SendToReplicateur(IEnumerable<Instruction> instructions, RepPriorities priority, JobTypes jobType, string[] magasins)
        {
            var job = new RepJob(instructions.ToArray()) { Priority = priority, JobType = jobType, No_Magasins = magasins };
            var resu = SGBDM.Replicateur.Send(job);
            // A non-OK answer throws, so callers only ever receive OK answers.
            if (resu.AnswerCode != Codes.OK)
                throw new RepException(resu);
            return resu;
        }
    }

    /// <summary>
    /// Contexte des traitements métier : la licence et la progression du traitement
    /// </summary>
    public abstract partial class ContexteMetier : Contexte
    {
        public readonly IOLicence.Licence IOLicence;

        public readonly ProgressTraitment ProgressTraitment = new ProgressTraitment();

        protected ContexteMetier(string connectionString, ULog logs, IOLicence.Licence licence)
            : base(connectionString, logs)
        {
            IOLicence = licence;
        }

        protected ContexteMetier(string connectionString, ULog logs, IOLicence.Licence licence, ProgressTraitment progress)
            : this(connectionString, logs, licence)
        {
            // A null progress keeps the one created by the field initializer.
            ProgressTraitment = progress ?? ProgressTraitment;
        }
    }

    /// <summary>
    /// Contexte d'une tâche exécutée par le réplicateur
    /// </summary>
    public partial class ContexteReplicateur : ContexteMetier
    {
        public readonly ReplicateurDaemon Daemon;

        /// <summary>
        /// Environnement de la tâche : le réplicateur et son service
        /// </summary>
        public ContexteReplicateur RepEnvironment
        {
            get { return this; }
        }

        public ContexteReplicateur(string connectionString, ULog logs, IOLicence.Licence licence, ReplicateurDaemon daemon)
            : base(connectionString, logs, licence)
        {
            Daemon = daemon;
        }
    }

    /// <summary>
    /// Service de réplication : ce programme est le serveur principal (TLR), ni isolé ni en mode école
    /// </summary>
    public class ReplicateurDaemon
    {
        public readonly ReplicateurConfig Config = new ReplicateurConfig();

        public readonly IOLicence.Licence Licence = new IOLicence.Licence();

        /// <summary>
        /// Chemin neuf dans le dossier temporaire (rien n'y est créé)
        /// </summary>
        public string GetNewTmpFilename()
        {
            // The name is "polaris-" followed by 32 hex digits.
            return Path.Combine(Path.GetTempPath(), "polaris-" + Guid.NewGuid().ToString("N"));
        }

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

    /// <summary>
    /// Réglages du service : le proxy des connexions sortantes (null : connexion directe)
    /// </summary>
    public class ReplicateurConfig
    {
        public System.Net.IWebProxy Proxy;
    }
}
