/*
 * Builds the main window's menu. Plug-in form entries and separators come first, followed by the
 * fixed stock, base-table, tools and quit items. Each click creates and shows a new form of the
 * given type. Every item is reached through a '|'-separated path whose missing levels are created
 * along the way, so entries sharing a prefix end up under the same menu.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LoadResources;
using PlugIns;

namespace Polaris
{
    /// <summary>
    /// Fenêtre principale : le menu construit à partir des entrées des plug-ins
    /// </summary>
    public class FenetrePrincipale : Form
    {
        private readonly MenuStrip _Menu = new MenuStrip();

        public FenetrePrincipale(string titre)
        {
            Text = titre;
            Width = 1024;
            Height = 700;
            MainMenuStrip = _Menu;
            Controls.Add(_Menu);

            foreach (var entry in PluginHost.GetEntries<PluginEntry>())
            {
                // Entries of any other type are ignored. A separator path's trailing '|' is
                // trimmed, so "Stock|" appends a separator at the current end of the Stock
                // drop-down, between items added before and after it.
                if (entry is VFormPluginEntry form)
                    Item(form.MenuPath).Click += (s, e) => Ouvre(form.FormType);
                else if (entry is PluginMenuSeparator separator)
                    Item(separator.MenuPath.TrimEnd('|')).DropDownItems.Add(new ToolStripSeparator());
            }
            Item(LoadPack.Translate("&Stock") + "|" + LoadPack.Translate("&Fiche stock")).Click += (s, e) => Ouvre(typeof(FicheStock.TabFicheStock));
            Item(LoadPack.Translate("&Stock") + "|" + LoadPack.Translate("&Sélection de modèles")).Click += (s, e) => Ouvre(typeof(SelectionModeles));
            // Every ParamFicheModif subclass in this assembly gets an item under Base de
            // travail|Fiches, captioned with its translated DisplayName.
            foreach (var fiche in GetType().Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BaseSetup.ParamFicheModif))))
                Item(LoadPack.Translate("&Base de travail") + "|" + LoadPack.Translate("&Fiches") + "|"
                    + LoadPack.Translate(fiche.GetCustomAttribute<DisplayNameAttribute>().DisplayName)).Click += (s, e) => Ouvre(fiche);
            Item(LoadPack.Translate("&Outils") + "|" + LoadPack.Translate("Tâches &planifiées")).Click += (s, e) => Ouvre(typeof(TachesPlanifiees));
            Item(LoadPack.Translate("&Fichier") + "|" + LoadPack.Translate("&Quitter")).Click += (s, e) => Close();
        }

        /// <summary>
        /// Élément de menu du chemin "Menu|Sous-menu|Élément", créé au besoin
        /// </summary>
        private ToolStripMenuItem Item(string path)
        {
            ToolStripItemCollection items = _Menu.Items;
            ToolStripMenuItem item = null;
            foreach (var nom in path.Split('|'))
            {
                // Matching is on exact text, including the '&' mnemonic, so "Stock" and "&Stock"
                // would make two separate menus.
                item = items.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Text == nom);
                if (item == null)
                    items.Add(item = new ToolStripMenuItem(nom));
                items = item.DropDownItems;
            }
            // Returns the deepest level. An empty path still yields one item, with empty text,
            // because splitting "" gives one empty string.
            return item;
        }

        private void Ouvre(Type formType)
        {
            // The type needs a public parameterless constructor, and each click opens a new,
            // separate instance.
            var form = (Form)Activator.CreateInstance(formType);
            form.Show();
        }
    }
}
