using System;

namespace RepCommon
{
    /// <summary>
    /// Présentation des valeurs d'une colonne de liste : casse du texte et format des nombres et dates
    /// </summary>
    [Flags]
    public enum ColumnCasing
    {
        /// <summary>
        /// Powers of two so flags combine: UpperCase | Date is 12.
        /// </summary>
        First = 1,
        WordFirst = 2,
        UpperCase = 4,
        Date = 8,
        date_jjmmyyyy = 16,
        Quantite = 32,
        nombre = 64,
        Devise = 128,
        monnaie = 256,
        decimaux = 512,
        ProcStyle = 1024
    }
}
