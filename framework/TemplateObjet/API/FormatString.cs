using System;
using System.Globalization;
using System.Linq;

namespace TemplateObjet.API
{
    /// <summary>
    /// Mise en forme des textes
    /// </summary>
    public static class FormatString
    {
        /// <summary>
        /// Joint par une espace les textes qui ne sont pas vides
        /// </summary>
        public static string SansChaineVide(params string[] textes)
        {
            return String.Join(" ", textes.Where(t => !String.IsNullOrEmpty(t)));
        }

        /// <summary>
        /// Le texte est un nombre (point décimal)
        /// </summary>
        public static bool IsNumeric(string text)
        {
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }
    }
}
