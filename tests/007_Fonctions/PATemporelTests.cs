/*
 * Exercises the temporal purchase-price recalculation MetierPATemporel, which rebuilds weighted
 * average costs (pamp) from dated stock entries and reprices sales and store transfers. Each test
 * seeds a fresh database with Base plus SQL fragments built by Entree, Vente and Transfert, runs
 * the calculation either through the cron scheduler or directly through Calcul, then reads single
 * values back with Lit. The expected prices follow the weighted average: stock value divided by
 * quantity after each entry.
 */
using System;
using System.Linq;
using System.Threading;
using LienSGBDM;
using norteRo;
using norteRo.Metier.Preference;
using norteRo.Utilitaire;
using PlugIns;
using ralrifen_Systeme.Utilitaire;
using RepClient;
using RepGestionBase;
using Xunit;

namespace Tests.Fonctions
{
    public class PATemporelTests
    {
        /// <summary>Deux magasins, un modèle, l'article 10 (magasin 1, pamp 12), l'article 20 (magasin 2) et les mouvements</summary>
        static void Base(string mouvements)
        {
            // Creates a new database on every call, so each test starts with only these rows and
            // its own movements.
            Database.Execute(Database.Create(), @"INSERT INTO magasin VALUES (1, 1), (2, 2); INSERT INTO collection VALUES (1, 'Été');
                INSERT INTO niveau1 VALUES (1, 'Femme'); INSERT INTO niveau2 VALUES (1, 'Robe'); INSERT INTO niveau3 VALUES (1, 'Longue'); INSERT INTO niveau4 VALUES (1, 'Coton');
                INSERT INTO modele VALUES (1, 'm1'); INSERT INTO critmod VALUES (1, 1, 1, 1, 1, 1); INSERT INTO libtaille (no_libtaille, libelle) VALUES (1, 'T38');
                INSERT INTO article (no_article, no_critmod, no_libtaille, no_magasin, pa, pamp) VALUES (10, 1, 1, 1, 10, 12), (20, 1, 1, 2, 0, 0);" + mouvements);
        }

        /// <summary>Entrée en stock de l'article 10 (mouvement validé)</summary>
        static string Entree(int no, int qte, decimal pa, string date)
        {
            // The same number serves as header, line and detail id, so each fragment needs a
            // distinct number within one test.
            return $@"INSERT INTO entmvt VALUES ({no}, {no}, 1, 1, 1, '{date}', 0, 2, false); INSERT INTO ligmvt VALUES ({no}, {no});
                INSERT INTO detmvt (no_detmvt, no_ligmvt, no_article, pa, qt_liv, t_flag_type, t_maj, t_datevaleur) VALUES ({no}, {no}, 10, {pa}, {qte}, 1, 2, '{date}');";
        }

        static string Vente(int no, int qte, decimal pamp, string date)
        {
            // Records a sale of article 10 at the given pamp, a value the recalculation may
            // overwrite.
            return $@"INSERT INTO entvte VALUES ({no}, '{date}', 1, 1); INSERT INTO ligvte (no_ligvte, no_entvte) VALUES ({no}, {no});
                INSERT INTO detvte (no_detvte, no_ligvte, no_article, qte, qt_vte, pamp, maj, date_vte) VALUES ({no}, {no}, 10, {qte}, {qte}, {pamp}, 2, '{date}');";
        }

        /// <summary>Transfert de 5 articles 10 du magasin 1 vers le magasin 2 (coefficient 1.1), reçu ou non (détail 2)</summary>
        static string Transfert(string date, bool recu)
        {
            return $@"INSERT INTO mvtent VALUES (1, 0);
                INSERT INTO mvtmagasin (no_mvtmagasin, no_mvtent, code_ent, no_magasin, no_magasinlien, no_collection, typeent, datevaleur, maj, coef_pa) VALUES (1, 1, 1, 1, 2, 1, 64, '{date}', 2, 1.1), (2, 1, 1, 2, 1, 1, 128, '{date}', 2, 1);
                INSERT INTO mvtlig VALUES (1, 1, 1), (2, 2, 1);
                INSERT INTO mvtdet (no_mvtdet, no_mvtlig, no_article, qt_mvt, t_sens, paht, t_typeent, t_maj, t_datevaleur) VALUES (1, 1, 10, 5, -1, 7, 64, 2, '{date}')"
                + (recu ? $", (2, 2, 20, 5, 1, 7, 128, 2, '{date}')" : "") + ";";
        }

        static void Calcul(bool transfertsAussi = false, bool modifFinExercice = false)
        {
            // Starting from 1900-01-01 covers every movement in the seeded data.
            MetierPATemporel.Calcul(SGBDM.Replicateur.NewContexte("test"), new ParametrePATemporel { reclaculTransfertFull = transfertsAussi, modifFinExercice = modifFinExercice }, new DateTime(1900, 1, 1));
        }

        static decimal Lit(string sql)
        {
            return SGBDM.Replicateur.NewContexte("test").SqlQueryScalar<decimal>(sql);
        }

        [Fact]
        public void TaskRecomputesPampAndRepricesSales()
        {
            Base(Entree(1, 10, 10, "2024-01-10") + Entree(2, 10, 20, "2024-01-20") + Vente(1, 5, 12, "2024-01-25"));
            if (!PluginHost.Plugins.OfType<PluginGestionStock>().Any())
                PluginHost.Load(new[] { typeof(PluginGestionStock).Assembly }, SGBDM.Replicateur.IOLicence);

            // Runs the calculation through the scheduler as a direct invocation with default
            // parameters.
            var launch = new CronTacheLaunchArgs("PAMP", new PluginGestionStock().PluginName, typeof(TachePATemporel).FullName,
                CronTabOptions.InvocationDirecte, new ParametrePATemporel().ToXml(), "admin");
            Assert.Equal(Codes.deroulement_options, SGBDM.Replicateur.Send(this, launch.GetQuery()).AnswerCode);
            // Polls up to 300 times at 100 ms until the task has recorded an execution.
            for (int i = 0; i < 300 && Lit("SELECT count(*) FROM crontache WHERE derniere_execution IS NOT NULL") == 0; i++)
                Thread.Sleep(100);

            Assert.Equal("Traitement des calculs du PA terminé", SGBDM.Replicateur.NewContexte("test").SqlQueryScalar<string>("SELECT resultat FROM crontache"));
            // Entries of 10 at 10 and 10 at 20 give (100 + 200) / 20 = 15, so the later sale is
            // repriced from 12 to 15.
            Assert.Equal(15m, Lit("SELECT pamp FROM detvte WHERE no_detvte = 1"));
            Assert.Equal(15m, Lit("SELECT pamp FROM article WHERE no_article = 10"));
        }

        [Fact]
        public void NothingChangedSinceTheDateIsNoError()
        {
            Base("");
            // With no movement after the date, ReCalCul returns 0 instead of failing.
            Assert.Equal(0, new MetierPATemporel().ReCalCul(SGBDM.Replicateur.NewContexte("test"), new ParametrePATemporel(), new DateTime(2030, 1, 1)));
        }

        [Fact]
        public void LinesUpToTheFiscalYearEndChangeOnlyWhenAllowed()
        {
            // The fiscal year closes on 2024-01-20, between the sale and the second entry.
            Base("INSERT INTO exercice VALUES (1, '2024-01-20');" + Entree(1, 10, 10, "2024-01-10") + Vente(1, 5, 12, "2024-01-15") + Entree(2, 10, 20, "2024-01-25"));
            Calcul();
            // The sale lies before the year end, so by default it keeps its stored pamp of 12.
            Assert.Equal(12m, Lit("SELECT pamp FROM detvte"));
            // The article still follows every movement: 10 at 10, less 5 sold leaves 5 at 10, plus
            // 10 at 20 gives 250 / 15 = 16.6667.
            Assert.Equal(16.6667m, Lit("SELECT pamp FROM article WHERE no_article = 10"));
            Calcul(modifFinExercice: true);
            // Once changes before the year end are allowed, the sale takes the pamp of 10 it had
            // at its date.
            Assert.Equal(10m, Lit("SELECT pamp FROM detvte"));
        }

        [Fact]
        public void TransferWithoutCounterpartIsRepricedAlone()
        {
            Base(Entree(1, 10, 10, "2024-01-10") + Transfert("2024-01-15", false));
            Calcul(transfertsAussi: true);
            // The outgoing line takes the pamp of 10 at the transfer date, and its selling price
            // applies the coefficient: 10 × 1.1 = 11.
            Assert.Equal(10m, Lit("SELECT paht FROM mvtdet WHERE no_mvtdet = 1"));
            Assert.Equal(11m, Lit("SELECT pvht FROM mvtdet WHERE no_mvtdet = 1"));
            // No counterpart line is created for the missing reception.
            Assert.Equal(1m, Lit("SELECT count(*) FROM mvtdet"));
        }

        [Fact]
        public void DeferredTransferKeepsItsCounterpartAndCoefficient()
        {
            Base(Transfert("2024-01-05", true) + Entree(1, 10, 20, "2024-01-10"));
            Calcul(transfertsAussi: true);
            // The transfer predates any entry of article 10, yet it is priced at 20, the cost of
            // the only entry, which comes later.
            Assert.Equal(20m, Lit("SELECT paht FROM mvtdet WHERE no_mvtdet = 1"));
            // 20 × 1.1 = 22 on the outgoing line; the receiving line takes 22 as its cost, which
            // also becomes the pamp of article 20.
            Assert.Equal(22m, Lit("SELECT pvht FROM mvtdet WHERE no_mvtdet = 1"));
            Assert.Equal(22m, Lit("SELECT paht FROM mvtdet WHERE no_mvtdet = 2"));
            Assert.Equal(22m, Lit("SELECT pamp FROM article WHERE no_article = 20"));
        }
    }
}
