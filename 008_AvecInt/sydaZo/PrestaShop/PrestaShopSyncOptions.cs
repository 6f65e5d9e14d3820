using System;

namespace sydaZo
{
    namespace PrestaShop
    {
        /// <summary>
        /// Types d'options de synchro
        /// </summary>
        [Flags]
        public enum PrestaShopSyncOptions
        {
            /// <summary>
            /// Prix d'achat HT
            /// </summary>
            PAHT = 1 << 0,
            /// <summary>
            /// Action pricelist depend d'une règle sur la marge PUVHT vente et le PUVHT
            /// </summary>
            NoSales = 1 << 1,
            /// <summary>
            /// On réécrit les dimensions
            /// </summary>
            ManageDimensions = 1 << 2,
            /// <summary>
            /// On réécrit les tags
            /// </summary>
            ManageTags = 1 << 3,
            /// <summary>
            /// On réécrit les descriptions
            /// </summary>
            ManageDescriptions = 1 << 4,
            /// <summary>
            /// On réécrit les libellés standards & supplémentaires
            /// </summary>
            ManageLibelles = 1 << 5,
            /// <summary>
            /// On réécrit les catégories
            /// </summary>
            ManageCategories = 1 << 6,
            /// <summary>
            /// On gère les URL
            /// </summary>
            ManageURL = 1 << 7,
            /// <summary>
            /// Activation des produits nouvellement synchronisés
            /// </summary>
            AutoActive = 1 << 8,
            /// <summary>
            /// Activation des produits nouvellement synchronisés si le produit a du stock
            /// </summary>
            AutoActiveOnStock = 1 << 9,
            /// <summary>
            /// On réécrit les photos
            /// </summary>
            ManagePhotos = 1 << 10,
            /// <summary>
            /// Chercher sur le Code-Barre et non sur le GENCODE
            /// </summary>
            DontUseGENCODEToSync = 1 << 11,
            /// <summary>
            /// Mettre à jour la date de promo des produits
            /// </summary>
            SyncPromos = 1 << 12,
            /// <summary>
            /// Mise en catégorie automatique depuis Reservé N1
            /// </summary>
            iAutoNiveau1 = 1 << 13,
            /// <summary>
            /// Mise en catégorie automatique depuis Reservé N2
            /// </summary>
            iAutoNiveau2 = 1 << 14,
            /// <summary>
            /// Mise en catégorie automatique depuis Reservé N3
            /// </summary>
            iAutoNiveau3 = 1 << 15,
            /// <summary>
            /// Mise en catégorie automatique depuis Reservé N4
            /// </summary>
            iAutoNiveau4 = 1 << 16,
            /// <summary>
            /// Mise en catégorie automatique depuis Reservé N1
            /// </summary>
            AutoNiveau1 = iAutoNiveau1,
            /// <summary>
            /// Mise en catégorie automatique depuis Reservé N2
            /// </summary>
            AutoNiveau2 = iAutoNiveau2,
            /// <summary>
            /// Mise en catégorie automatique depuis Reservé N3
            /// </summary>
            AutoNiveau3 = iAutoNiveau3,
            /// <summary>
            /// Mise en catégorie automatique depuis Reservé N4
            /// </summary>
            AutoNiveau4 = iAutoNiveau4,
            /// <summary>
            /// Ne gérer qu'un seul niveau de catégorie
            /// </summary>
            MonoNiveau = 1 << 17,
            /// <summary>
            /// Ne pas gérer le prix des produits
            /// </summary>
            DontManagePrice = 1 << 18,
            /// <summary>
            /// Synchroniser les rayons
            /// </summary>
            SyncRayon = 1 << 19,
            /// <summary>
            /// Synchroniser les familles
            /// </summary>
            SyncFamille = 1 << 20,
            /// <summary>
            /// Exporter les informations des produits, rayons, familles vers PrestaShop
            /// </summary>
            ExportInfos = 1 << 21,
            /// <summary>
            /// Ne pas synchroniser le stock
            /// </summary>
            NoStockSync = 1 << 22,
            /// <summary>
            /// Concatener les niveaux 1 et 2 pour le nom des catégories car il existe plusieurs N2 avec le même nom
            /// </summary>
            ConcatenateLevelsInName = 1 << 23,
            /// <summary>
            /// Nouveau client Internet : créer une nouvelle adresse
            /// </summary>
            NewInternetCustomerCreateNewAdress = 1 << 24,
            /// <summary>
            /// Alias that shares bit 1 &lt;&lt; 0 with PAHT. The two names are one value, so
            /// setting or testing either affects both. Like the AutoNiveau/iAutoNiveau pairs, it
            /// adds no new bit.
            /// </summary>
            SyncPurchasingAmountHT = PAHT,
            /// <summary>
            /// Alias of DontManagePrice (bit 1 &lt;&lt; 18). XmlSerializer stores a flags value by
            /// member names, so renaming or removing a member can make previously saved
            /// catalog_options unreadable.
            /// </summary>
            DoNotSyncPrice = DontManagePrice,
            /// <summary>
            /// Alias of NoStockSync (bit 1 &lt;&lt; 22). Distinct bits run from 1 &lt;&lt; 0 to 1
            /// &lt;&lt; 24, so a new option needs the next free bit. 1 &lt;&lt; 31 would make the
            /// int value negative. Example: the default PAHT | SyncPromos | ConcatenateLevelsInName
            /// is 1 + 4096 + 8388608 = 8392705.
            /// </summary>
            DoNotSyncStock = NoStockSync,
        }
    }
}
