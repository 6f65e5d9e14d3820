using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LienSGBDM;

namespace PlugIns
{
    /// <summary>
    /// Plug-ins chargés : ceux des assemblages des parties dont la licence accorde les options
    /// </summary>
    public static class PluginHost
    {
        public static readonly List<Plugin> Plugins = new List<Plugin>();

        public static void Load(IEnumerable<Assembly> assemblies, IOLicence.Licence licence)
        {
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
            {
                if (type.IsAbstract || !type.IsSubclassOf(typeof(Plugin)) || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                var plugin = (Plugin)Activator.CreateInstance(type);
                if (plugin.LicenceNeed.Any(o => licence.GetOptionNb(o) <= 0))
                {
                    logger.ULog.AppLog.Warning("Plug-in {0} non chargé : option de licence absente", plugin.PluginName);
                    continue;
                }
                plugin.LoadEntries();
                plugin.SetParamsList(Parametre.CurrentUser.ParamsList);
                Plugins.Add(plugin);
            }
            Plugins.Sort((a, b) => a.Priority.CompareTo(b.Priority));
        }

        /// <summary>
        /// Entrées d'un type donné auxquelles l'utilisateur courant a droit
        /// </summary>
        public static IEnumerable<T> GetEntries<T>() where T : PluginEntry
        {
            return Plugins.SelectMany(p => p.Entries).OfType<T>().Where(e => SGBDM.Replicateur.CurrentRights.ContainsAll(e.Rights));
        }
    }
}
