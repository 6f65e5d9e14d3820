using System.Data.Common;

namespace RepGestionSQL
{
    /// <summary>
    /// Ligne courante d'une lecture SQL
    /// </summary>
    public class SQLReaderResult
    {
        public readonly DbDataReader DataReader;

        public SQLReaderResult(DbDataReader dataReader)
        {
            DataReader = dataReader;
        }
    }
}
