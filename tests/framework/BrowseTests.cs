/*
 * Covers list controls and background work: a grouped Browse query filtered and then reloaded,
 * editing a cell its row lacks, and a Traitment whose error reaches its end handler.
 */
using System;
using System.Linq;
using System.Threading;
using DesignProgress;
using Listes;
using Xunit;

namespace Tests.Framework
{
    public class BrowseTests
    {
        [Fact]
        public void BrowseListsTheQueryRowsOfItsTabFilterWithTheirGroupedCustomData()
        {
            var cs = Database.Create();
            // Each essai row has detail quantities: row 1 sums to 10, row 2 to 1 and row 3 to 5.
            Database.Execute(cs, @"CREATE TABLE essai (no_essai integer, libelle text, etat integer, priv integer);
                CREATE TABLE essai_det (no_essai integer, qte integer);
                INSERT INTO essai VALUES (1, 'un', 0, 0), (2, 'deux', 2, 1), (3, 'trois', 0, 1);
                INSERT INTO essai_det VALUES (1, 4), (1, 6), (2, 1), (3, 5);");
            // Rows are grouped by the reference field. The extra select columns become custom
            // data, with index 0 the state and index 1 the summed quantity.
            using (var browse = new Browse.Browse { ActiveGroupeBy = true, SqlChampDeReference = "e.no_essai",
                SqlAddTable = "essai AS e LEFT JOIN essai_det AS d USING(no_essai)", SqlAddColSelect = "e.etat, SUM(COALESCE(d.qte, 0)), '0'" })
            {
                var type = new Browse.BrowseColumnHeader { ChampSQL = "e.priv, e.etat",
                    procStyle = (p, t, data) => Convert.ToInt32(data[0]) == 0 ? "Public" : "Privé " + data[1] };
                browse.Columns.AddRange(new BColumnHeader[] { new Browse.BrowseColumnHeader { ChampSQL = "e.libelle" }, type });

                browse.SqlAddWhere = "e.etat = '0'";
                browse.GeneListe();
                // Only state 0 rows remain, 3 then 1. Row 0 is 3, private with state 0, so it
                // shows Privé 0. Row 1 is 1, with 4 + 6 = 10 returned as a long, since PostgreSQL
                // sums integers as bigint.
                Assert.Equal(new object[] { 3, 1 }, Enumerable.Range(0, browse.Items.Count).Select(browse.GetChampDeReference).ToArray());
                Assert.Equal("Privé 0", type.Texte(browse.Items[0].data[1].donnee));
                Assert.Equal(10L, browse.GetCustomData(1, 1));
                // The reference of the selected row, the first one, is 3.
                Assert.Equal(3, browse.ChampDeReference);

                browse.SqlAddWhere = "";
                // Reloaded without the filter, GeneListe(1) selects the row whose reference is 1.
                browse.GeneListe(1);
                Assert.Equal(3, browse.Items.Count);
                Assert.Equal("un", browse.Items[browse.Selected].data[0].donnee);
            }
        }

        [Fact]
        public void CellMissingFromItsRowIsEditedAndKept()
        {
            using (var fenetre = new System.Windows.Forms.Form())
            {
                var liste = new BListView();
                // The second column is editable, but the item holds only one cell.
                liste.Columns.AddRange(new[] { new BColumnHeader(), new BColumnHeader { ColonneEdit = true } });
                liste.Items.Add(new BListViewItem(new BListViewModule("a")));
                fenetre.Controls.Add(liste);
                // The form is shown so the list has a live window for its edit controls.
                fenetre.Show();
                liste.Selected = 0;
                liste.EditPremiereCase();
                liste.ControlSaisies[0].Donnee = "b";
                liste.FinSaisie(false);
                // Ending the edit without cancelling creates the missing second cell with the
                // typed value.
                Assert.Equal("b", liste.Items[0].data[1].donnee);
            }
        }

        [Fact]
        public void TraitmentHandsTheErrorOfItsWorkToItsEnd()
        {
            var fin = new ManualResetEventSlim();
            Exception erreur = null;
            object retour = null;
            var traitment = new Traitment("Essai") { ContextReturnData = "rappel" };
            traitment.OnDo((s, stats) => { throw new InvalidOperationException("échec"); })
                .OnEnd((Traitment s, Exception e, ref bool handled) => { erreur = e; retour = s.ContextReturnData; handled = true; fin.Set(); });
            traitment.BeginExecute(null);
            // The test waits up to ten seconds for the end handler rather than expecting
            // BeginExecute to finish the work before it returns.
            Assert.True(fin.Wait(10000));
            Assert.IsType<InvalidOperationException>(erreur);
            Assert.Equal("rappel", retour);
        }
    }
}
