/*
 * Drives the replication server through the global SGBDM link that Database.Create opens. A
 * message of several changes commits or rolls back as one, and an unknown task is refused. A task
 * that cannot save its result writes to the trace, and user rights follow the profile tables. Each
 * test starts from a fresh database.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using LienSGBDM;
using RepClient;
using RepGestionBase.Replication;
using Xunit;

namespace Tests.Program
{
    public class ReplicateurTests
    {
        [Fact]
        public void MessageIsAppliedWholeOrNotAtAll()
        {
            var cs = Database.Create();
            Database.Execute(cs, "CREATE TABLE essai (no_essai bigint PRIMARY KEY, libelle varchar(20) NOT NULL)");

            // Two changes to key 1 in one message; the second value, b, is the one kept.
            var ok = SGBDM.Replicateur.Send(new RepJob(
                new InsUpdateMagic("essai", new[] { new Field("libelle", "a") }, 1L),
                new InsUpdateMagic("essai", new[] { new Field("libelle", "b") }, 1L)));
            Assert.Equal(Codes.OK, ok.AnswerCode);

            // Key 2 is valid, but key 3 sets a null label against NOT NULL, so the whole message
            // fails.
            var refus = SGBDM.Replicateur.Send(new RepJob(
                new InsUpdateMagic("essai", new[] { new Field("libelle", "c") }, 2L),
                new InsUpdateMagic("essai", new[] { new Field("libelle", null) }, 3L)));
            Assert.Equal(Codes.erreur, refus.AnswerCode);

            var ctx = SGBDM.Replicateur.NewContexte("test");
            // Only b remains, so the valid key 2 row was rolled back along with the failing one.
            Assert.Equal(new[] { "b" }, ctx.SqlQueryListString("SELECT libelle FROM essai ORDER BY no_essai").ToArray());
        }

        [Fact]
        public void UnknownTaskIsRefused()
        {
            Database.Create();
            var launch = new ralrifen_Systeme.Utilitaire.CronTacheLaunchArgs("x", "Inventaires", "Inconnue", ralrifen_Systeme.Utilitaire.CronTabOptions.InvocationDirecte, "", "admin");
            // A task name unknown to the module is answered with an error code.
            Assert.Equal(Codes.erreur, SGBDM.Replicateur.Send(this, launch.GetQuery()).AnswerCode);
        }

        /// <summary>
        /// Collects trace text in a concurrent queue, so trace writes from other threads can be
        /// read safely while the test polls.
        /// </summary>
        class Lignes : TraceListener
        {
            public readonly ConcurrentQueue<string> Texte = new ConcurrentQueue<string>();
            public override void Write(string message) { Texte.Enqueue(message); }
            public override void WriteLine(string message) { Texte.Enqueue(message); }
        }

        [Fact]
        public void TaskWhoseResultCannotBeWrittenIsLogged()
        {
            // Dropping the crontache table leaves the task nowhere to write its result.
            Database.Execute(Database.Create(), "DROP TABLE crontache");
            // The plugin host is shared across the process, so the plugin is loaded only if an
            // earlier test has not loaded it already.
            if (!PlugIns.PluginHost.Plugins.OfType<norteRo.PluginGestionStock>().Any())
                PlugIns.PluginHost.Load(new[] { typeof(norteRo.PluginGestionStock).Assembly }, SGBDM.Replicateur.IOLicence);
            var lignes = new Lignes();
            Trace.Listeners.Add(lignes);
            try
            {
                var launch = new ralrifen_Systeme.Utilitaire.CronTacheLaunchArgs("Sans résultat", new norteRo.PluginGestionStock().PluginName, typeof(norteRo.Utilitaire.TachePATemporel).FullName,
                    ralrifen_Systeme.Utilitaire.CronTabOptions.InvocationDirecte, new norteRo.Metier.Preference.ParametrePATemporel().ToXml(), "admin");
                // The launch itself is accepted; the failure only appears later in the trace.
                Assert.Equal(Codes.deroulement_options, SGBDM.Replicateur.Send(this, launch.GetQuery()).AnswerCode);
                // Waits up to 30 seconds for a trace line that names both the task's failure and
                // the missing table.
                Assert.True(SpinWait.SpinUntil(() => lignes.Texte.Any(l => l.Contains("Sans résultat en échec") && l.Contains("crontache")), 30000));
            }
            finally
            {
                // Trace.Listeners is global, so the listener is removed even when the wait fails.
                Trace.Listeners.Remove(lignes);
            }
        }

        [Fact]
        public void UserRightsComeFromTheProfile()
        {
            var cs = Database.Create();
            // Profile 2 grants only Module_Articles, and user vendeur gets that profile.
            Database.Execute(cs, "INSERT INTO profil VALUES (2, 'Vendeur', false); INSERT INTO profil_droit VALUES (2, 'Module_Articles');"
                + "INSERT INTO utilisateur VALUES ('vendeur', 2)");
            // The admin link opened by Database.Create holds every right checked here.
            Assert.True(SGBDM.Replicateur.CurrentRights.ContainsAll(IOLicence.CSTRights.Administrateur, IOLicence.CSTRights.NGP_INVENTAIRE));
            var vendeur = new Replicateur(cs, "vendeur").CurrentRights;
            // Vendeur holds at least one of the two rights but not both, so exactly one of them.
            Assert.True(vendeur.ContainsAtLeastOne(IOLicence.CSTRights.Administrateur, IOLicence.CSTRights.Module_Articles));
            Assert.False(vendeur.ContainsAll(IOLicence.CSTRights.Administrateur, IOLicence.CSTRights.Module_Articles));
        }
    }
}
