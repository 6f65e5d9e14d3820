using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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

        /// <summary>
        /// Crée les onglets des plug-ins destinés à la fenêtre hôte (par le nom de son type) et met chacun dans son conteneur,
        /// sur une page à son titre si le conteneur est un TabControl
        /// </summary>
        public static List<Control> AddTabs(Control Host)
        {
            var onglets = new List<Control>();
            foreach (var entry in GetEntries<PluginWindowsAddonTab>().Where(e => e.HostName == Host.GetType().FullName))
            {
                Control conteneur = Host.Controls.Find(entry.ContainerName, true).FirstOrDefault();
                if (conteneur == null)
                    continue;
                var onglet = (Control)Activator.CreateInstance(entry.TabType);
                onglet.Dock = DockStyle.Fill;
                if (conteneur is TabControl pages)
                {
                    var page = new TabPage((onglet as AvForm.FormFlottante.TabForm)?.Titre ?? onglet.Text);
                    page.Controls.Add(onglet);
                    pages.TabPages.Add(page);
                }
                else
                    conteneur.Controls.Add(onglet);
                onglets.Add(onglet);
            }
            return onglets;
        }
    }
}
