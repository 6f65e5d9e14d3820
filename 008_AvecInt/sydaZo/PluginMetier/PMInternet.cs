using System.Globalization;
using System.Text;

namespace sydaZo.PluginMetier
{
    /// <summary>
    /// Plug-in métier des données d'une table propres à chaque site Internet
    /// </summary>
    public abstract class PMInternet : RepMetier.PluginMetier
    {
        protected PMInternet(string parentTableName) : base(parentTableName)
        {
        }

        /// <summary>
        /// Texte écrit pour une URL : minuscules sans accents, mots séparés par des tirets
        /// </summary>
        protected static string SmartURLize(string text)
        {
            var sb = new StringBuilder();
            foreach (var c in (text ?? "").Normalize(NormalizationForm.FormD).ToLowerInvariant())
                if (char.IsLetterOrDigit(c) && c < 128)
                    sb.Append(c);
                else if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && sb.Length > 0 && sb[sb.Length - 1] != '-')
                    sb.Append('-');
            return sb.ToString().TrimEnd('-');
        }
    }
}
