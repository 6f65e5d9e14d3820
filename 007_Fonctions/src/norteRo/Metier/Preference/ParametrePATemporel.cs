using TemplateObjet;

namespace norteRo.Metier.Preference
{
    /// <summary>
    /// Paramètres du recalcul du PA temporel (PAMP)
    /// </summary>
    public class ParametrePATemporel : SerializableXml<ParametrePATemporel>
    {
        /// <summary>
        /// Allows rewriting lines dated on or before the fiscal-year date.
        /// </summary>
        public bool modifFinExercice = false;
        /// <summary>
        /// Rewrites transfer cost and sale prices too, and keeps Calcul looping until stable.
        /// </summary>
        public bool reclaculTransfertFull = false;
        /// <summary>
        /// Reprices type 2 transfer lines like receipts instead of keeping their price.
        /// </summary>
        public bool recalculRF = false;
    }
}
