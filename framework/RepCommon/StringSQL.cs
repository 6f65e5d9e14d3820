using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RepCommon
{
    /// <summary>
    /// Écriture des valeurs dans le texte des requêtes SQL
    /// </summary>
    public static class StringSQL
    {
        public static string FormatSQLDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static string FormatSQLDateTime(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static DateTime FromSQLDateTime(string date)
        {
            return DateTime.Parse(date, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Double les apostrophes d'un texte placé entre apostrophes
        /// </summary>
        public static string AddSlash(string text)
        {
            return text.Replace("'", "''");
        }

        /// <summary>
        /// Valeurs d'une liste IN(...)
        /// </summary>
        public static string GenerationIN<T>(this IEnumerable<T> values)
        {
            return String.Join(",", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Textes entre apostrophes d'une liste IN(...)
        /// </summary>
        public static string GenerationINCote(this IEnumerable<string> values)
        {
            return String.Join(",", values.Select(v => "'" + AddSlash(v) + "'"));
        }
    }
}
