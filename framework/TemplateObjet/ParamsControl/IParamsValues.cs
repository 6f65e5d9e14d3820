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

        /// <summary>
        /// Nombre maximal de tailles d'une grille
        /// </summary>
        public int NombreMaxTaille = 20;

        public string MonnaieDefaut = "";

        /// <summary>
        /// Titres des catégories et des niveaux des modèles
        /// </summary>
        public string Categorie1 = "Catégorie 1", Categorie2 = "Catégorie 2", Categorie3 = "Catégorie 3", Categorie4 = "Catégorie 4";
        public string Niveau1 = "Niveau 1", Niveau2 = "Niveau 2", Niveau3 = "Niveau 3", Niveau4 = "Niveau 4";

        /// <summary>
        /// Site Internet proposé par défaut (no_si_site)
        /// </summary>
        public string NoWebsiteDefaut = "";
    }
}
