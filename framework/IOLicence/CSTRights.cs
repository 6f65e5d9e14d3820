namespace IOLicence
{
    /// <summary>
    /// Droits des profils d'utilisateurs
    /// </summary>
    public enum CSTRights
    {
        Administrateur,
        Module_Articles,
        Module_ArticlesFournisseurs,
        Module_StocksImportExport,
        NGP_INVENTAIRE,
        ComptageInventorie,
        ModifInventaire,
        inventoryinmoney,
        STOCK_INFORMATION,
        Reporting_GTS
    }

    /// <summary>
    /// Options de la licence du produit
    /// </summary>
    public enum IOLicenceOptions
    {
        Piutage_Referencier_V9,
        InternetSitesNb,
        IOLICENCE_LINKAPI_NBSITE
    }

    /// <summary>
    /// Type de jeton d'un profil
    /// </summary>
    public enum TokenKind
    {
        Ecriture,
        Lecture
    }
}
