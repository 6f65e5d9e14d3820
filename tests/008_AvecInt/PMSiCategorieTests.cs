/*
 * Saves a site-specific label for category 5 through PMSiCategorie, reads it back through a second
 * instance on the same database, and checks that a single si_categorie1 row was written.
 */
using LienSGBDM;
using logger;
using sydaZo.PluginMetier.PluginTable;
using Xunit;

namespace Tests.PrestaShop
{
    public class PMSiCategorieTests
    {
        [Fact]
        public void SiteDataOfACategoryIsSavedAndReadBack()
        {
            var cs = Database.Create();
            Database.Execute(cs, "INSERT INTO categorie1 (no_categorie1, libelle) VALUES (5, 'Robes')");
            var ctx = SGBDM.Replicateur.NewContexte("test");
            var pm = new PMSiCategorie(1);
            // Load comes before AddSiCategorie, which returns the site 1 entry that the getters
            // and setters take.
            pm.Load(ctx, 5);
            var site = pm.AddSiCategorie(1);
            pm.SetSiCategorieLibelle(site, "Robes d'été");
            pm.Sauvegarde(ctx);

            var relu = new PMSiCategorie(1);
            relu.Load(ctx, 5);
            site = relu.AddSiCategorie(1);
            Assert.Equal("Robes d'été", relu.GetSiCategorieLibelle(site));
            // The smart URL is derived from the label: lower case, accent dropped, space and
            // apostrophe turned into hyphens.
            Assert.Equal("robes-d-ete", relu.GetSiCategorieSmartURL(site));
            Assert.Equal(1L, ctx.SqlQueryScalar<long>("SELECT COUNT(*) FROM si_categorie1 WHERE no_categorie1 = 5"));
            // Constructing with 5 throws UEG_Exception.
            Assert.Throws<UEG_Exception>(() => new PMSiCategorie(5));
        }
    }
}
