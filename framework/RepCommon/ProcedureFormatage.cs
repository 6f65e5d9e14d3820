using System;
using TemplateObjet.ParamsControl;

namespace RepCommon
{
    /// <summary>
    /// Transformation des données d'une liste avant leur formatage
    /// </summary>
    public interface IDonneeTransform
    {
    }

    /// <summary>
    /// Procédures de formatage des valeurs affichées
    /// </summary>
    public static class ProcedureFormatage
    {
        /// <summary>
        /// Texte affiché d'une cellule à partir de ses données brutes
        /// </summary>
        public delegate string PTransform(IParamsValues UserParams, IDonneeTransform IDonneeTransform, object[] data);

        /// <summary>
        /// Code d'un document
        /// </summary>
        public static string PCode(IParamsValues UserParams, IDonneeTransform IDonneeTransform, params object[] data)
        {
            return Convert.ToString(data[0]);
        }

        /// <summary>
        /// Numéro d'un ticket de vente (NF525)
        /// </summary>
        public static string PFormatNF525DocumentTicket(IParamsValues UserParams, IDonneeTransform IDonneeTransform, params object[] data)
        {
            return Convert.ToString(data[0]);
        }

        /// <summary>
        /// Montant arrondi aux décimales de l'utilisateur, suivi du symbole de sa monnaie
        /// </summary>
        public static string PPrix(IParamsValues UserParams, IDonneeTransform IDonneeTransform, decimal Montant, string Symbole)
        {
            return (Montant.ToString("N" + UserParams.LocalComportement.TailleDecimal) + " " + Symbole).Trim();
        }
    }
}
