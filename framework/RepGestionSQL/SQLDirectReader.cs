/*
 * Runs one SQL query on its own PostgreSQL connection and hands the open reader to DatasTraitment,
 * synchronously on the calling thread. The handler must finish reading during that call, because
 * the reader and the connection are disposed as soon as it returns. CancelCheck forwards to the
 * progress object last given to Execute, if there is one.
 */
using Npgsql;
using RepGestionBase;

namespace RepGestionSQL
{
    /// <summary>
    /// Lecture directe d'une requête : Execute passe le lecteur à DatasTraitment, qui lit ses lignes
    /// </summary>
    public class SQLDirectReader
    {
        public delegate void DataTraitmentEventHandler(SQLDirectReader Reader, SQLReaderResult SqlDataResult);

        public event DataTraitmentEventHandler DatasTraitment;

        private readonly string _Connexion;
        private readonly string _Sql;
        private ProgressTraitment _Progress;

        public object ContextReturnData { get; set; }

        public SQLDirectReader(string Connexion, string Sql)
        {
            _Connexion = Connexion;
            _Sql = Sql;
        }

        public void Execute(ProgressTraitment Progress)
        {
            _Progress = Progress;
            Progress?.CancelCheck();
            using (var cnx = new NpgsqlConnection(_Connexion))
            {
                cnx.Open();
                using (var reader = new NpgsqlCommand(_Sql, cnx).ExecuteReader())
                    DatasTraitment?.Invoke(this, new SQLReaderResult(reader));
            }
        }

        public void CancelCheck()
        {
            _Progress?.CancelCheck();
        }
    }
}
