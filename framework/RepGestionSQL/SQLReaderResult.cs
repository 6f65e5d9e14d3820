/*
 * Wraps each reader given to SQLReaderResult in a DbDataReader that forwards to it, with a few
 * getters changed. GetString turns any column into invariant-culture text: DateTime values go
 * through StringSQL.FormatSQLDateTime and DBNull becomes null. GetDecimal, GetInt32 and GetInt64
 * convert the raw value with Convert, so a numeric column of another type is still accepted. Every
 * other overridden member passes straight to the inner reader.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Globalization;

namespace RepGestionSQL
{
    /// <summary>
    /// Ligne courante d'une lecture SQL
    /// </summary>
    public class SQLReaderResult
    {
        public readonly DbDataReader DataReader;

        public readonly SQLQuery Query;

        public SQLReaderResult(DbDataReader dataReader, SQLQuery query = null)
        {
            // SQLDirectReader passes no query, so Query is null for its results.
            DataReader = new LecteurTexte(dataReader);
            Query = query;
        }

        /// <summary>
        /// Lecteur dont GetString rend toute colonne en texte (null pour NULL) ; le reste passe au lecteur lu
        /// </summary>
        private class LecteurTexte : DbDataReader
        {
            private readonly DbDataReader _Lecteur;

            public LecteurTexte(DbDataReader lecteur)
            {
                _Lecteur = lecteur;
            }

            public override string GetString(int i)
            {
                // Example: a decimal 12.5 gives "12.5" whatever the current culture, and an
                // integer 3 gives "3".
                var valeur = _Lecteur.GetValue(i);
                if (valeur is DateTime date)
                    return RepCommon.StringSQL.FormatSQLDateTime(date);
                // Convert.ToString would turn DBNull into an empty string; this test returns null
                // instead.
                return valeur is DBNull ? null : Convert.ToString(valeur, CultureInfo.InvariantCulture);
            }

            public override object this[int i] => _Lecteur[i];
            public override object this[string name] => _Lecteur[name];
            public override int Depth => _Lecteur.Depth;
            public override int FieldCount => _Lecteur.FieldCount;
            public override bool HasRows => _Lecteur.HasRows;
            public override bool IsClosed => _Lecteur.IsClosed;
            public override int RecordsAffected => _Lecteur.RecordsAffected;
            public override bool GetBoolean(int i) => _Lecteur.GetBoolean(i);
            public override byte GetByte(int i) => _Lecteur.GetByte(i);
            public override long GetBytes(int i, long o, byte[] b, int bo, int l) => _Lecteur.GetBytes(i, o, b, bo, l);
            public override char GetChar(int i) => _Lecteur.GetChar(i);
            public override long GetChars(int i, long o, char[] b, int bo, int l) => _Lecteur.GetChars(i, o, b, bo, l);
            public override string GetDataTypeName(int i) => _Lecteur.GetDataTypeName(i);
            public override DateTime GetDateTime(int i) => _Lecteur.GetDateTime(i);
            /// <summary>
            /// Convert.ToDecimal throws InvalidCastException on DBNull, so a NULL column must be
            /// tested with IsDBNull first.
            /// </summary>
            public override decimal GetDecimal(int i) => Convert.ToDecimal(_Lecteur.GetValue(i));
            public override double GetDouble(int i) => _Lecteur.GetDouble(i);
            public override IEnumerator GetEnumerator() => _Lecteur.GetEnumerator();
            public override Type GetFieldType(int i) => _Lecteur.GetFieldType(i);
            public override float GetFloat(int i) => _Lecteur.GetFloat(i);
            public override Guid GetGuid(int i) => _Lecteur.GetGuid(i);
            public override short GetInt16(int i) => _Lecteur.GetInt16(i);
            /// <summary>
            /// Example: a bigint column holding 42 reads as 42, while a value outside the int range
            /// throws OverflowException.
            /// </summary>
            public override int GetInt32(int i) => Convert.ToInt32(_Lecteur.GetValue(i));
            public override long GetInt64(int i) => Convert.ToInt64(_Lecteur.GetValue(i));
            public override string GetName(int i) => _Lecteur.GetName(i);
            public override int GetOrdinal(string name) => _Lecteur.GetOrdinal(name);
            public override object GetValue(int i) => _Lecteur.GetValue(i);
            public override int GetValues(object[] values) => _Lecteur.GetValues(values);
            public override bool IsDBNull(int i) => _Lecteur.IsDBNull(i);
            public override bool NextResult() => _Lecteur.NextResult();
            public override bool Read() => _Lecteur.Read();
        }
    }
}
