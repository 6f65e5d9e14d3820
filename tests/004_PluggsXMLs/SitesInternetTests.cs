/*
 * Drives the PrestaShop website form and list against a test database: editing a seeded site,
 * creating one, quarantining it, scheduling its sync task and reading user parameters. Attend
 * polls a condition while pumping Windows messages, and Controle digs a named control out of a
 * form. Plugin loads the plugin assembly unless a PluginInfos plugin is already registered,
 * because PluginHost keeps its list between tests. The tests share process-wide state such as
 * CurrentUser and the replicator context named "test", so each one starts from a freshly created
 * database.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AvTextBox;
using iCatalog;
using iCatalog.ManageWebsites;
using LienSGBDM;
using Listes;
using Parametre;
using PlugIns;
using ralrifen_Systeme.Utilitaire;
using RepClient;
using RepGestionBase.Utilitaire.TacheCron;
using RepPlugIns;
using sydaZo.PrestaShop;
using sydaZo.PrestaShop.Cron;
using Tests.PrestaShop;
using Xunit;

namespace Tests.ICatalog
{
    public class SitesInternetTests
    {
        /// <summary>
        /// Checks the condition up to 300 times, pumping messages and sleeping 30 ms between
        /// checks, so it gives up after about nine seconds without throwing; callers assert the
        /// condition again afterwards so that a timeout becomes a test failure.
        /// </summary>
        public static void Attend(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                // Pumping messages lets form loading, timers and UI updates progress on this same
                // thread while the test waits.
                Application.DoEvents();
                Thread.Sleep(30);
            }
        }

        /// <summary>
        /// Searches all nested children; Single throws when no control or more than one control has
        /// that name, and the cast throws when the type differs.
        /// </summary>
        public static T Controle<T>(Control parent, string nom) where T : Control
        {
            return (T)parent.Controls.Find(nom, true).Single();
        }

        public static void Plugin()
        {
            // The check makes repeated calls from several tests harmless: the assembly is loaded
            // only the first time.
            if (!PluginHost.Plugins.OfType<PluginInfos>().Any())
                PluginHost.Load(new[] { typeof(PluginInfos).Assembly }, SGBDM.Replicateur.IOLicence);
        }

        [Fact]
        public void SeededSiteShowsTheShopTaxGroupsAndSavesWithoutLosingItsOptions()
        {
            // The stub shop exposes one tax rule group, id 7 named "FR 20%", and the seeded site 1
            // already maps local tax group 1 to it.
            using (var b = new Boutique("{\"key\": \"cle\", \"taxes\": [{\"id_tax_rules_group\": \"7\", \"name\": \"FR 20%\"}]}"))
            {
                // Adds local tax group 1 and card type 1 and points site 1 at the running stub, so
                // opening the window performs a real handshake with it.
                Database.Execute(b.Ctx.ConnectionString, "INSERT INTO groupe_taxe VALUES (1, 'TVA 20'); INSERT INTO type_carte VALUES (1, 'Fidélité');"
                    + "UPDATE si_site SET libelle = 'boutique', main_domain_name = '" + b.Url + "'");
                var site = new WebsitePrestaShop();
                using (Form fenetre = site.Fenetre("1"))
                {
                    fenetre.Show();
                    var tva = Controle<BListView>(fenetre, "blistViewTVA");
                    // Returns null while the list is still empty, otherwise the shop tax shown on
                    // the first row, formatted by its column.
                    Func<string> taxe = () => tva.Items.Count == 0 ? null : tva.Columns[1].Texte(tva.Items[0].data[1].donnee);
                    var port = Controle<AvRechFile>(fenetre, "avRechFileRFSPort");
                    // Both values fill in only after the window has loaded, so the test waits for
                    // them before asserting.
                    Attend(() => taxe() == "FR 20%" && port.Choix != "");
                    Assert.Equal("FR 20%", taxe());
                    // Choice "3" is the sous_famille row whose code is PORT, the shipping code in
                    // the seeded site configuration.
                    Assert.Equal("3", port.Choix);
                    Controle<TextBox>(fenetre, "vTextBoxNomSite").Text = "Boutique Paris";
                    Assert.True(site.Enregistre());
                }
                // concat_ws joins the four columns into one string; the third renders as "t"
                // because PostgreSQL prints a true boolean that way, and the fourth is the params
                // XML.
                var ligne = b.Ctx.SqlQueryList<string>("SELECT concat_ws('|', libelle, caisse, url_serveur_mail IS NULL, params) FROM si_site").Single().Split('|');
                // The name is stored lower-cased, while caisse 99 and the empty mail server
                // survive the save.
                Assert.Equal(new[] { "boutique paris", "99", "t" }, ligne.Take(3));
                var config = PrestaShopXmlConfig.LoadFromXML(ligne[3]);
                Assert.Equal(PrestaShopSyncOptions.PAHT | PrestaShopSyncOptions.SyncPromos | PrestaShopSyncOptions.ConcatenateLevelsInName, config.Options);
                // The seeded mapping "1=7" comes back with a trailing separator after the form
                // rewrote it.
                Assert.Equal("1=7;", config.TaxesEquv);
            }
        }

        [Fact]
        public void CreationStopsAtTheLicenceAndFromBehindItAddsTheSiteThatTheListQuarantines()
        {
            var cs = Database.Create();
            Database.Execute(cs, "INSERT INTO magasin (no_magasin, code_magasin, nom) VALUES (1, 1, 'Paris'); INSERT INTO vendeur VALUES (1, 7, 'Web');"
                + "INSERT INTO type_carte VALUES (1, 'Fidélité')");
            // An empty site number opens the window in creation mode.
            Form refus = new WebsitePrestaShop().Fenetre("");
            int messages = 0;
            using (var fermeMessage = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
            {
                // Every 100 ms this closes any modal dialog other than the creation window and
                // counts it, so a blocking message box cannot hang the test.
                fermeMessage.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != refus && f.Modal).ToList())
                    {
                        messages++;
                        f.Close();
                    }
                };
                refus.Show();
                Attend(() => refus.IsDisposed);
            }
            Assert.True(refus.IsDisposed);
            // Exactly one message was shown before the window closed itself.
            Assert.Equal(1, messages);

            // The form is used without being shown, filling its controls directly so that saving
            // gets past the check that closed the window above.
            var site = new WebsitePrestaShop();
            Controle<TextBox>(site, "vTextBoxNomSite").Text = "Web";
            Controle<TextBox>(site, "vTextBoxDomainName").Text = " boutique.example ";
            Controle<TextBox>(site, "vTextBoxAPIKey").Text = "cle";
            Controle<AvRechFile>(site, "avRechFileMagRef").Choix = "1";
            Controle<AvRechFile>(site, "avRechFileVendeur").Choix = "1";
            Controle<AvRechFile>(site, "avRechFileTCarte").Choix = "1";
            Assert.True(site.Enregistre());
            var ctx = SGBDM.Replicateur.NewContexte("test");
            // The name is lower-cased, the domain trimmed, and site_type 2 is recorded together
            // with the chosen store, seller and card type.
            Assert.Equal("web|boutique.example|cle|2|1|1|1", ctx.SqlQueryScalar<string>(
                "SELECT concat_ws('|', libelle, main_domain_name, auth_id, site_type, no_magasin, no_vendeur, no_typecarte) FROM si_site"));

            using (var liste = new WebsitesList())
            {
                liste.ListeSites.GeneListe();
                Assert.Equal(1, liste.ListeSites.Items.Count);
                // Quarantines the site referenced by the list's reference field; after
                // regenerating, the quarantined site is no longer listed.
                Assert.Equal(Codes.OK, site.Quarantaine(Convert.ToString(liste.ListeSites.ChampDeReference), "1").AnswerCode);
                liste.ListeSites.GeneListe();
                Assert.Equal(0, liste.ListeSites.Items.Count);
            }
        }

        [Fact]
        public void SyncTaskOfThePluginRunsFromTheSchedulerAndStopsAtTheLicence()
        {
            var cs = Database.Create();
            Plugin();
            // Single fails if the plugin registers no cron entry for PrestaShopCron, or more than
            // one.
            PluginCronTache tache = PluginHost.GetEntries<PluginCronTache>().Single(e => e.TacheType == typeof(PrestaShopCron));
            // Type.GetType with true throws when the control type name cannot be resolved.
            var parametres = (ICronConfControl)Activator.CreateInstance(Type.GetType(tache.ConfControlTypeName, true));
            // Round-trips the arguments through the configuration control so the launch carries
            // exactly what that control saves.
            parametres.LoadFromString(new PrestaShopCronArgs { No_Site = 1 }.ToXml());
            var launch = new CronTacheLaunchArgs(tache.Titre, tache.Plugin.PluginName, tache.TacheType.FullName, CronTabOptions.InvocationDirecte, parametres.SaveToString(), "admin");
            // The task runs apart from this call, so only the acknowledgement code is checked here
            // and the outcome is awaited below.
            Assert.Equal(Codes.deroulement_options, SGBDM.Replicateur.Send(this, launch.GetQuery()).AnswerCode);
            var ctx = SGBDM.Replicateur.NewContexte("test");
            // The crontache row appears once the task has run, with erreur set and its message in
            // resultat.
            Attend(() => ctx.SqlQueryScalar<long>("SELECT count(*) FROM crontache") > 0);
            Assert.Equal("Vous ne disposez pas de l'option de pont PrestaShop, la tâche de synchronisation est désactivée.",
                ctx.SqlQueryScalar<string>("SELECT resultat FROM crontache WHERE erreur"));
        }

        [Fact]
        public void SavedDefaultSiteReachesTheUserParams()
        {
            var cs = Database.Create();
            Plugin();
            // Registers a boolean user parameter with default false so LoadParams knows how to
            // read OptionsTicketMail.
            var ticket = new Param("OptionsGeneralesSaisies", "OptionsTicketMail", "", ParamType.Boolean, false, ParamLocation.Any, "");
            CurrentUser.ParamsList.AddParam(ticket);
            Database.Execute(cs, "INSERT INTO parametre_utilisateur VALUES ('admin', 'NoWebsiteDefaut', '12'), ('admin', 'OptionsTicketMail', '1')");
            CurrentUser.Params.Username = "admin";
            CurrentUser.LoadParams(cs);
            Assert.Equal("12", CurrentUser.Params.LocalComportement.NoWebsiteDefaut);
            Assert.True(CurrentUser.Params.LocalComportement.OptionsTicketMail);
            // With the rows deleted, a reload falls back to each parameter's default: an empty
            // string and false.
            Database.Execute(cs, "DELETE FROM parametre_utilisateur");
            CurrentUser.LoadParams(cs);
            // CurrentUser is static, so the extra parameter is removed to keep it out of other
            // tests; the values already loaded stay readable.
            CurrentUser.ParamsList.Params.Remove(ticket);
            Assert.Equal("", CurrentUser.Params.LocalComportement.NoWebsiteDefaut);
            Assert.False(CurrentUser.Params.LocalComportement.OptionsTicketMail);
        }
    }
}
