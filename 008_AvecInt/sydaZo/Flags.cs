using System;
using System.ComponentModel;

namespace sydaZo
{
    namespace Parametrage
    {
        /// <summary>
        /// Type de sites.
        /// </summary>
        [Flags]
        public enum SiteTypes
        {
            /// <summary>
            /// Ensemble des types.
            /// </summary>
            ALL = Reserved | PrestaShop | WebCatalog | Wordpress,

            /// <summary>
            /// Each type owns one bit so types can be combined. ALL is their union, 1|2|4|8 = 15,
            /// and must list any new type.
            /// </summary>
            Reserved = 1 << 0,

            PrestaShop = 1 << 1,

            WebCatalog = 1 << 2,

            Wordpress = 1 << 3,

            /// <summary>
            /// Presta is an alias with the same value as PrestaShop (2). Enum.ToString may print
            /// either name for it.
            /// </summary>
            Presta = PrestaShop,
        }

        /// <summary>
        /// Méthode de recherche du stock
        /// </summary>
        public enum StockMethod
        {
            /// <summary>
            /// Tout le stock disponible( Mode de calcul actuel)
            /// </summary>
            [Description("Tout le stock disponible")]
            All = 0,

            /// <summary>
            /// Celui des magasins publiés
            /// </summary>
            [Description("Celui des magasins publiés")]
            OnlyPublished = 1,

            /// <summary>
            /// Celui du magasin Internet seulement
            /// </summary>
            [Description("Celui du magasin Internet seulement")]
            OnlyInternetMag = 2,

            /// <summary>
            /// Celui des magasins non publiés
            /// </summary>
            [Description("Celui des magasins non publiés")]
            OnlyNotPublished = 3,

            /// <summary>
            /// On ne gère pas le stock sur internet
            /// </summary>
            [Description("Ne pas gérer le stock sur Internet")]
            DoNotHandle = 4
        }
    }

    namespace GestionCdes
    {
        namespace Enums
        {
            /// <summary>
            /// Flags Internet configurables sur le site
            /// </summary>
            [Flags]
            public enum FlagsConfigSite
            {
                /// <summary>
                /// L'envoi de message automatique est activé
                /// </summary>
                MailEnabled     = 1 << 0,
                /// <summary>
                /// Les commentaires doivent être modérés avant d'être publiés
                /// </summary>
                RatingPostModeration = 1 << 1,
                /// <summary>
                /// Les commentaires sont publiés sur la comptante
                /// </summary>
                RatingEnabled   = 1 << 2,
                /// <summary>
                /// Le vendeur connecté pour VVE est le vendeur utilisé dans les SynthéseVente
                /// </summary>
                PreparateurIsVendeur = 1 << 3,
                /// <summary>
                /// Paiement par cheque accepté
                /// </summary>
                PaiementParCheque = 1 << 4,
                /// <summary>
                /// Paiement par CB accepté
                /// </summary>
                PaiementCC = 1 << 5,
                /// <summary>
                /// Paiement par virement accepté mais il ne sera pas entré dans TABLE_PAYMENTS
                /// </summary>
                PaiementSwift = 1 << 6,
                /// <summary>
                /// Paiement par Donnor ( Bon cadeau, clt fidéliatsion??)
                /// </summary>
                PaiementBons = 1 << 7,
                /// <summary>
                /// Même en l'absence de stock disponible, l'internaute peut réserver
                /// </summary>
                DoNotBlockReservation = 1 << 8,
                /// <summary>
                /// On utilise le SMS
                /// </summary>
                SendSMS = 1 << 9
            }

            /// <summary>
            /// Flags Internet
            /// </summary>
            [Obsolete]
            [Flags]
            public enum FlagsCdeCli
            {
                /// <summary>
                /// Aucun flag de défini
                /// </summary>
                Normale = 0,
                /// <summary>
                /// Cette commande a été remontée avec confirmation demandée
                /// </summary>
                ConfirmationDemandee = 1 << 0
            }
        }
    }
}
