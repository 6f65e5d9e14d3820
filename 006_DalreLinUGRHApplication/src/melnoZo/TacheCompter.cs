/*
 * Scheduled task that looks up the configured counter name among the registered types, creates
 * that class by reflection with the options and context, and runs its import.
 */
using logger;
using RepGestionBase;
using RepMetier.GestionTache;
using RepMetier.GestionTache.Types;
using RepMetier.MetierPlug;
using RepMetier.MetierStarter;
using RepMetier.Tools;
using System;
using melnoZo.GestionCompter;

namespace melnoZo
{
    public class TacheCompter : ralrifen_Systeme.Utilitaire.CronTacheWithArgs<CronArgsCompter>
    {
        protected override void Run(ContexteReplicateur ctx, ralrifen_Systeme.Utilitaire.CronTache.CronTacheRunOutArgs OutArgs)
        {
            OutArgs.IsError = false;

            try
            {
                // An unknown name throws inside the try, so it ends up in the catch below and is
                // reported as a task error.
                if (!TypeCompters.Compters.DicDonnee.ContainsKey(_Configuration.OptionCompter.Nom))
                {
                    throw new UEG_Exception(16777356, _Configuration.OptionCompter.Nom);
                }
                // The class name is resolved ignoring case and throws if not found. Its
                // constructor must accept (OptionCompter, ContexteReplicateur), as the ACompter
                // subclasses here do.
                var Compteur = Activator.CreateInstance(Type.GetType(TypeCompters.Compters.DicDonnee[_Configuration.OptionCompter.Nom].Class, true, true), _Configuration.OptionCompter, ctx) as ACompter;

                OutArgs.IsError = Compteur.Importation();
            }
            catch (Exception e)
            {
                OutArgs.IsError = true;
                OutArgs.Message = e.ToString();
            }
        }
    }
}
