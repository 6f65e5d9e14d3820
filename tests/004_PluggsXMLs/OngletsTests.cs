/*
 * Covers the website tabs and plugins attached to the product sheet, the model form and the base
 * setup forms. Each test builds a database holding a site, a model with its critmod and a code,
 * then registers the plugins. It then works the forms and checks the si_ tables, the product URL
 * or the exported job. SiteParDefaut makes site 1 the user's default website, and the rows checked
 * below carry no_si_site 1. The last test builds its shop through Boutique and follows critmods
 * from the model selection to publication and export.
 */
using System.Linq;
using System.Windows.Forms;
using BaseSetup;
using FicheStock;
using iCatalog;
using iCatalog.PluginsBaseSetup;
using LienSGBDM;
using Parametre;
using PlugIns;
using Polaris;
using sydaZo.PrestaShop;
using Tests.PrestaShop;
using VegaControl;
using Xunit;
using static Tests.ICatalog.SitesInternetTests;

namespace Tests.ICatalog
{
    public class OngletsTests
    {
        /// <summary>
        /// Site 1 with its domain, model 100 with critmod 110, code 140 named ROBE-M, and a
        /// critcode row 141 referencing 140 and 110.
        /// </summary>
        private const string Base = @"INSERT INTO si_site (no_si_site, libelle, main_domain_name) VALUES (1, 'boutique', 'boutique.example');
            INSERT INTO modele (no_modele, code_modele, libelle) VALUES (100, 'robe', 'Robe'); INSERT INTO critmod (no_critmod, no_modele) VALUES (110, 100);
            INSERT INTO code VALUES (140, 0, 'ROBE-M'); INSERT INTO critcode VALUES (141, 140, 110, 120);";

        private static string SiteParDefaut(string cs)
        {
            Database.Execute(cs, Base);
            // NoWebsiteDefaut is set after Plugin() to the number of the site inserted above.
            Plugin();
            CurrentUser.Params.LocalComportement.NoWebsiteDefaut = "1";
            return cs;
        }

        [Fact]
        public void ProductSheetTabBuildsTheProductUrlOfTheDefaultSite()
        {
            SiteParDefaut(Database.Create());
            using (var fiche = new TabFicheStock())
            {
                fiche.Show();
                // The website tab is selected before model 100 is loaded.
                Controle<TabControl>(fiche, "conteneurTabForm1").SelectedTab = (TabPage)fiche.Onglets.OfType<VisioSiteInternetCritere>().Single().Parent;
                fiche.ChargeModele(100);
                var page = Controle<VWebBrowser>(fiche, "vWebBrowser");
                Attend(() => page.Url != null);
                // The URL is built from the site's main_domain_name, with critmod 110 as the id.
                Assert.Equal("http://boutique.example/product-info,id-110", page.Url?.ToString());
            }
        }

        [Fact]
        public void ModelFormSavesTheCritmodSiteDataWithItsRecord()
        {
            SiteParDefaut(Database.Create());
            var ctx = SGBDM.Replicateur.NewContexte("test");
            using (var fiche = new TabFicheStock())
            {
                fiche.Show();
                // Form for model 100 opened on critmod 110, owned by the product sheet.
                var modif = new ParamModeleModif(100, 110);
                modif.ShowOwned(fiche);
                var onglet = modif.Onglets.OfType<Critmod>().Single();
                var publie = Controle<CheckBox>(onglet, "vCheckBox1");
                // The condition waits for the published box to be enabled before it is checked.
                Attend(() => publie.Enabled);
                publie.Checked = true;
                // The trailing space does not reach the stored libelle, which reads Robe rouge.
                Controle<TextBox>(onglet, "schemaTextBoxLibelle").Text = "Robe rouge ";
                modif.Enregistre();
                modif.Close();
                // A single si_critmod row holds critmod 110, site 1, published 1 and the trimmed
                // libelle.
                Assert.Equal("110|1|1|Robe rouge", ctx.SqlQueryScalar<string>("SELECT concat_ws('|', no_critmod, no_si_site, published, libelle) FROM si_critmod"));

                // A fresh form on the same critmod must read the published flag back.
                var relu = new ParamModeleModif(100, 110);
                relu.ShowOwned(fiche);
                publie = Controle<CheckBox>(relu.Onglets.OfType<Critmod>().Single(), "vCheckBox1");
                Attend(() => publie.Checked);
                Assert.True(publie.Checked);
                relu.Close();
            }
        }

        [Fact]
        public void BaseSetupTabsSaveTheSiteDataOfTheirRecordAndNothingUntouched()
        {
            var cs = SiteParDefaut(Database.Create());
            Database.Execute(cs, "INSERT INTO categorie1 (no_categorie1, libelle) VALUES (5, 'Robes'); INSERT INTO magasin (no_magasin, code_magasin, nom) VALUES (1, 1, 'Paris')");
            var ctx = SGBDM.Replicateur.NewContexte("test");
            using (var categorie = new ParamCategorie1Modif())
            using (var magasin = new ParamMagasinsModif())
            {
                categorie.Show();
                categorie.Fiche.SelectedValue = 5L;
                // Only the libelle of category 5 is changed before saving.
                Controle<Control>(categorie.Onglets.Single(), "libelle").Text = "Robes d'été";
                categorie.Enregistre();
                magasin.Show();
                magasin.Fiche.SelectedValue = 1L;
                // Store 1 is saved with nothing touched on its tab, and that save must leave
                // si_magasin empty.
                magasin.Enregistre();
                Assert.Equal(0L, ctx.SqlQueryScalar<long>("SELECT count(*) FROM si_magasin"));
                ((CheckBox)Controle<Control>(magasin.Onglets.Single(), "published")).Checked = true;
                // With published now checked, the second save writes the row.
                magasin.Enregistre();
            }
            // smart_url is derived from the libelle: Robes d'été gives robes-d-ete, lowercased,
            // with accents dropped and the apostrophe and space turned into hyphens.
            Assert.Equal("5|1|Robes d'été|robes-d-ete", ctx.SqlQueryScalar<string>("SELECT concat_ws('|', no_categorie1, no_si_site, libelle, smart_url) FROM si_categorie1"));
            Assert.Equal("1|1|1", ctx.SqlQueryScalar<string>("SELECT concat_ws('|', no_magasin, no_si_site, published) FROM si_magasin"));
        }

        [Fact]
        public void SelectionActionPublishesTheCritmodsThatTheExportThenCarries()
        {
            using (var b = new Boutique("{\"key\": \"cle\", \"taxes\": []}"))
            {
                // Existing si_critmod rows are unpublished, and a second model 101 with critmod
                // 115 is added so the selection has something to leave out.
                Database.Execute(b.Ctx.ConnectionString, "UPDATE si_critmod SET published = 0; INSERT INTO modele (no_modele, code_modele, libelle) VALUES (101, 'jupe', 'Jupe');"
                    + "INSERT INTO critmod (no_critmod, no_modele) VALUES (115, 101)");
                Plugin();
                using (var liste = new SelectionModeles())
                {
                    liste.Show();
                    liste.ListeModeles.SelectedIndices.Clear();
                    // Only model 100 is selected, and IndexReference finds its row by reference.
                    liste.ListeModeles.SelectedIndices.Add(liste.ListeModeles.IndexReference("100"));
                    // Runs the PluginSelectModele entry whose plugin is a PluginInfos, which
                    // leaves a PublishCritmod form open.
                    liste.Execute(PluginHost.GetEntries<PluginSelectModele>().Single(e => e.Plugin is PluginInfos));
                }
                var publication = Application.OpenForms.OfType<PublishCritmod>().Single();
                // Only critmod 110 of the selected model is offered, not 115.
                Assert.Equal(new[] { 110L }, publication.CritmodsChoisis());
                PublishCritmod.Publication(b.Ctx, 1, publication.CritmodsChoisis(), true);
                publication.Close();
                // The si_critmod row now reads no_si_critmod 111 with published 1.
                Assert.Equal("111|1", b.Ctx.SqlQueryScalar<string>("SELECT concat_ws('|', no_si_critmod, published) FROM si_critmod"));

                new sydaZo.PrestaShop.LinkApi.LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Ctx, 1), false).Sync(b.Ctx, false, true, false, false, false);
                // The job file written by the sync must contain the reference ROBE.
                Assert.Contains("<reference>ROBE</reference>", b.Fichier("jobs/1.xml"));
            }
        }
    }
}
