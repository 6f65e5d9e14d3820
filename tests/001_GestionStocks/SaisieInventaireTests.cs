/*
 * Drives the inventory entry windows against a prepared database. Each test calls Base and
 * Prepare, opens a window, acts on its controls or calls its private handlers by name through
 * Appelle, then reads tables such as invent, invnewarticle, invcode and detmvt with Lit. Ouvre
 * reaches SaisieInventaire only through ListeInventaires. Grille and GrilleEditee load a grid for
 * a given critmod and return the grid or its cell editor. The conditions given to Attend are how
 * the tests follow loads and saves to their visible or stored effect. Tests that open
 * SaisieInventaire call Ferme in finally, so a failed assert does not leave forms in
 * Application.OpenForms for the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FicheStock;
using Inventaires;
using LienSGBDM;
using Listes;
using norteRo.Utilitaire.Inventaires;
using Xunit;
using static Tests.GestionStocks.InventairesTests;

namespace Tests.GestionStocks
{
    /// <summary>
    /// Every test starts with Base() and prepares its own inventory under its own label, whose
    /// number Prepare returns.
    /// </summary>
    public class SaisieInventaireTests
    {
        /// <summary>
        /// Fenêtre de saisie de l'inventaire, ouverte par la liste des inventaires
        /// </summary>
        static Form Ouvre(long NoInvent)
        {
            // The list is shown first, and LoadInventaire is then invoked on it by name with the
            // number as text; that call is what opens the entry window.
            var liste = new ListeInventaires();
            liste.Show();
            Appelle(liste, "LoadInventaire", NoInvent.ToString());
            Attend(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "SaisieInventaire"));
            // Single throws if the entry window is missing or open twice, so a window left over
            // from another test makes this fail.
            return Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "SaisieInventaire");
        }

        static void Ferme()
        {
            // ToList copies the forms first, because disposing a form while enumerating
            // Application.OpenForms would change the collection under the loop. This pass disposes
            // every form except ListeInventaires, and the next pass disposes the list and anything
            // left.
            Application.OpenForms.Cast<Form>().Where(f => !(f is ListeInventaires)).ToList().ForEach(f => f.Dispose());
            Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Dispose());
        }

        /// <summary>
        /// Lignes de la grille chargée (une par magasin puis ses lignes de quantités)
        /// </summary>
        static BListView Grille(Form Saisie, string Liste, string Critmod)
        {
            var liste = Controle<ListeSaisieDirecte>(Saisie, Liste);
            // The grid is reloaded for the given critmod, and the second argument is false in
            // every call here.
            liste.ChangeCritmod(Critmod, false);
            var grille = Controle<BListView>(liste, "listeSaisie");
            // Having items is not enough: the condition also needs data in the first cell of the
            // first row.
            Attend(() => grille.Items.Count > 0 && grille.Items[0].data[0].donnee != null);
            return grille;
        }

        /// <summary>
        /// Grille de la liste, sur son onglet affiché, avec l'éditeur ouvert dans la première cellule de quantité
        /// </summary>
        static BListView GrilleEditee(Form Saisie, string Page, string Liste, out TextBox Texte)
        {
            // The tab holding the list is selected before loading, so the grid and its editor sit
            // on the visible page.
            var page = Controle<TabPage>(Saisie, Page);
            ((TabControl)page.Parent).SelectedTab = page;
            BListView grille = Grille(Saisie, Liste, "31");
            // ControlSaisies[1] is the quantity editor, and its visibility shows that a cell is in
            // edit mode.
            Attend(() => grille.ControlSaisies[1].Visible);
            // Single requires the numeric editor to hold exactly one TextBox. Tests write to
            // SelectedText so the value goes in at the caret, as if typed.
            Texte = ((AvTextBox.AvRControlNumerique)grille.ControlSaisies[1]).AvNumerique.Controls.OfType<TextBox>().Single();
            return grille;
        }

        [Fact]
        public void DirectEntryIsSavedAsABarcodeFileIntoTheCountAndReported()
        {
            Base();
            long no = Prepare("Comptage");
            Form saisie = Ouvre(no);
            try
            {
                BListView grille = Grille(saisie, "listeSaisieDirecte1", "31");
                // Row 2 is filled by writing each cell tag's PositionGrilleTaille into its QSI,
                // without going through the grid editor. The expected total of 6 in t_tqsi and the
                // 3 on article 1120 follow from those positions.
                foreach (var infos in grille.Items[2].data.Select(c => c.Tag).OfType<MetierInventaire.SaisieDirecteInfos>())
                    infos.QSI = infos.PositionGrilleTaille;
                // The asserts show the saved direct entry lands in the invent total and as an
                // entinvbar record labelled s:comptage.
                Controle<ListeSaisieDirecte>(saisie, "listeSaisieDirecte1").Sauve();
                Attend(() => Lit<int>("SELECT t_tqsi FROM invent") == 6);
                Assert.Equal(3, Lit<int>("SELECT qsi FROM invnewarticle WHERE no_article = 1120"));
                Assert.Equal("s:comptage", Lit<string>("SELECT libelle FROM entinvbar"));

                // vDif_Click is invoked directly to produce the difference report. The
                // ReportBuilder form it opens exposes its output path through a Fichier property,
                // read here by reflection.
                Appelle(saisie, "vDif_Click", null, EventArgs.Empty);
                var etat = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "ReportBuilder");
                string texte = File.ReadAllText((string)etat.GetType().GetProperty("Fichier").GetValue(etat));
                Assert.Contains("Comptage", texte);
                // The report must contain the inventory label and carry its number in an id
                // attribute.
                Assert.Contains("id=\"" + no + "\"", texte);
            }
            finally
            {
                Ferme();
            }
        }

        [Fact]
        public void CountTypedIntoACellIsSavedAsTyped()
        {
            Base();
            Form saisie = Ouvre(Prepare("Cellules"));
            try
            {
                BListView grille = GrilleEditee(saisie, "vTabPageSaisie", "listeSaisieDirecte1", out TextBox texte);
                // After FinSaisie the next typed value goes to another cell; the assert below
                // shows the 3 landing on article 1110.
                texte.SelectedText = "7";
                grille.FinSaisie();
                texte.SelectedText = "3";
                grille.FinSaisie();
                Controle<ListeSaisieDirecte>(saisie, "listeSaisieDirecte1").Sauve();
                // 10 is 7 + 3.
                Attend(() => Lit<int>("SELECT t_tqsi FROM invent") == 10);
                Assert.Equal(3, Lit<int>("SELECT qsi FROM invnewarticle WHERE no_article = 1110"));

                // Next and then Previous each move the editor. The condition waits for the TextBox
                // to have focus before typing, so a 5 goes into two cells.
                foreach (string bouton in new[] { "vButtonNext", "vButtonPrevious" })
                {
                    Controle<Button>(Controle<ListeSaisieDirecte>(saisie, "listeSaisieDirecte1"), bouton).PerformClick();
                    Attend(() => texte.Focused);
                    texte.SelectedText = "5";
                }
                Controle<ListeSaisieDirecte>(saisie, "listeSaisieDirecte1").Sauve();
                // The total is 13, with 5 on both 1000 and 1100, while 1110 keeps its 3. Since 5 +
                // 5 + 3 = 13, the 7 typed earlier sat on article 1000 and was replaced by the 5,
                // not added to it.
                Attend(() => Lit<int>("SELECT t_tqsi FROM invent") == 13);
                Assert.Equal("5,5", Lit<int>("SELECT qsi FROM invnewarticle WHERE no_article = 1000") + "," + Lit<int>("SELECT qsi FROM invnewarticle WHERE no_article = 1100"));
            }
            finally
            {
                Ferme();
            }
        }

        [Fact]
        public void TerminalFileIsIntegratedAndRemovedAgain()
        {
            Base();
            long no = Prepare("Codes");
            // An entinvbar header for a terminal file is created through the replicator for store
            // 1 and this inventory. The internal number, read back from StrErr, is the reference
            // used by the barcode window and by the update below.
            var rep = SGBDM.Replicateur.Send(new RepGestionBase.Replication.RepJob(GestionBase.Add.EntInvBar("terminal", no.ToString(), "1", DateTime.Now, "", 0)));
            string fichier = RepGestionBase.Replication.NoReturns.LoadFromXML(rep.StrErr).ReturnNo_Interne("entinvbar");
            string terminal = Path.GetTempFileName();
            // Lines put either ';' or a tab between code and quantity, or give no quantity. The
            // asserts expect article 1000 at 4 + 1 = 5 from the two 300000 lines, article 1110 at
            // 2, and one line left unintegrated.
            File.WriteAllText(terminal, "300000;4\n300011\t2\n999999\n300000\n");
            using (var codes = new SaisieCodeBarres.Inventaire.SaisieInventaire(new SaisieCodeBarres.Inventaire.DatasInv { No_Magasin = "1", Reference = fichier }))
            {
                codes.Show();
                // Importe reads the temp file into the window, and Enregistre, called by name,
                // saves it. The window is expected to dispose itself afterwards.
                codes.Importe(terminal);
                Appelle(codes, "Enregistre");
                Attend(() => codes.IsDisposed);
            }
            bool fini = false;
            var maj = new SaisieCodeBarres.MajBar.MAJInventaire();
            // fini is set only when the completion handler gets no exception, so a failed
            // integration leaves the condition unmet.
            maj.TraitmentCompleteEventHandler += (DesignProgress.Traitment s, Exception e, ref bool h) => fini = e == null;
            maj.Run(null, fichier);
            Attend(() => fini);
            Assert.Equal(5, Lit<int>("SELECT qsi FROM invnewarticle WHERE no_article = 1000"));
            Assert.Equal(2, Lit<int>("SELECT qsi FROM invnewarticle WHERE no_article = 1110"));
            // Exactly one of the imported lines stays with integre = 0.
            Assert.Equal(1, Lit<int>("SELECT count(*) FROM invcode WHERE integre = 0"));

            // Cancelling the terminal file must take its quantities out of the inventory total and
            // delete its invcode lines, giving 0 for both.
            MetierInventaire.AnnuleEntInvBar(new ContexteFrontEnd(null), no, new[] { fichier });
            Assert.Equal("0,0", Lit<int>("SELECT t_tqsi FROM invent") + "," + Lit<int>("SELECT count(*) FROM invcode"));
        }

        [Fact]
        public void AdjustmentTypedIsSavedWhenTheWindowIsClosed()
        {
            Base();
            Form saisie = Ouvre(Prepare("Fermeture"));
            try
            {
                BListView grille = GrilleEditee(saisie, "vTabPageAjust", "listeSaisieDirecte2", out TextBox texte);
                texte.SelectedText = "2";
                grille.FinSaisie();
                // Close can show modal questions. A WinForms Timer ticks on the UI thread even
                // inside a dialog's message loop, so every 100 ms it answers Yes on each modal
                // form while Close runs.
                var reponse = new Timer { Interval = 100 };
                reponse.Tick += delegate { Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.DialogResult = DialogResult.Yes); };
                reponse.Start();
                saisie.Close();
                reponse.Stop();
                // The 2 typed on the adjustments tab must have been stored as qsa by the save made
                // on closing.
                Attend(() => Lit<long>("SELECT count(*) FROM invnewarticle WHERE qsa = 2") == 1);
            }
            finally
            {
                Ferme();
            }
        }

        [Fact]
        public void AutomaticAdjustmentsThenClosingGiveTheStockTheCountedQuantities()
        {
            Base();
            long no = Prepare("Cloture");
            // Articles 1000 and 1100 are given a counted quantity of 1 before the window loads
            // them.
            Database.Execute(SGBDM.Replicateur.ConnectionString, "UPDATE invnewarticle SET qsi = 1 WHERE no_article IN (1000, 1100)");
            Form saisie = Ouvre(no);
            try
            {
                BListView grille = Grille(saisie, "listeSaisieDirecte2", "31");
                // The selected row of the adjustments grid is identified by a Tag of true and the
                // label Ajustement in its first cell.
                Assert.Equal(true, grille.Items[grille.Selected].Tag);
                Assert.Equal("Ajustement", grille.Items[grille.Selected].data[0].donnee);

                // vButtonAjust_Click opens AjustementsAuto and Valide is invoked on it by name.
                // The window's Inventaire field is then read by reflection, since the test has no
                // other handle on it.
                Appelle(saisie, "vButtonAjust_Click", null, EventArgs.Empty);
                var ajustements = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "AjustementsAuto");
                Appelle(ajustements, "Valide");
                Func<MetierInventaire> inventaire = () => (MetierInventaire)saisie.GetType().GetField("Inventaire").GetValue(saisie);
                // The condition is met once the inventory has a stock movement header number.
                Attend(() => inventaire().GetInventNoEntMvt() != null);
                Assert.NotNull(inventaire().CompatibleInventaire);
                // Article 1000 ends with a delivery quantity of -2 in detmvt.
                Assert.Equal(-2, Lit<int>("SELECT qt_liv FROM detmvt WHERE no_article = 1000"));

                // The state is set to EnCloture and saved. The expected stock for articles 1000,
                // 1100, 1120 and 1121 is 0, 1, 0 and 6, and the last figure is the invent state
                // after saving.
                inventaire().SetInventState(InventaireStates.EnCloture);
                inventaire().Sauvegarde(new ContexteFrontEnd(null));
                Assert.Equal("0,1,0,6,4", string.Join(",", SGBDM.Replicateur.NewContexte("test").SqlQueryList<int>("SELECT stock FROM article WHERE no_article IN (1000, 1100, 1120, 1121) ORDER BY no_article"))
                    + "," + Lit<int>("SELECT state FROM invent"));
            }
            finally
            {
                Ferme();
            }
        }
    
        [Fact]
        public void MarkdownGoesToTheArticlesOfTheFilter()
        {
            Base();
            var inventaire = MetierInventaire.LoadInvent(new ContexteFrontEnd(null), Prepare("Decote").ToString());
            // SaisieDecote is created by reflection from the assembly of Preparation, with the
            // loaded inventory passed to its constructor.
            using (var decote = (Form)Activator.CreateInstance(typeof(Preparation).Assembly.GetType("Inventaires.SaisieDecote"), inventaire))
            {
                decote.Show();
                // The 25 entered here is stored as 0.25 in decote.
                Controle<NumericUpDown>(decote, "vNumericUpDown1").Value = 25;
                var filtre = Controle<ExtractionWindow.FiltersControl>(decote, "filtersControl1").ExtractComponent;
                // All models are excluded and then model 20 alone is included, so only its
                // articles receive the markdown.
                filtre.ExcludeAll("Modele");
                filtre.Include("Modele", "20");
                Controle<Button>(decote, "vButtonTemplateValid").PerformClick();
                Attend(() => decote.IsDisposed);
            }
            // Distinct decote values are sorted descending: 0.25 for the filtered articles and 0
            // for the rest. Invariant culture keeps the decimal point independent of the machine.
            Assert.Equal("0.25,0", string.Join(",", SGBDM.Replicateur.NewContexte("test").SqlQueryList<decimal>("SELECT DISTINCT ia.decote FROM invnewarticle AS ia JOIN article AS a USING(no_article) ORDER BY 1 DESC")
                .Select(d => d.ToString(System.Globalization.CultureInfo.InvariantCulture))));
        }

        [Fact]
        public void ProductSheetTabShowsTheInventoryFiguresBySize()
        {
            Base();
            Prepare("Fiche");
            Database.Execute(SGBDM.Replicateur.ConnectionString, "UPDATE invnewarticle SET qsi = 1 WHERE no_article = 1000");
            using (var fiche = new TabFicheStock())
            {
                fiche.Show();
                // The InventByModele tab is selected before model 20 is loaded into the sheet.
                Controle<TabControl>(fiche, "conteneurTabForm1").SelectedTab = (TabPage)fiche.Onglets.OfType<InventByModele>().Single().Parent;
                fiche.ChargeModele(20);
                var liste = Controle<ListeAvecBouton>(fiche.Onglets.OfType<InventByModele>().Single(), "listeAvecBouton1");
                Attend(() => liste.Items.Count == 8);
                // Row 0 carries the inventory label in its first column. Rows 1 to 3 are read from
                // their second column and hold 3, 1 and 2.
                Assert.Equal(new object[] { "Fiche", "3", "1", "2" }, Enumerable.Range(0, 4).Select(l => liste.Items[l].data[l == 0 ? 0 : 1].donnee).ToArray());
                // Only the start of row 4's value is checked.
                Assert.StartsWith("15", (string)liste.Items[4].data[1].donnee);

                // Lyon choisi à l'écran, puis tous les magasins pendant qu'un autre onglet est affiché : l'onglet revenu montre tous les magasins
                fiche.CurrentMagasin.Choix = "2";
                fiche.CurrentMagasin.Checked = false;
                // Choosing store 2 with the box unchecked must move the row count away from 8.
                Attend(() => liste.Items.Count != 8);
                var onglets = Controle<TabControl>(fiche, "conteneurTabForm1");
                TabPage page = onglets.SelectedTab, autre = new TabPage();
                onglets.TabPages.Add(autre);
                onglets.SelectedTab = autre;
                // All stores are ticked again while another tab is shown, so the list must come
                // back to 8 rows once its tab is selected.
                fiche.CurrentMagasin.Checked = true;
                onglets.SelectedTab = page;
                Attend(() => liste.Items.Count == 8);
            }
        }
    }
}
