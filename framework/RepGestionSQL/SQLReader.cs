/*
 * Runs a list of queries through a DesignProgress.Traitment, using one connection for all of them
 * and loading each result fully into a DataTable. When the treatment completes without error,
 * DatasReady is raised once per table, in query order, with a reader over that in-memory table and
 * the matching SQLQuery. ContextData keeps the caller's extra arguments so the handlers can read
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using RepGestionBase;

namespace RepGestionSQL
{
    /// <summary>
    /// Requête d'un SQLReader, reconnue par son numéro
    /// </summary>
    public class SQLQuery
    {
        public readonly int UID;
        public readonly string SQL;

        public SQLQuery(int UID, string SQL)
        {
            this.UID = UID;
            this.SQL = SQL;
        }
    }

    /// <summary>
    /// Lit ses requêtes sur un thread de travail, puis passe chaque résultat à DatasReady sur le thread de la fenêtre
    /// </summary>
    public class SQLReader
    {
        public delegate void DatasReadyEventHandler(SQLReader Reader, SQLReaderResult SqlDataResult);

        public event DatasReadyEventHandler DatasReady;

        public object ContextData { get; private set; }

        private readonly SQLQuery[] _Queries;
        private DesignProgress.Traitment _Traitment;

        public SQLReader(params SQLQuery[] Queries)
        {
            _Queries = Queries;
        }

        public void BeginExecute(IWin32Window Owner, params object[] ContextData)
        {
            this.ContextData = ContextData;
            // Filled by TraitmentProc and read by TraitmentComplete. Index i matches _Queries[i]
            // because tables are added in query order.
            var tables = new List<DataTable>();
            _Traitment = new DesignProgress.Traitment(LoadResources.LoadPack.Translate("Lecture des données"));
            _Traitment.TraitmentProc += (Source, Stats) =>
            {
                using (var cnx = new NpgsqlConnection(LienSGBDM.SGBDM.ListeConnexions))
                {
                    cnx.Open();
                    foreach (SQLQuery query in _Queries)
                    {
                        // Checked before each query, so cancelling takes effect between queries,
                        // not during one.
                        Source.CancelCheck();
                        var table = new DataTable();
                        using (var reader = new NpgsqlCommand(query.SQL, cnx).ExecuteReader())
                            table.Load(reader);
                        tables.Add(table);
                    }
                }
            };
            _Traitment.TraitmentComplete += (DesignProgress.Traitment Source, Exception Error, ref bool ExceptionHandled) =>
            {
                // On error no result is delivered, not even for queries that were already read.
                if (Error != null)
                    return;
                for (int i = 0; i < tables.Count; i++)
                    DatasReady?.Invoke(this, new SQLReaderResult(tables[i].CreateDataReader(), _Queries[i]));
            };
            _Traitment.BeginExecute(Owner);
        }

        public void CancelCheck()
        {
            _Traitment?.CancelCheck();
        }
    }
}
