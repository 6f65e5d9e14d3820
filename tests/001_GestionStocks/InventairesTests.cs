/*
 * Integration tests of stock inventories: each test first calls Base, which creates a database,
 * fills it with the Stock fixture and loads the stock plugin. The tests then drive the real
 * windows and the settings control by finding their controls by name, clicking buttons or setting
 * values, and in one case by calling a private handler through reflection. Results that appear
 * only while window messages are processed are awaited with Attend, which pumps messages until a
 * SQL condition read through Lit holds. Prepare is the shared path to a finished inventory: it
 * zeroes the inventory's total, starts the preparation window and waits for exactly one prepared
 * row with that label.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExtractionWindow;
using Inventaires;
using LienSGBDM;
using Listes;
using norteRo;
using norteRo.Utilitaire.Inventaires;
using PlugIns;
using RepGestionBase.Utilitaire.TacheCron;
using Xunit;

namespace Tests.GestionStocks
{
    public class InventairesTests
    {
        /// <summary>
        /// Deux magasins, deux modèles en trois tailles (codes barres 3000ct), une vente d'aujourd'hui de l'article 1000 (Paris, tee-shirt S)
        /// </summary>
        public const string Stock = @"INSERT INTO magasin (no_magasin, code_magasin, nom, no_monnaies) VALUES (1, 1, 'Paris', 16384), (2, 2, 'Lyon', 16384);
            INSERT INTO libtaille (no_libtaille, no_grille_taille, libelle, ordre) VALUES (11, 10, 's', 1), (12, 10, 'm', 2), (13, 10, 'l', 3);
            INSERT INTO modele (no_modele, code_modele, libelle, no_grille_taille) VALUES (20, 'TSHIRT', 'Tee-shirt', 10), (21, 'PULL', 'Pull', 10);
            INSERT INTO critmod (no_critmod, no_modele) VALUES (30, 20), (31, 21);
            INSERT INTO article (no_article, no_critmod, no_libtaille, no_magasin, stock, pamp) SELECT 1000 + c * 100 + t * 10 + m, 30 + c, 11 + t, 1 + m, c + t + m + 2, 5 + c
                FROM generate_series(0, 1) c, generate_series(0, 2) t, generate_series(0, 1) m;
            INSERT INTO code (no_code, type, code) SELECT 200 + c * 10 + t, 0, '3000' || c || t FROM generate_series(0, 1) c, generate_series(0, 2) t;
            INSERT INTO critcode (no_critcode, no_code, no_critmod, no_libtaille) SELECT 300 + c * 10 + t, 200 + c * 10 + t, 30 + c, 11 + t FROM generate_series(0, 1) c, generate_series(0, 2) t;
            INSERT INTO entvte VALUES (400, current_date, 1, 1); INSERT INTO ligvte (no_ligvte, no_entvte) VALUES (401, 400);
            INSERT INTO detvte (no_detvte, no_ligvte, qte, no_article, qt_vte, maj) VALUES (402, 401, 1, 1000, 1, 2);";

        public static string Base()
        {
            string cs = Database.Create();
            // In the fixture, article numbers are 1000 + 100 × model + 10 × size + store (model 0
            // tee-shirt, 1 pull; size 0 to 2 for s, m, l; store 0 Paris, 1 Lyon). Stock is model +
            // size + store + 2 and pamp is 5 + model, so 1000 is the Paris S tee-shirt with stock
            // 2, and 1101 is the Lyon S pull with stock 4 and pamp 6.
            Database.Execute(cs, Stock);
            // The check keeps later tests from loading the plugin assembly again, since the plugin
            // list is read from PluginHost rather than from the new database.
            if (!PluginHost.Plugins.OfType<PluginGestionStock>().Any())
                PluginHost.Load(new[] { typeof(PluginGestionStock).Assembly }, SGBDM.Replicateur.IOLicence);
            return cs;
        }

        public static T Lit<T>(string sql)
        {
            return SGBDM.Replicateur.NewContexte("test").SqlQueryScalar<T>(sql);
        }

        /// <summary>
        /// Fait tourner les messages des fenêtres jusqu'à la condition
        /// </summary>
        public static void Attend(Func<bool> Condition)
        {
            var chrono = Stopwatch.StartNew();
            // Gives up after 30 seconds, pumping messages and pausing about 20 ms between checks
            // so that window events can run.
            while (!Condition() && chrono.ElapsedMilliseconds < 30000)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // The condition is evaluated once more, so a timeout fails the test through an
            // assertion instead of letting it go on.
            Assert.True(Condition());
        }

        public static T Controle<T>(Control Parent, string Nom) where T : Control
        {
            // Searches every descendant; Single throws when no control, or more than one, has the
            // name.
            return (T)Parent.Controls.Find(Nom, true).Single();
        }

        public static object Appelle(object Objet, string Methode, params object[] Args)
        {
            // Binding public and non-public instance methods lets private event handlers be
            // called; GetMethod returns null for an unknown name, so Invoke then throws
            // NullReferenceException.
            return Objet.GetType().GetMethod(Methode, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Objet, Args);
        }

        /// <summary>
        /// Prépare par la fenêtre de préparation un inventaire de la veille, du magasin de Paris
        /// </summary>
        public static long Prepare(string Libelle)
        {
            var filtre = new FrontEndFilterComponent();
            filtre.FilterQuery("FROM article, critmod, modele");
            // Every store is excluded, then store 1 (Paris) is included, so only Paris articles
            // are prepared.
            filtre.ExcludeAll("Magasin");
            filtre.Include("Magasin", "1");
            // Yesterday's date makes the preparation count stock as it stood before today's sale
            // of article 1000.
            return Prepare(Libelle, new Inventaire { Name = Libelle, Date = DateTime.Today.AddDays(-1), XMLFilter = filtre.XMLFilter });
        }

        /// <summary>
        /// Lance la préparation de l'inventaire par la fenêtre de préparation et attend la fin de celle de l'inventaire Libelle
        /// </summary>
        public static long Prepare(string Libelle, Inventaire Inventaire)
        {
            // Zeroing the total first means the wait below cannot be met by the totals of an
            // earlier preparation with the same label, as happens when the per-store test prepares
            // "Boreal - Lyon" twice.
            Database.Execute(SGBDM.Replicateur.ConnectionString, "UPDATE invent SET t_tqsr = 0 WHERE libelle = '" + Libelle + "'");
            using (var preparation = new Preparation(Inventaire))
            {
                preparation.Show();
                // Lets the window finish loading before its OK button is clicked.
                Application.DoEvents();
                Controle<Button>(preparation, "vButtonTemplateOK").PerformClick();
                // The count must be exactly 1, so the wait also fails if two prepared inventories
                // share the label.
                Attend(() => Lit<long>("SELECT count(*) FROM invent WHERE state = 2 AND t_tqsr > 0 AND libelle = '" + Libelle + "'") == 1);
                // Closes the windows left open once the preparation has started; a later test
                // looks for the single open Preparation window.
                Application.OpenForms.OfType<PreparationDemarree>().ToList().ForEach(f => f.Close());
            }
            return Lit<long>("SELECT no_invent FROM invent WHERE libelle = '" + Libelle + "'");
        }

        [Fact]
        public void PreparationWritesTheStockAtTheDateOfTheChosenStore()
        {
            Base();
            long no = Prepare("Paris");
            // Only store 1 is linked to the inventory, from the filter built by Prepare(Libelle).
            Assert.Equal(new long[] { 1 }, SGBDM.Replicateur.NewContexte("test").SqlQueryListInt64("SELECT no_magasin FROM invmagasin WHERE no_invent = " + no).ToArray());
            // Article 1000 has stock 2 now and one unit sold today, so its quantity at yesterday's
            // date is 3.
            Assert.Equal(3, Lit<int>("SELECT qsr FROM invnewarticle WHERE no_article = 1000"));
            // Paris holds 2 + 3 + 4 tee-shirts and 3 + 4 + 5 pulls, 21 in all, plus the unit sold
            // today: 22.
            Assert.Equal(22, Lit<int>("SELECT t_tqsr FROM invent"));
            // At pamp 5 for tee-shirts and 6 for pulls: 10 × 5 + 12 × 6 = 122.
            Assert.Equal(122m, Lit<decimal>("SELECT t_tpqsr FROM invent"));
            // One line per model: tee-shirt and pull.
            Assert.Equal(2, Lit<int>("SELECT count(*) FROM invnewcritmod WHERE no_invent = " + no));
        }

        [Fact]
        public void PerStoreInventoryKeepsItsStoreWhenPreparedAgain()
        {
            Base();
            // With one inventory per store, the test expects the label to be the name followed by
            // the store, and waits for the Lyon one.
            var lyon = MetierInventaire.LoadInvent(new ContexteFrontEnd(null), Prepare("Boreal - Lyon", new Inventaire { Name = "Boreal", Date = DateTime.Today, UnInvParMagasin = true }).ToString());
            lyon.LoadCompatibleInventaire(new ContexteFrontEnd(null));
            // Prepares the Lyon inventory again from its own compatible settings; it must not
            // widen to every store.
            Prepare("Boreal - Lyon", lyon.CompatibleInventaire);
            Assert.Equal(new long[] { 2 }, SGBDM.Replicateur.NewContexte("test").SqlQueryListInt64("SELECT no_magasin FROM invmagasin JOIN invent USING(no_invent) WHERE libelle = 'Boreal - Lyon'").ToArray());
            // Lyon holds 3 + 4 + 5 tee-shirts and 4 + 5 + 6 pulls, and today's sale is in Paris:
            // 27.
            Assert.Equal(27, Lit<int>("SELECT t_tqsr FROM invent WHERE libelle = 'Boreal - Lyon'"));
        }

        /// <summary>
        /// Choisit la catégorie dans l'écran des filtres et rend les contrôles de sa plage (mode, début, fin, minimum, maximum, exclusion)
        /// </summary>
        static Control.ControlCollection Plage(Control Reglages, string Categorie)
        {
            var filtres = Controle<FiltersControl>(Reglages, "filtersControl1");
            // CheckedListBox derives from ListBox, so it is excluded to leave the single list of
            // categories.
            var categories = filtres.Controls.OfType<ListBox>().Single(l => !(l is CheckedListBox));
            categories.SelectedIndex = categories.Items.Cast<object>().ToList().FindIndex(c => c.ToString() == Categorie);
            // The single FlowLayoutPanel is read after the selection, and its controls are indexed
            // in the order given in the summary.
            return filtres.Controls.OfType<FlowLayoutPanel>().Single().Controls;
        }

        [Fact]
        public void DateAndPriceFiltersHoldTheirArticlesAndAreReloaded()
        {
            Base();
            // Only the tee-shirt model gets a first delivery date in March 2024, and only 1000,
            // 1010 (Paris tee-shirts S and M) and 1100 (Paris pull S) get a sale price of 15.
            Database.Execute(SGBDM.Replicateur.ConnectionString, "UPDATE critmod SET premiere_date_liv = '2024-03-10' WHERE no_critmod = 30; UPDATE article SET pva = 15 WHERE no_article IN (1000, 1010, 1100)");
            using (var fenetre = new Form())
            {
                var reglages = new InvPreparationCtrl(new Inventaire { Name = "Plages", Date = DateTime.Today });
                fenetre.Controls.Add(reglages);
                fenetre.Show();
                // Personalized mode uses the start picker at index 1 and the end picker at index
                // 2.
                var date = Plage(reglages, "Date de première livraison");
                ((ComboBox)date[0]).SelectedIndex = (int)Filters.Extractor.FilterDateData.Personalized;
                ((DateTimePicker)date[1]).Value = new DateTime(2024, 3, 1);
                ((DateTimePicker)date[2]).Value = new DateTime(2024, 3, 31);
                // Intervalle uses the minimum at index 3 and the maximum at index 4; 10 to 20
                // keeps the price of 15.
                var prix = Plage(reglages, "Prix de vente");
                ((ComboBox)prix[0]).SelectedIndex = (int)Filters.Extractor.FilterNumData.Intervalle;
                ((NumericUpDown)prix[3]).Value = 10;
                ((NumericUpDown)prix[4]).Value = 20;
                // The inventory is built from the control's settings, saved as XML and read back.
                long no = Prepare("Plages", Inventaire.LoadFromXML(((ICronConfControl)reglages).SaveToString()));
                // Both filters must hold: the date keeps the tee-shirts and the price keeps 1000,
                // 1010 and 1100, which leaves 1000 and 1010.
                Assert.Equal(new long[] { 1000, 1010 }, SGBDM.Replicateur.NewContexte("test").SqlQueryListInt64("SELECT no_article FROM invnewarticle ORDER BY 1").ToArray());

                var inventaire = MetierInventaire.LoadInvent(new ContexteFrontEnd(null), no.ToString());
                inventaire.LoadCompatibleInventaire(new ContexteFrontEnd(null));
                ((ICronConfControl)reglages).LoadFromString(inventaire.CompatibleInventaire.ToXml());
                // Loading the prepared inventory's settings back into the control must restore the
                // end of the date range and the price maximum.
                Assert.Equal(new DateTime(2024, 3, 31), ((DateTimePicker)Plage(reglages, "Date de première livraison")[2]).Value);
                Assert.Equal(20m, ((NumericUpDown)Plage(reglages, "Prix de vente")[4]).Value);
            }
        }

        [Fact]
        public void ListShowsTheCurrentInventoriesAndQuarantinesOne()
        {
            Base();
            long garde = Prepare("Garde"), retire = Prepare("Retire");
            // Rows 7 (state 0) and 8 (state 4) are added beside the two prepared inventories.
            Database.Execute(SGBDM.Replicateur.ConnectionString, "INSERT INTO invent (no_invent, libelle, state, percentprepa, newformat) VALUES (7, 'Vide', 0, 40, true), (8, 'Clos', 4, 100, true)");
            using (var liste = new ListeInventaires())
            {
                liste.Show();
                var browse = Controle<Browse.Browse>(liste, "browse1");
                // Waiting for two rows also checks that rows 7 and 8 are left out of the list.
                Attend(() => browse.Items.Count == 2);
                Assert.Equal("En cours", browse.Columns[2].Texte(browse.Items[0].data[2].donnee));

                // Calls the private delete handler directly, with the inventory to remove and a
                // quarantine value.
                Appelle(liste, "browse1_EventSuppression", browse, new BrowseEventDataArgs { ChampsDeSelection = new object[] { retire }, Quarantaines = new object[] { "1" } });
                Attend(() => browse.Items.Count == 1);
                // The remaining row is the inventory that was kept.
                Assert.Equal(garde, browse.GetChampDeReference(0));
            }
        }

        [Fact]
        public void SelectionModeChoosesAnInventoryOnAnyTab()
        {
            Base();
            long no = Prepare("Choisi");
            using (var liste = new ListeInventaires(true, "terminal", "saisie.txt"))
            {
                liste.Show();
                // The third tab must also list the prepared inventory and let it be chosen.
                Controle<TabControl>(liste, "vTabControl1").SelectedIndex = 2;
                Attend(() => Controle<Browse.Browse>(liste, "browse1").Items.Count == 1);
                Controle<Button>(liste, "vButtonSelect").PerformClick();
                Assert.Equal(no.ToString(), liste.No_Inventaire);
            }
        }

        [Fact]
        public void RenameAndSettingsGoThroughTheSettingsControl()
        {
            Base();
            // Prepare(Libelle) sets the Paris store filter, which must survive the rename.
            long no = Prepare("Avant");
            var inventaire = MetierInventaire.LoadInvent(new ContexteFrontEnd(null), no.ToString());
            inventaire.LoadCompatibleInventaire(new ContexteFrontEnd(null));
            using (var fenetre = new Form())
            {
                var reglages = new InvPreparationCtrl();
                fenetre.Controls.Add(reglages);
                ((ICronConfControl)reglages).LoadFromString(inventaire.CompatibleInventaire.ToXml());
                fenetre.Show();
                Application.DoEvents();
                Controle<TextBox>(reglages, "vTextBox1").Text = "Après";
                Controle<Button>(reglages, "vModif").PerformClick();
                // There is only one inventory, so the label is read without a condition.
                Attend(() => Lit<string>("SELECT libelle FROM invent") == "Après");

                // Saving the control again must keep the inventory number, KeepQty and the one
                // included store.
                var relu = Inventaire.LoadFromXML(((ICronConfControl)reglages).SaveToString());
                Assert.Equal(no.ToString(), relu.NoInvent);
                Assert.True(relu.KeepQty);
                Assert.Equal(new[] { "1" }, new FrontEndFilterComponent { XMLFilter = relu.XMLFilter }.GetRawFilter("Magasin").Datas.Keys);
            }
        }

        [Fact]
        public void SelectionActionOpensThePreparationOnTheSelectionFilter()
        {
            Base();
            var selection = new FrontEndFilterComponent();
            selection.FilterQuery("FROM article, critmod, modele");
            selection.ExcludeAll("Modele");
            selection.Include("Modele", "21");
            // Among the model-selection entries, the action is found by the type of its plugin.
            var entree = PluginHost.GetEntries<PluginSelectModele>().Single(e => e.Plugin is PlugInfos);
            ((IPluggable)Activator.CreateInstance(entree.PluggableType)).RunPlug(entree, new object[] { PluginSelectList.TypeParam.Critere, selection });

            // Running the action must open exactly one Preparation window, holding the filter on
            // model 21.
            var preparation = Application.OpenForms.OfType<Preparation>().Single();
            Application.DoEvents();
            Controle<TextBox>(preparation, "vTextBox1").Text = "Pulls";
            Controle<Button>(preparation, "vButtonTemplateOK").PerformClick();
            Attend(() => Lit<long>("SELECT count(*) FROM invent WHERE state = 2") == 1);
            // These windows are not under a using block here, so both kinds are closed by hand.
            Application.OpenForms.OfType<Form>().Where(f => f is Preparation || f is PreparationDemarree).ToList().ForEach(f => f.Close());
            // Only pulls (model 21) of both stores are counted: 3 + 4 + 5 in Paris plus 4 + 5 + 6
            // in Lyon = 27.
            Assert.Equal(27, Lit<int>("SELECT t_tqsr FROM invent"));
        }

        [Fact]
        public void OldInventoryIsConvertedToStoresAndArticleLines()
        {
            Base();
            // An old-format inventory (newformat false) with three article lines: 1000 in Paris,
            // and 1001 and 1101 in Lyon.
            Database.Execute(SGBDM.Replicateur.ConnectionString, "INSERT INTO invent (no_invent, libelle, state, newformat) VALUES (5, 'Ancien', 2, false);" +
                "INSERT INTO invarticle VALUES (5, 1000, 2, 1, 5), (5, 1001, 3, 3, 5), (5, 1101, 7, 6, 6)");
            var c = new ContexteFrontEnd(null);
            var inventaire = MetierInventaire.LoadInvent(c, "5");
            Assert.True(inventaire.ConversionInventaire(c));
            // The two stores are those of the three articles.
            Assert.Equal(2, Lit<int>("SELECT count(*) FROM invmagasin WHERE no_invent = 5"));
            // The fourth values of the lines, 1 + 3 + 6, give the total of 10.
            Assert.Equal(10, Lit<int>("SELECT t_tqsi FROM invent"));
            // The state stays 2 and no old-format article lines remain.
            Assert.Equal("2,0", Lit<int>("SELECT state FROM invent") + "," + Lit<int>("SELECT count(*) FROM invarticle"));
        }
    }
}
