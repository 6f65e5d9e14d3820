using System;
using System.Collections.Generic;
using System.Globalization;

namespace TemplateObjet.API
{
    /// <summary>
    /// Hexadécimal et somme de contrôle sur 8 bits (somme des octets modulo 256)
    /// </summary>
    public static class FormatHexa
    {
        public static int ToStringHexa(this string Hexa)
        {
            return Convert.ToInt32(Hexa, 16);
        }

        public static string ToHexa2(this byte Valeur)
        {
            return Valeur.ToString("X2");
        }

        public static byte CheckSum8(this string Texte)
        {
            byte Somme = 0;
            foreach (var c in Texte)
            {
                Somme += (byte)c;
            }
            return Somme;
        }

        /// <summary>
        /// Les deux derniers caractères sont la somme de contrôle, en hexadécimal, des octets qui les précèdent
        /// </summary>
        public static bool CheckSum8(this List<byte> Trame)
        {
            if (Trame.Count < 2)
            {
                return false;
            }
            byte Somme = 0;
            for (int i = 0; i < Trame.Count - 2; i++)
            {
                Somme += Trame[i];
            }
            return int.TryParse("" + (char)Trame[Trame.Count - 2] + (char)Trame[Trame.Count - 1], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var Lu) && Lu == Somme;
        }
    }
}
