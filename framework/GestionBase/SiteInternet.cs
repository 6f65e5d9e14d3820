/*
 * Builds insert, update and quarantine instructions for the si_site table. Add and Update both
 * take their 23 fields from ChampsSiteInternet, so the two operations always write the same
 * columns with the same value rules. Some parameter names differ from their column names: URL goes
 * to main_domain_name, GestionConcu to stock_method, Options to params, APIKey to auth_id,
 * MagasinRegroupement to no_magasin and CarteFidelite to no_typecarte. Any argument equal to the
 * string "%nil%" is written as NULL.
 */
using RepGestionBase.Replication;

namespace GestionBase
{
    /// <summary>
    /// Instructions d'ajout des fiches
    /// </summary>
    public static partial class Add
    {
        /// <summary>
        /// Ajout d'un site Internet (table si_site) ; "%nil%" donne NULL
        /// </summary>
        public static InstructionInsert SiteInternet(string Vendeur, int PrixTTC, string UrlServeurMail, int NoCaisse, string MagasinRegroupement, string CarteFidelite,
            string TypeReprise, string TypePaiement, string Libelle, string Rue1, string Rue2, string CP, string Ville, string URL, int TailleLigne, int NbJoursDispo,
            int GestionConcu, string RubContact, string UrlRedir, int PeriodeReprise, string AutoDeliveryChoice, string Options, string APIKey)
        {
            // Add uses the internal field builder of the Update partial class, so both operations
            // change together.
            return new InstructionInsert("si_site", Update.ChampsSiteInternet(Vendeur, PrixTTC, UrlServeurMail, NoCaisse, MagasinRegroupement, CarteFidelite, TypeReprise,
                TypePaiement, Libelle, Rue1, Rue2, CP, Ville, URL, TailleLigne, NbJoursDispo, GestionConcu, RubContact, UrlRedir, PeriodeReprise, AutoDeliveryChoice, Options, APIKey));
        }
    }

    /// <summary>
    /// Instructions de modification des fiches
    /// </summary>
    public static partial class Update
    {
        public static Instruction SiteInternet(string Vendeur, int PrixTTC, string UrlServeurMail, int NoCaisse, string MagasinRegroupement, string CarteFidelite,
            string TypeReprise, string TypePaiement, string Libelle, string Rue1, string Rue2, string CP, string Ville, string URL, int TailleLigne, int NbJoursDispo,
            int GestionConcu, string RubContact, string UrlRedir, int PeriodeReprise, string AutoDeliveryChoice, string Options, string APIKey, string Reference)
        {
            // Reference identifies the si_site row to update and is passed as a string.
            return new InstructionUpdateFields("si_site", Reference, ChampsSiteInternet(Vendeur, PrixTTC, UrlServeurMail, NoCaisse, MagasinRegroupement, CarteFidelite, TypeReprise,
                TypePaiement, Libelle, Rue1, Rue2, CP, Ville, URL, TailleLigne, NbJoursDispo, GestionConcu, RubContact, UrlRedir, PeriodeReprise, AutoDeliveryChoice, Options, APIKey));
        }

        internal static Field[] ChampsSiteInternet(string Vendeur, int PrixTTC, string UrlServeurMail, int NoCaisse, string MagasinRegroupement, string CarteFidelite,
            string TypeReprise, string TypePaiement, string Libelle, string Rue1, string Rue2, string CP, string Ville, string URL, int TailleLigne, int NbJoursDispo,
            int GestionConcu, string RubContact, string UrlRedir, int PeriodeReprise, string AutoDeliveryChoice, string Options, string APIKey)
        {
            // Integer arguments are boxed and can never equal "%nil%", so they are always written
            // as values.
            return new[]
            {
                Champ("no_vendeur", Vendeur), Champ("prix_ttc", PrixTTC), Champ("url_serveur_mail", UrlServeurMail), Champ("caisse", NoCaisse),
                Champ("no_magasin", MagasinRegroupement), Champ("no_typecarte", CarteFidelite), Champ("type_reprise", TypeReprise), Champ("type_paiement", TypePaiement),
                Champ("libelle", Libelle), Champ("rue1", Rue1), Champ("rue2", Rue2), Champ("cp", CP), Champ("ville", Ville), Champ("main_domain_name", URL),
                Champ("taille_ligne", TailleLigne), Champ("nb_jours_dispo", NbJoursDispo), Champ("stock_method", GestionConcu), Champ("rub_contact", RubContact),
                Champ("url_redir", UrlRedir), Champ("periode_reprise", PeriodeReprise), Champ("auto_delivery_choice", AutoDeliveryChoice), Champ("params", Options),
                Champ("auth_id", APIKey)
            };
        }

        private static Field Champ(string Nom, object Valeur)
        {
            // string.Equals(object) matches only a string with the same content: Rue2 "%nil%"
            // gives NULL, Rue2 "" stays "", and an int 0 stays 0.
            return new Field(Nom, "%nil%".Equals(Valeur) ? null : Valeur);
        }
    }

    /// <summary>
    /// Instructions de mise en quarantaine des fiches
    /// </summary>
    public static partial class Delete
    {
        public static Instruction SiteInternet(string Reference, string Quarantaine)
        {
            // The quarantine value is written as the string received, with no conversion and no
            // "%nil%" mapping.
            return new InstructionUpdateFields("si_site", Reference, new Field("quarantaine", Quarantaine));
        }
    }
}
