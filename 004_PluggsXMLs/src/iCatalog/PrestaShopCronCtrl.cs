/*
 * Edits the settings of a scheduled PrestaShop synchronisation: a site chooser and five check
 * boxes are mapped to and from the XML of a PrestaShopCronArgs. LoadFromString fills the controls
 * from XML, and SaveToString builds a new argument object from them, so the XML is the only state
 * that passes between the two calls. The constructor runs LoadFromString on a fresh
 * PrestaShopCronArgs, so a new task starts with that object's defaults.
 */
using System.Windows.Forms;
using AvTextBox;
using LoadResources;
using RepGestionBase.Utilitaire.TacheCron;
using sydaZo.PrestaShop.Cron;

namespace iCatalog
{
    /// <summary>
    /// Paramètres de la synchronisation PrestaShop : le site et ce qui est échangé
    /// </summary>
    public class PrestaShopCronCtrl : UserControl, ICronConfControl
    {
        /// <summary>
        /// Site chooser limited to the si_site table; its ChoixNo is the chosen site number, 0 when
        /// none is chosen, and Choix is set from the number written as text.
        /// </summary>
        private readonly AvRechFile _Site = new AvRechFile { TableToUse = AvRechFile.table.si_site, Width = 250 };
        /// <summary>
        /// Each check box matches the boolean of the same name in PrestaShopCronArgs, and its label
        /// goes through LoadPack.Translate.
        /// </summary>
        private readonly CheckBox _ResyncAll = new CheckBox { AutoSize = true, Text = LoadPack.Translate("Tout resynchroniser") };
        private readonly CheckBox _ExportCatalogue = new CheckBox { AutoSize = true, Text = LoadPack.Translate("Exporter le catalogue") };
        private readonly CheckBox _ExportStockEtPrix = new CheckBox { AutoSize = true, Text = LoadPack.Translate("Exporter le stock et les prix") };
        private readonly CheckBox _SyncClients = new CheckBox { AutoSize = true, Text = LoadPack.Translate("Synchroniser les clients") };
        private readonly CheckBox _ImportVentes = new CheckBox { AutoSize = true, Text = LoadPack.Translate("Importer les ventes") };

        public PrestaShopCronCtrl()
        {
            Dock = DockStyle.Fill;
            // The top-down flow puts the label above the site chooser and stacks the check boxes
            // below it.
            var liste = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            liste.Controls.AddRange(new Control[] { new Label { AutoSize = true, Text = LoadPack.Translate("Site Internet :") }, _Site,
                _ResyncAll, _ExportCatalogue, _ExportStockEtPrix, _SyncClients, _ImportVentes });
            Controls.Add(liste);
            // Runs after the controls are added, so the fields already show the defaults before
            // any saved XML is loaded.
            LoadFromString(new PrestaShopCronArgs().ToXml());
        }

        /// <summary>
        /// Paramètres en XML ; vide sans site choisi
        /// </summary>
        public string SaveToString()
        {
            // Without a site the task has no target, so an empty string is returned instead of XML
            // and the check box states are not kept.
            if (_Site.ChoixNo == 0)
                return "";
            return new PrestaShopCronArgs { No_Site = _Site.ChoixNo, ResyncAll = _ResyncAll.Checked, ExportCatalogue = _ExportCatalogue.Checked,
                ExportStockEtPrix = _ExportStockEtPrix.Checked, SyncClients = _SyncClients.Checked, ImportVentes = _ImportVentes.Checked }.ToXml();
        }

        public void LoadFromString(string XML)
        {
            var args = PrestaShopCronArgs.LoadFromXML(XML);
            // Site number 0 is shown as an empty choice, matching the 0 that SaveToString treats
            // as no site; No_Site 12 shows "12".
            _Site.Choix = args.No_Site == 0 ? "" : args.No_Site.ToString();
            _ResyncAll.Checked = args.ResyncAll;
            _ExportCatalogue.Checked = args.ExportCatalogue;
            _ExportStockEtPrix.Checked = args.ExportStockEtPrix;
            _SyncClients.Checked = args.SyncClients;
            _ImportVentes.Checked = args.ImportVentes;
        }

        public void PostData(string NoProfil)
        {
        }
    }
}
