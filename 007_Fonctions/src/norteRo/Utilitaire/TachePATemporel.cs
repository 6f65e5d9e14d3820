using LoadResources;
using norteRo.Metier.Preference;
using ralrifen_Systeme.Parametre;
using ralrifen_Systeme.Utilitaire;
using RepGestionBase;

namespace norteRo.Utilitaire
{
    /// <summary>
    /// Tâche planifiée du recalcul du PA temporel des articles modifiés depuis la fin de l'exercice
    /// </summary>
    public class TachePATemporel : CronTacheWithArgs<ParametrePATemporel>
    {
        protected override void Run(ContexteReplicateur ctx, CronTache.CronTacheRunOutArgs OutArgs)
        {
            // The exercise end date is read on every run. With no closed exercise it is
            // 1900-01-01, so every modified article is recalculated.
            MetierPATemporel.Calcul(ctx, _Configuration, MetierParametre.DateExercice(ctx));
            OutArgs.Message = LoadPack.Translate("Traitement des calculs du PA terminé");
        }
    }
}
