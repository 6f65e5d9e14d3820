using IOLicence;
using LoadResources;
using norteRo.Utilitaire;
using PlugIns;
using RepPlugIns;

namespace norteRo
{
    /// <summary>
    /// Plug-in de la gestion des stocks : ses tâches planifiées
    /// </summary>
    public class PluginGestionStock : Plugin
    {
        protected override string GetName()
        {
            return "GestionStock";
        }

        protected override PluginEntry[] GetEntries()
        {
            return new PluginEntry[]
            {
                new PluginCronTache(LoadPack.Translate("Recalcul du PA temporel (PAMP)"), typeof(TachePATemporel), "norteRo.ParametrePATemporelCtrl, Inventaires", CSTRights.Administrateur)
            };
        }
    }
}
