using System;
using RepGestionBase;

namespace ralrifen_Systeme.Parametre
{
    /// <summary>
    /// Paramètres généraux de la base
    /// </summary>
    public static class MetierParametre
    {
        /// <summary>
        /// Date de fin du dernier exercice clôturé (1900-01-01 s'il n'y en a pas)
        /// </summary>
        public static DateTime DateExercice(ContexteMetier ContexteMetier)
        {
            // max over an empty table is null. coalesce turns that into 1900-01-01, so the scalar
            // is never null.
            return ContexteMetier.SqlQueryScalar<DateTime>("SELECT coalesce(max(date_fin), '1900-01-01'::date) FROM exercice");
        }
    }
}
