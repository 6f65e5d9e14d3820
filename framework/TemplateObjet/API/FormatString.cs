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

        /// <summary>
        /// Texte placé entre apostrophes dans le SQL
        /// </summary>
        public static string SqlEscape(string text)
        {
            return text == null ? "" : text.Replace("'", "''");
        }

        /// <summary>
        /// Texte coupé à longueur caractères au plus
        /// </summary>
        public static string Trunc(string text, int longueur)
        {
            return text == null || text.Length <= longueur ? text : text.Substring(0, longueur);
        }

        public static string PremiereChaineNonVide(params string[] textes)
        {
            return textes.FirstOrDefault(t => !String.IsNullOrWhiteSpace(t));
        }

        /// <summary>
        /// Prénom écrit avec une majuscule au début de chaque partie : "jean-PIERRE" donne "Jean-Pierre"
        /// </summary>
        public static string StylePrenom(string prenom)
        {
            if (prenom == null)
                return null;
            var lettres = prenom.Trim().ToLower(CultureInfo.CurrentCulture).ToCharArray();
            for (int i = 0; i < lettres.Length; i++)
                if (i == 0 || lettres[i - 1] == ' ' || lettres[i - 1] == '-' || lettres[i - 1] == '\'')
                    lettres[i] = Char.ToUpper(lettres[i], CultureInfo.CurrentCulture);
            return new string(lettres);
        }

        /// <summary>
        /// Libellé affiché : sans espaces autour, avec une majuscule au début
        /// </summary>
        public static string Style(string texte)
        {
            if (String.IsNullOrWhiteSpace(texte))
                return texte;
            texte = texte.Trim();
            return Char.ToUpper(texte[0], CultureInfo.CurrentCulture) + texte.Substring(1);
        }
    }
}
