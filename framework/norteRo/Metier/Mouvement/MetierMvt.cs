using System;

namespace norteRo.Metier.Mouvement
{
    /// <summary>
    /// Mouvements de stock : leurs types et leurs règles de prix
    /// </summary>
    public class MetierMvt
    {
        /// <summary>
        /// Sous-type des mouvements entre magasins (mvtmagasin.soustype)
        /// </summary>
        public enum TypeUniversalMvt
        {
            Aucun = 0,
            ReceptionRet = 0x402000,
            EmissionRet = 0x802000
        }

        /// <summary>
        /// Type des entêtes de mouvements (entmvt.flag_type : jusqu'à 127 les mouvements, de 128 à 255 les réceptions)
        /// </summary>
        public enum TypeMvt
        {
        }

        /// <summary>
        /// Saisie du prix d'une ligne de transfert (mvtdet.manuel)
        /// </summary>
        [Flags]
        public enum SaisiePrix
        {
            Auto = 0,
            FixePc = 1
        }

        /// <summary>
        /// Politique de prix de cession d'un transfert (mvtent.politiqueprixcession)
        /// </summary>
        public enum PolitiquePrixCession
        {
            Aucune = 0
        }
    }
}
