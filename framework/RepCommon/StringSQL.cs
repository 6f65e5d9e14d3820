using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RepCommon
{
    /// <summary>
    /// Écriture des valeurs dans le SQL (PostgreSQL)
    /// </summary>
    public static class StringSQL
    {
        /// <summary>
        /// Date seule, yyyy-MM-dd
        /// </summary>
        public static string FormatSQLDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Liste de chaînes entre apostrophes pour une clause IN
        /// </summary>
        public static string GenerationINCote(IEnumerable<string> valeurs)
        {
            return String.Join(",", valeurs.Select(v => "'" + v.Replace("'", "''") + "'"));
        }
    }
}
