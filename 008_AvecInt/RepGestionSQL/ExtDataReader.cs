/*
 * Reads a column of the current row by name through GetValue, which turns DBNull into null. Each
 * typed reader then maps that null to a neutral value: null for text, false, 0, 0m or
 * DateTime.MinValue. Conversions go through Convert, so a stored value of another type is
 * converted where Convert allows it and throws otherwise.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using RepCommon;

namespace RepGestionSQL
{
    /// <summary>
    /// Lecture des colonnes d'une ligne par leur nom ; NULL donne null, 0 ou false
    /// </summary>
    public static class ExtDataReader
    {
        public static object GetValue(IDataReader r, string column)
        {
            var valeur = r.GetValue(r.GetOrdinal(column));
            return valeur is DBNull ? null : valeur;
        }

        public static string GetString(IDataReader r, string column)
        {
            var valeur = GetValue(r, column);
            // Dates are written by StringSQL.FormatSQLDateTime and other values with the invariant
            // culture, so a decimal 1.5 gives "1.5" on any machine.
            if (valeur is DateTime date)
                return StringSQL.FormatSQLDateTime(date);
            return valeur == null ? null : Convert.ToString(valeur, CultureInfo.InvariantCulture);
        }

        public static bool GetBoolean(IDataReader r, string column)
        {
            return Convert.ToBoolean(GetValue(r, column) ?? false);
        }

        public static int GetInt32(IDataReader r, string column)
        {
            // Convert.ToInt32 throws OverflowException when the stored number falls outside the
            // int range.
            return Convert.ToInt32(GetValue(r, column) ?? 0);
        }

        public static long GetInt64(IDataReader r, string column)
        {
            return Convert.ToInt64(GetValue(r, column) ?? 0L);
        }

        public static decimal GetDecimal(IDataReader r, string column)
        {
            return Convert.ToDecimal(GetValue(r, column) ?? 0m);
        }

        public static DateTime GetDateTime(IDataReader r, string column)
        {
            return GetOptDateTime(r, column) ?? DateTime.MinValue;
        }

        public static DateTime? GetOptDateTime(IDataReader r, string column)
        {
            // The cast accepts only null or a boxed DateTime; any other stored type throws
            // InvalidCastException.
            return (DateTime?)GetValue(r, column);
        }

        /// <summary>
        /// Première des colonnes dont le texte n'est pas vide
        /// </summary>
        public static string GetFirstNonEmpty(IDataReader r, params string[] columns)
        {
            // Columns are read lazily in the order given, and reading stops at the first text that
            // is not blank after trimming; if every column is null or blank, the result is null.
            return columns.Select(c => GetString(r, c)).FirstOrDefault(t => t != null && t.Trim() != "");
        }
    }
}
