/*
 * Registers the plugin, which requires one licence option and exposes a single scheduled task,
 * TacheCompter, restricted to administrators.
 */
using IOLicence;
using LoadResources;
using PlugIns;
using RepPlugIns;
using melnoZo.GestionCompter;

namespace melnoZo
{
    public class PlugInfos : Plugin
    {
        protected override string GetName()
        {
            return "pui-CompteurPassage";
        }

        protected override IOLicenceOptions[] GetLicenceNeed()
        {
            return new[] { IOLicenceOptions.Piutage_Referencier_V9 };
        }

        protected override PluginEntry[] GetEntries()
        {
            // The built-in counter types are registered before the entry is returned, so that
            // TacheCompter can later find them by name.
            TypeCompters.BuildinCompter();
            return new PluginEntry[]
                   {
                        new PluginCronTache(LoadPack.Translate("Compteurs de passages"), typeof(TacheCompter),"CompteurPassage.ArgsCompter, CompteurPassage", new[] { CSTRights.Administrateur })
                   };
        }
    }
}
