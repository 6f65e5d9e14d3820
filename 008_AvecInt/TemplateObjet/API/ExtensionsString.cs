using LoadResources;

namespace TemplateObjet.API
{
    /// <summary>
    /// Extensions des textes
    /// </summary>
    public static class ExtensionsString
    {
        /// <summary>
        /// Texte traduit puis formaté avec ses arguments
        /// </summary>
        public static string StringFormat(this string format, params object[] args)
        {
            return LoadPack.StringFormat(format, args);
        }

        /// <summary>
        /// Texte dont la première lettre est en majuscule
        /// </summary>
        public static string UcFirst(this string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
