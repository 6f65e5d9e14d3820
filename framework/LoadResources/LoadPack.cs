using System;
using System.Configuration;

namespace LoadResources
{
    /// <summary>
    /// Textes de l'application : traduction et formatage
    /// </summary>
    public static class LoadPack
    {
        /// <summary>
        /// Nom et version du produit, pris dans les paramètres du programme
        /// </summary>
        public static string ProductName
        {
            get { return ConfigurationManager.AppSettings["ProductName"] ?? "Polaris"; }
        }

        public static Version ProductVersion
        {
            get { return new Version(ConfigurationManager.AppSettings["ProductVersion"] ?? "10.0"); }
        }

        public static string ProductVersionToString()
        {
            return ProductVersion.ToString();
        }

        /// <summary>
        /// Traduit un texte (le pack de langue livré est le français : le texte reste tel quel)
        /// </summary>
        public static string Translate(string text)
        {
            return text;
        }

        /// <summary>
        /// Traduit puis formate un texte ; sans argument, le texte n'est pas formaté (il peut contenir des accolades)
        /// </summary>
        public static string StringFormat(string format, params object[] args)
        {
            string text = Translate(format);
            if (args == null || args.Length == 0)
                return text;
            return String.Format(text, args);
        }

        /// <summary>
        /// Traduit puis formate un texte dans la culture donnée ; sans argument, le texte n'est pas formaté
        /// </summary>
        public static string StringLangFormat(System.Globalization.CultureInfo culture, string format, params object[] args)
        {
            string text = Translate(format);
            if (args == null || args.Length == 0)
                return text;
            return String.Format(culture, text, args);
        }
    }
}
