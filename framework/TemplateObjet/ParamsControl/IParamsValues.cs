namespace TemplateObjet.ParamsControl
{
    /// <summary>
    /// Paramètres d'un utilisateur
    /// </summary>
    public interface IParamsValues
    {
        LocalComportement LocalComportement { get; }
    }

    /// <summary>
    /// Comportement local de l'utilisateur
    /// </summary>
    public class LocalComportement
    {
        /// <summary>
        /// Premier jour de la semaine : 1 lundi ... 7 dimanche
        /// </summary>
        public int JourDebutSemaine = 1;

        /// <summary>
        /// Nombre de décimales des montants
        /// </summary>
        public int TailleDecimal = 2;
    }
}
