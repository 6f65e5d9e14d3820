namespace TemplateObjet.ParamsControl
{
    /// <summary>
    /// Paramètres d'un utilisateur
    /// </summary>
    public interface IParamsValues
    {
        LocalComportement LocalComportement { get; }

        bool GetBool(string key);

        string GetString(string key);
    }

    /// <summary>
    /// Options des ventes de l'utilisateur
    /// </summary>
    public class OptionVente
    {
        public string ParamsMessageFacturePDF = LoadResources.LoadPack.Translate("Veuillez trouver ci-joint votre facture.");
    }

    /// <summary>
    /// Comportement local de l'utilisateur
    /// </summary>
    public class LocalComportement
    {
        /// <summary>
        /// Ticket proposé par e-mail en fin de vente
        /// </summary>
        public bool OptionsTicketMail;

        public OptionVente OptionVente = new OptionVente();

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
