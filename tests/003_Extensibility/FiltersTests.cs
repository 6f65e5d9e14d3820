/*
 * Exercises the extraction filter set without a database. It covers SQL WHERE fragments per
 * category, saving and reloading a whole set as XML, mapping a category to an aliased column or
 * expression, and loading dynamic filters from embedded resources. It also checks that saved
 * selections survive binary serialization. Results are checked through CalculFiltreSQL,
 * SQLQualifiedName or the reloaded values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Filters.Data;
using Filters.Dynamique;
using Filters.Extractor;
using Xunit;
using FiltreSet = Filters.Extractor.Filters;

namespace Tests.Extensibility
{
    public class FiltersTests
    {
        [Fact]
        public void CategoryFiltersGiveTheWhereFragment()
        {
            var set = new FiltreSet();
            // ExcludeAll followed by Inclusion on "2" leaves store 2 as the only one allowed. The
            // SQL becomes an IN list holding that value, and IsFiltered is true for any other
            // store, such as 3.
            set.ExcludeAll("Magasin");
            set["Magasin"]["2"] = Filter.FilterMode.Inclusion;
            Assert.Equal("m.no_magasin IN ('2')", set["Magasin"].CalculFiltreSQL("m.no_magasin"));
            Assert.True(set.IsFiltered("Magasin", "3"));
            Assert.False(set.IsFiltered("Magasin", "2"));

            // The casts rely on the prefix before the dot choosing the filter kind: Date gives a
            // DateFilter here, and further down DateP, Heure and Decimal give the period, time and
            // decimal filters.
            var date = (DateFilter)set.GetOrCreateFilter("Date.date_vte");
            date.Date.DefinirDates(new DateTime(2024, 2, 1), new DateTime(2024, 2, 29));
            // The end is widened to 23:59:59, so the whole of 29 February is included.
            Assert.Equal("(t.date_vte>='2024-02-01 00:00:00' AND t.date_vte<='2024-02-29 23:59:59')", set["Date.date_vte"].CalculFiltreSQL("t.date_vte"));
        }

        [Fact]
        public void XmlRoundTripKeepsKindsAndValues()
        {
            // One filter of each kind, plus a category and a non-default quarantine setting, so
            // the XML round trip covers all of them.
            var set = new FiltreSet { QuarantineMethod = FiltreSet.QuarantineState.Only };
            ((DateFilter)set.GetOrCreateFilter("Date.date_vte")).Date.DefinirDates(new DateTime(2024, 2, 1), new DateTime(2024, 2, 29));
            ((DateFilterPeriode)set.GetOrCreateFilter("DateP.date_stock")).Periode.DefinirDates(new DateTime(2024, 3, 1));
            ((TimeFilter)set.GetOrCreateFilter("Heure.heure_vte")).Mode = FilterTimeData.Matin;
            var montant = (DecimalFilter)set.GetOrCreateFilter("Decimal.montant");
            montant.Mode = FilterNumData.Intervalle;
            montant.Minimum = 1.5m;
            montant.Maximum = 10m;
            set.ExcludeAll("Magasin");
            set["Magasin"]["2"] = Filter.FilterMode.Inclusion;

            var relu = new FiltreSet();
            relu.LoadFromXML(set.ToXML());

            Assert.Equal(FiltreSet.QuarantineState.Only, relu.QuarantineMethod);
            // Matching keys, filter types and SQL for the dummy column c show the reload lost
            // nothing.
            Assert.Equal(set.Keys, relu.Keys);
            foreach (var pair in set)
            {
                Assert.IsType(pair.Value.GetType(), relu[pair.Key]);
                Assert.Equal(pair.Value.CalculFiltreSQL("c"), relu[pair.Key].CalculFiltreSQL("c"));
            }

            // A quarantine attribute given as true is read as Yes.
            relu.LoadFromXML("<filters quarantine=\"true\" />");
            Assert.Equal(FiltreSet.QuarantineState.Yes, relu.QuarantineMethod);
        }

        [Fact]
        public void CategoryMapsToTheAliasedColumn()
        {
            var alias = new Dictionary<string, string> { { "article", "a" } };
            // With article aliased to a, a plain field becomes a.no_article. In an expression,
            // both [table]. and article. are rewritten to a. and the whole is wrapped in
            // parentheses.
            var colonne = new SQLExtractedCategory(null, new ExtractCategory(), alias, "article", new ExtractFieldInfos { Field = "no_article" });
            var expression = new SQLExtractedCategory(null, new ExtractCategory(), alias, "article", new ExtractFieldInfos { ExField = "[table].px * article.qte" });
            Assert.Equal("a.no_article", colonne.SQLQualifiedName);
            Assert.Equal("(a.px * a.qte)", expression.SQLQualifiedName);
        }

        [Fact]
        public void DynamicCatalogueReadsResourcesAndSkipsDuplicates()
        {
            var catalogue = new FiltreDynamique();
            // Resources of this test assembly under Dynamique are read. Only one filter is kept,
            // and MessageErr names F1.
            catalogue.AddAssembly(typeof(FiltersTests).Assembly, "Dynamique");
            Assert.Single(catalogue);
            Assert.StartsWith("SELECT", catalogue["F1"].SQLQuerie);
            Assert.Contains("F1", catalogue.MessageErr);
            // Groups G1 and G2 must not give the same answer.
            Assert.NotEqual(catalogue.GetGroupeExiste("G1"), catalogue.GetGroupeExiste("G2"));
        }

        [Fact]
        public void SavedSelectionsKeepTheirNameThroughSerialization()
        {
            var saves = new DynamiqueSaves("Stock positif", 4) { FilterMode = Filter.FilterMode.FILTER_EXCLUDE };
            saves.Add("F1", new DynamiqueSave("F1", "<filters quarantine=\"No\" />"));
            var stream = new MemoryStream();
            // BinaryFormatter round trip through a MemoryStream; Position goes back to 0 before
            // reading.
            new BinaryFormatter().Serialize(stream, saves);
            stream.Position = 0;
            var relu = (DynamiqueSaves)new BinaryFormatter().Deserialize(stream);
            Assert.Equal("Stock positif", relu.Name);
            Assert.Equal(Filter.FilterMode.FILTER_EXCLUDE, relu.FilterMode);
            Assert.Equal("<filters quarantine=\"No\" />", relu["F1"].XMLFilter);
        }
    }
}
