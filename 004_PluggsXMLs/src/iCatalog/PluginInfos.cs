/*
 * Registers a plugin named "iCatalog" with the host application. It declares where its screens
 * show up: menu items under a websites submenu, extra tabs inside existing setup and stock forms,
 * a model-selection action and a scheduled PrestaShop synchronisation task. It also adds two
 * settings to the shared parameter set. PublishCritmodDirect is the handler that the
 * model-selection entry names by type. When it runs with a criterion selection, it opens the
 * mass-publication form on the selected context and then raises EvPlugIn. Every entry carries a
 * licence right constant alongside its target type.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Listes;
using Parametre;
using GestionBase;
using TemplateRecord;
using AvControl;
using AvForm;
using RepMetier.DL.DLAnaclpretrait;
using PlugIns;
using iCatalog.Properties;
using RepGestionSQL;
using LienSGBDM;
using iCatalog.ManageWebsites;
using TemplateObjet;
using TemplateObjet.ParamsControl;
using AvTextBox;
using RepGestionBase;
using System.Net;
using FicheStock;
using VegaControl;
using DesignProgress;

namespace iCatalog
{
    internal class PublishCritmodDirect : IPluggable
    {
        public event EventHandler EvPlugIn;
        // Démarrage du plugin
        public void RunPlug(PluginEntry Options, object Param)
        {
            // Param must be an object array whose first element is a PluginSelectList.TypeParam
            // and whose second is the context handed to the form. Any other shape makes this cast
            // or the next one throw.
            object[] Obj = (object[])Param;
            // Only criterion selections are handled. Any other selection type returns early, so no
            // form opens and no event is raised.
            if ((PluginSelectList.TypeParam)Obj[0] != PluginSelectList.TypeParam.Critere)
                return;

            var frmPublishCritmod = new PublishCritmod();
            // The context is set before ShowOwned so that the form opens on the caller's
            // selection.
            frmPublishCritmod.SetContext(Obj[1]);
            frmPublishCritmod.ShowOwned();

            // The null check lets the plugin run without subscribers. Subscribers are notified
            // only after ShowOwned has been called.
            if (EvPlugIn != null)
                EvPlugIn(this, EventArgs.Empty);
        }
    }

    public class PluginInfos : Plugin
    {
        // Nom du plugin
        protected override string GetName()
        {
            return "iCatalog";
        }

        // Priority du plugin
        protected override int GetPriority()
        {
            return 7001;
        }

        // Définit les lieux d'affichage du plugin
        protected override PluginEntry[] GetEntries()
        {
            string TitreWebsitesMenu = LoadResources.LoadPack.Translate("&Ventes") + "|";
            // Each level of the menu path is a translated label followed by "|". For example,
            // "Base de travail|Sites Internet|" plus an item label gives a three-level path where
            // that item sits under the websites submenu.
            string menuSitesInternet = LoadResources.LoadPack.Translate("&Base de travail") + "|" + LoadResources.LoadPack.Translate("&Sites Internet") + "|";
            // The order of this array is the order in which the host receives the entries. The two
            // "FicheStock.ParamModeleModif" tabs hook into the same form but into different
            // containers, "vContainerInfoComp" and "vContainerModele". The cron entry names its
            // settings control with an assembly-qualified type string, so a renamed class or
            // assembly only fails when that string is resolved.
            return new PluginEntry[] {
                new PluginMenuSeparator(LoadResources.LoadPack.Translate("&Base de travail") + "|", IOLicence.CSTRights.Module_ArticlesFournisseurs),
                new VFormPluginEntry("", menuSitesInternet + LoadResources.LoadPack.Translate("Gestion des sites &Internet"), "", typeof(WebsitesList), IOLicence.CSTRights.Module_ArticlesFournisseurs),
                new VFormPluginEntry("", menuSitesInternet + LoadResources.LoadPack.Translate("Publication en masse des &produits"), "", typeof(PublishCritmod), IOLicence.CSTRights.Module_StocksImportExport),

                new PluginWindowsAddonTab("BaseSetup.ParamCategorie1Modif", "vContainer", "-", "", typeof(PluginsBaseSetup.Categorie1), IOLicence.CSTRights.Module_StocksImportExport),
                new PluginWindowsAddonTab("BaseSetup.ParamCategorie2Modif", "vContainer", "-", "", typeof(PluginsBaseSetup.Categorie2), IOLicence.CSTRights.Module_StocksImportExport),
                new PluginWindowsAddonTab("BaseSetup.ParamCategorie3Modif", "vContainer", "-", "", typeof(PluginsBaseSetup.Categorie3), IOLicence.CSTRights.Module_StocksImportExport),
                new PluginWindowsAddonTab("BaseSetup.ParamCategorie4Modif", "vContainer", "-", "", typeof(PluginsBaseSetup.Categorie4), IOLicence.CSTRights.Module_StocksImportExport),

                new PluginWindowsAddonTab("BaseSetup.ParamNiveau1Modif", "vContainer", "-", "", typeof(PluginsBaseSetup.Niveau1), IOLicence.CSTRights.Module_StocksImportExport),
                new PluginWindowsAddonTab("BaseSetup.ParamNiveau2Modif", "vContainer", "-", "", typeof(PluginsBaseSetup.Niveau2), IOLicence.CSTRights.Module_StocksImportExport),
                new PluginWindowsAddonTab("BaseSetup.ParamNiveau3Modif", "vContainer", "-", "", typeof(PluginsBaseSetup.Niveau3), IOLicence.CSTRights.Module_StocksImportExport),
                new PluginWindowsAddonTab("BaseSetup.ParamNiveau4Modif", "vContainer", "-", "", typeof(PluginsBaseSetup.Niveau4), IOLicence.CSTRights.Module_StocksImportExport),

                new PluginWindowsAddonTab("BaseSetup.ParamMagasinsModif", "vContainer", "-", "", typeof(PluginsBaseSetup.Magasin), IOLicence.CSTRights.Module_StocksImportExport),

                new PluginWindowsAddonTab("BaseSetup.ParamMarquesModif", "vContainer", "-", "", typeof(PluginsBaseSetup.Marque), IOLicence.CSTRights.Module_StocksImportExport),
                new PluginWindowsAddonTab("BaseSetup.ParamThemesModif", "vContainer", "-", "", typeof(PluginsBaseSetup.Theme), IOLicence.CSTRights.Module_StocksImportExport),

                new PluginWindowsAddonTab("FicheStock.ParamModeleModif", "vContainerInfoComp", "-", "", typeof(PluginsBaseSetup.Critmod), IOLicence.CSTRights.Module_StocksImportExport),
                new PluginWindowsAddonTab("FicheStock.ParamModeleModif", "vContainerModele", "-", "", typeof(PluginsBaseSetup.Modele), IOLicence.CSTRights.Module_StocksImportExport),

                /* Info fiche */
                new PluginWindowsAddonTab(typeof(FicheStock.TabFicheStock).ToString(), "conteneurTabForm1", "-", typeof(VisioSiteInternetCritere), IOLicence.CSTRights.Module_Articles),
                
                new PluginSelectModele(LoadResources.LoadPack.Translate("Publication en masse des produits"), typeof(PublishCritmodDirect),IOLicence.CSTRights.Module_StocksImportExport),
                new RepPlugIns.PluginCronTache(LoadResources.LoadPack.Translate("Synchronisation PrestaShop"), typeof(sydaZo.PrestaShop.Cron.PrestaShopCron), "iCatalog.PrestaShopCronCtrl, iCatalog", IOLicence.CSTRights.Module_StocksImportExport),

            };
        }

        public override void SetParamsList(ParamsSet Params)
        {
            // The base call runs first so its parameters are registered before the plugin's own
            // categories and parameters.
            base.SetParamsList(Params);

            // The category is added before its parameter because the parameter refers to the
            // category key "OptionsGeneralesSaisies". Both categories sit under the
            // "OptionsGenerales" parent, ordered 1 here and 0 below.
            Params.AddCategory(new ParamCategory("OptionsGenerales", "OptionsGeneralesSaisies", 1, LoadResources.LoadPack.Translate("Options de saisie par défaut"), ""));
            // The default website is a lookup parameter whose default value is an empty string.
            Params.AddParam(new Param("OptionsGeneralesSaisies", "NoWebsiteDefaut", LoadResources.LoadPack.Translate("Site Internet par défaut"), ParamType.LookupSiInternetSiteRef, "", ParamLocation.Any, LoadResources.LoadPack.Translate("Site Internet par défaut")));

            Params.AddCategory(new ParamCategory("OptionsGenerales", "OptionsSitesInternet", 0, LoadResources.LoadPack.Translate("Options des sites Internet"), ""));
            // The progress indicator setting is a boolean that defaults to true, so the indicator
            // is shown until a user unchecks it.
            Params.AddParam(new Param("OptionsSitesInternet", "ParamsShowIPSIndicator", LoadResources.LoadPack.Translate("Indicateur de progression d'envoi"), ParamType.Boolean, true, ParamLocation.Any, LoadResources.LoadPack.Translate("Cochez pour afficher un indicateur de progression de l'envoi sur les sites internet")));
            
        }
    }
}
