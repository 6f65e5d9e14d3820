/*
 * Declares two enumerations: message kinds, and line types giving a line's context. The line types
 * are numbered by rising severity and carry French display labels through Description attributes.
 */
using System;
using System.ComponentModel;
using RepCommon;
using RepCommon.Utilitaires;
using RepCommon.Utilitaires.Extensions;
using RepGestionSQL;
using RepGestionBase.DataBaseInstance;

namespace RepGestionBase.Utilitaire
{
    public enum TypeMessage
    {
        String,
        Debit,
        Login,
        Maintenance
    }

    /// <summary>
    /// Type de ligne, déterminant le contexte de la ligne
    /// </summary>
    public enum Typeligne
    {
        [Description("Information")]
        Information = 0,
        [Description("Alerte")]
        Warning = 1,
        [Description("Erreur")]
        Erreur = 2,
        [Description("Erreur critique")]
        Critique = 3,
        /// <summary>
        /// Max sits apart from the 0–3 severity levels at 63 and has an empty label.
        /// </summary>
        [Description("")]
        Max = 63
    }
}
