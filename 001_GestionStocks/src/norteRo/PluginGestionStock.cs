/*
 * Stock management plug-in. When the type is first used, its static constructor registers the
 * MAJINVBAR treatment in the replicator's table. That treatment takes a barcode file number as its
 * second argument and sends the file's integration queries. The plug-in also declares two
 * scheduled tasks, each with its settings control and the right it requires.
 */
using IOLicence;
using LoadResources;
using norteRo.Utilitaire;
using norteRo.Utilitaire.Inventaires;
using PlugIns;
using RepPlugIns;
using RepGestionBase.Replication;
using System.Linq;
using static RepCommon.Constantes;

namespace norteRo
{
    /// <summary>
    /// Plug-in de la gestion des stocks : ses tâches planifiées et le traitement MAJINVBAR du réplicateur
    /// (intégration d'un fichier de codes barres d'inventaire)
    /// </summary>
    public class PluginGestionStock : Plugin
    {
        static PluginGestionStock()
        {
            // Registering in the static constructor puts the handler in place before any instance
            // of the plug-in is created.
            LienSGBDM.Replicateur.Traitements["MAJINVBAR"] = (ctx, args) =>
            {
                // All integration queries go as one message; OK is returned as soon as they have
                // been sent.
                ctx.SendToReplicateur(int.MaxValue, MetierInventaire.SQLIntegreFichier(args[1]).Select(r => (Instruction)new InstructionSQL(r)), RepPriorities.User, JobTypes.Admin, null);
                return new RepClient.RepMessage(RepClient.Codes.OK);
            };
        }

        protected override string GetName()
        {
            return "GestionStock";
        }

        protected override PluginEntry[] GetEntries()
        {
            // Each settings control is given as a "type, assembly" name, here types from the
            // Inventaires assembly.
            return new PluginEntry[]
            {
                new PluginCronTache(LoadPack.Translate("Recalcul du PA temporel (PAMP)"), typeof(TachePATemporel), "norteRo.ParametrePATemporelCtrl, Inventaires", CSTRights.Administrateur),
                new PluginCronTache(LoadPack.Translate("Prépa. d'inventaire"), typeof(TacheCronPrepInv), "Inventaires.InvPreparationCtrl, Inventaires", CSTRights.NGP_INVENTAIRE)
            };
        }
    }
}
