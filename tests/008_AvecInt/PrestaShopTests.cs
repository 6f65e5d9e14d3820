/*
 * Exercises LinkApi against the stub shop from Boutique: handshake and authentication, order
 * import into sales, catalog, customer and stock export as import jobs, photos, checkpoints, split
 * uploads, site configuration, payment mapping and the licence check of the cron task. Each test
 * starts its own stub and database, and Job reads back the jobs/n.xml files the stub writes for
 * each import it receives.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using LoadResources;
using sydaZo.PrestaShop;
using sydaZo.PrestaShop.Cron;
using Xunit;
using static sydaZo.PrestaShop.LinkApi.LinkApi;
using LinkApi = sydaZo.PrestaShop.LinkApi.LinkApi;

namespace Tests.PrestaShop
{
    public class PrestaShopTests
    {
        /// <summary>
        /// A shop that knows only API key "cle" and tax rule group 7.
        /// </summary>
        private const string Vide = "{\"key\": \"cle\", \"taxes\": [{\"id_tax_rules_group\": \"7\", \"name\": \"FR 20%\"}]}";

        private static string Commande(int id, DateTime date)
        {
            // date_upd is fixed in 2099 while date varies, so only the order date separates the
            // two orders; each holds ROBE-M at 60 plus 5 shipping, 65 in all, paid by
            // ps_checkpayment.
            return "{\"id\": " + id + ", \"date_upd\": \"2099-01-01 00:00:00\", \"date\": \"" + date.ToString("yyyy-MM-dd HH:mm:ss") + "\", \"reference\": \"REF" + id
                + "\", \"mail\": \"marie@exemple.fr\", \"payment\": \"ps_checkpayment\", \"total_paid\": 65, \"total_shipping_tax_incl\": 5, \"total_shipping_tax_rate\": 20,"
                + " \"details\": [{\"sku\": \"ROBE-M\", \"qty\": 1, \"tax_rate\": 20, \"product_price_tax_incl\": 60, \"total_price_tax_incl\": 60}]}";
        }

        private static XElement Job(Boutique b, int n)
        {
            // Throws when the stub has not written job n, since Fichier then returns null.
            return XElement.Parse(b.Fichier("jobs/" + n + ".xml"));
        }

        [Fact]
        public void HandshakeReadsTheShopTaxRules()
        {
            using (var b = new Boutique(Vide))
            {
                var api = new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Url, "cle"));
                Assert.Equal("FR 20%", api.Informations.Taxes.Single(t => t.id_tax_rules_group == "7").name);
                // A wrong key already fails in the constructor.
                var refus = Assert.Throws<LException>(() => new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Url, "mauvaise")));
                Assert.Contains("authentification refusée", refus.Message);
            }
        }

        [Fact]
        public void OrderIsImportedIntoSalesOnceAndOldOrdersAreSkipped()
        {
            var shop = "{\"key\": \"cle\", \"customers\": [{\"date_upd\": \"2099-01-01 00:00:00\", \"firstname\": \"Marie\", \"lastname\": \"Durand\", \"gender\": 1, \"optin\": 1,"
                + " \"mails\": [\"marie@exemple.fr\"]}], \"orders\": [" + Commande(12, DateTime.UtcNow.AddDays(-1)) + ", " + Commande(13, DateTime.UtcNow.AddYears(-1)) + "]}";
            using (var b = new Boutique(shop))
            {
                // Running the sync twice checks that an order already imported is not added again.
                for (int i = 0; i < 2; i++)
                    new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Ctx, 1), false).Sync(b.Ctx, false, false, false, false, true);

                // The tag combines the site, the order id and its reference.
                Assert.Equal(new[] { "prestashop:1.0/12-REF12" }, b.Ctx.SqlQueryListString("SELECT tag FROM ligvte WHERE internet").ToArray());
                Assert.Equal("Durand", b.Ctx.SqlQueryScalar<string>("SELECT m.nom FROM ligvte JOIN membre AS m USING (no_membre) JOIN carteclient USING (no_carteclient)"));
                // An article line at 60 and a shipping line of 5 with no article.
                Assert.Equal(new[] { "130:60.00", ":5.00" }, b.Ctx.SqlQueryListString("SELECT CONCAT(no_article, ':', pvt) FROM detvte ORDER BY pvt DESC").ToArray());
                // ps_checkpayment maps to payment code CH through PaymentsEquv, for the full 65.
                Assert.Equal(65m, b.Ctx.SqlQueryScalar<decimal>("SELECT SUM(rg) FROM regvte JOIN reglement USING (no_reglement) WHERE type_reg = 'CH'"));
                Assert.Equal(1L, b.Ctx.SqlQueryScalar<long>("SELECT COUNT(*) FROM clidiffusionlien WHERE no_clidiffusion = 32768"));
            }
        }

        [Fact]
        public void CatalogAndStockAreEnqueuedAsOneImport()
        {
            using (var b = new Boutique(Vide))
            {
                // Four members of family 200: Durand without title, Martin with title Mme, one
                // with title M and no name, and Petit in quarantine.
                Database.Execute(b.Ctx.ConnectionString, "INSERT INTO familleclient (no_familleclient) VALUES (200); INSERT INTO membre (no_membre, no_familleclient, nom, mail)"
                    + " VALUES (201, 200, 'Durand', 'marie@exemple.fr'); INSERT INTO membre (no_membre, no_familleclient, ident, nom, mail) VALUES (202, 200, 'Mme', 'Martin', 'anne@exemple.fr')"
                    + "; INSERT INTO membre (no_membre, no_familleclient, ident, mail) VALUES (203, 200, 'M', 'paul@exemple.fr')"
                    + "; INSERT INTO membre (no_membre, no_familleclient, nom, mail, quarantaine) VALUES (204, 200, 'Petit', 'luc@exemple.fr', 1)");
                new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Ctx, 1), false).Sync(b.Ctx, false, true, true, true, false);

                var job = Job(b, 1);
                // Names and titles are upper-cased; the second customer is empty because it is
                // sent only as a deletion.
                Assert.Equal(new[] { "MARTIN:MME", ":", "DURAND:", ":M" }, job.Elements("customer").Select(c => (string)c.Element("lastname") + ":" + (string)c.Element("title")).ToArray());
                // The deleted customer carries deleted="1".
                Assert.Equal("1", (string)job.Elements("customer").ElementAt(1).Attribute("deleted"));
                var article = job.Element("product").Element("articles").Element("article");
                // The product reference is model code robe in upper case.
                Assert.Equal("ROBE", job.Element("product").Element("reference").Value);
                // sp 50 is pva 60 without the 20% tax, wp 25 is the article's pa, and photos lists
                // photo 150.
                Assert.Equal(new[] { "ROBE-M", "50.00000", "25.00000", "150" }, new[] { article.Attribute("sku").Value, article.Element("sp").Value, article.Element("wp").Value, article.Element("photos").Value });
                // Article 130's stock of 4 rides in the same job, so one import carries catalog,
                // customers and stock.
                Assert.Equal("4", job.Elements("stock").Single().Element("warehouse").Value);
            }
        }

        [Fact]
        public void PhotosAreSentOnlyWhenTheShopLacksThem()
        {
            using (var b = new Boutique(Vide))
            {
                new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Ctx, 1), false).Sync(b.Ctx, false, true, false, false, false);
                // The stub stores the uploaded photo under its number, with the bytes seeded by
                // Donnees.
                Assert.Equal("photo", b.Fichier("photos/150"));

                System.IO.File.Delete(System.IO.Path.Combine(b.Dir, "photos", "150"));
                // After the shop's copy is deleted, this run still produces a second job but
                // uploads no photo.
                new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Ctx, 1), false).Sync(b.Ctx, true, true, false, false, false);
                Assert.NotNull(b.Fichier("jobs/2.xml"));
                Assert.Null(b.Fichier("photos/150"));
            }
        }

        [Fact]
        public void CheckpointsKeepWhatWasAlreadySent()
        {
            using (var b = new Boutique(Vide))
            {
                for (int i = 0; i < 2; i++)
                    new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Ctx, 1), false).Sync(b.Ctx, false, true, true, false, false);

                // The second run sends nothing, because checkpoints saved in si_site record what
                // the first one sent.
                Assert.Null(b.Fichier("jobs/2.xml"));
                var points = b.Ctx.SqlQueryScalar<string>("SELECT checkpoint FROM si_site");
                // The checkpoint is JSON with an entry per element, here produits and stocks.
                Assert.Contains("\"Elt\":\"produits\"", points);
                Assert.Contains("\"Elt\":\"stocks\"", points);
            }
        }

        [Fact]
        public void NewArticleSendsItsProductAgain()
        {
            using (var b = new Boutique(Vide))
            {
                new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Ctx, 1), false).Sync(b.Ctx, false, true, false, false, false);
                // Adds article 131 in size L with code ROBE-L and a promotion on it valid from
                // 2020 to 2100.
                Database.Execute(b.Ctx.ConnectionString, "INSERT INTO article (no_article, no_critmod, no_libtaille, no_magasin, pva) VALUES (131, 110, 121, 1, 60);"
                    + "INSERT INTO code VALUES (142, 0, 'ROBE-L'); INSERT INTO critcode VALUES (143, 142, 110, 121);"
                    + "INSERT INTO soldeentete (no_soldeentete, libelle, promotion) VALUES (160, 'Promo', true);"
                    + "INSERT INTO soldemagasin (no_soldemagasin, no_soldeentete, no_magasin, date1, date_fin) VALUES (161, 160, 1, '2020-01-01', '2100-01-01');"
                    + "INSERT INTO soldeprix (no_soldeprix, no_soldemagasin, no_article, p1, pvs1) VALUES (162, 161, 131, 0.1, 54)");
                new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Ctx, 1), false).Sync(b.Ctx, false, true, false, false, false);

                // The second job resends the product together with the new article.
                Assert.Contains(Job(b, 2).Descendants("article"), a => a.Attribute("sku").Value == "ROBE-L");
                // The discount plan lists the skus of both articles of the product, in that order.
                Assert.Equal("ROBE-M,ROBE-L", Job(b, 2).Descendants("productdiscountplan").Single().Attribute("skus").Value);
            }
        }

        [Fact]
        public void LargeImportIsSentGzippedInParts()
        {
            // The stub runs with its --zip, --max-upload and --drop options; the job must still
            // arrive whole.
            using (var b = new Boutique(Vide, "--zip --max-upload 200 --drop 1"))
            {
                new LinkApi(b.Ctx, new PrestaShopWebSiteConfiguration(b.Ctx, 1), false).Sync(b.Ctx, false, true, true, false, false);

                Assert.Equal("ROBE", Job(b, 1).Element("product").Element("reference").Value);
                // The stub applies the stock to shop.json, where ROBE-M holds 4 in warehouse 1.
                Assert.Equal(4, (int)Newtonsoft.Json.Linq.JObject.Parse(b.Fichier("shop.json"))["stocks"]["ROBE-M"]["1"]);
            }
        }

        [Fact]
        public void SiteConfigurationIsReadFromTheDatabase()
        {
            using (var b = new Boutique(Vide))
            {
                var config = new PrestaShopWebSiteConfiguration(b.Ctx, 1);
                Assert.Equal(b.Url, config.Config.URL);
                // The shipping rate is 1 + 0.2, from the 20% row in tauxtaxe.
                Assert.Equal(1.2m, config.RFS_FraisDePort.TauxTaxe);
                Assert.Equal(new[] { 1L }, config.NosMagasinStock.ToArray());
                // CodeVendeur is the seller's code 7, not its number 1.
                Assert.Equal(7, config.CodeVendeur);
            }
        }

        [Fact]
        public void PaymentModulesMapToPaymentTypes()
        {
            using (var b = new Boutique(Vide))
            {
                var config = new PrestaShopWebSiteConfiguration(b.Ctx, 1);
                // Module names match regardless of case, since the configured key is the
                // lower-case ps_checkpayment.
                Assert.Equal(32768L, config.GetNoReglementFor(b.Ctx, "PS_CheckPayment"));
                Assert.Equal(98304L, config.GetNoReglementFor(b.Ctx, "voucher"));
                // paypal has no entry in PaymentsEquv and still resolves to a payment number.
                Assert.Equal(16384L, config.GetNoReglementFor(b.Ctx, "paypal"));
            }
        }

        [Fact]
        public void CronStopsWithoutTheLinkApiLicenceOption()
        {
            Database.Create();
            // The fresh database lacks the PrestaShop link option, so the task stops with an error
            // before syncing.
            var resu = new PrestaShopCron().Execute(LienSGBDM.SGBDM.Replicateur.NewContexte("test"), new PrestaShopCronArgs { No_Site = 1 }.ToXml());
            Assert.True(resu.IsError);
            Assert.Contains("option de pont PrestaShop", resu.Message);
        }
    }
}
