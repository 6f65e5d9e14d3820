using System.Collections.Generic;

namespace ralrifen_Referencier.Common
{
    public enum TSeparateur
    {
        Tabulation,
        Pointvirgule,
        Virgule
    }
}

namespace ralrifen_Referencier.EDI
{
    /// <summary>
    /// Lecture des fichiers d'échange
    /// </summary>
    public static class LecteurFile
    {
        /// <summary>
        /// Champs d'une ligne coupée au séparateur
        /// </summary>
        public static List<string> AvSplit(string Ligne, Common.TSeparateur Separateur)
        {
            var Car = Separateur == Common.TSeparateur.Tabulation ? '\t' : (Separateur == Common.TSeparateur.Pointvirgule ? ';' : ',');
            return new List<string>(Ligne.Split(Car));
        }
    }
}
