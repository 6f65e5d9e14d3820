/*
 * Exercises the PostgreSQL upgrade tool from several sides: argument parsing, the choice of
 * current and new installations inside a fake install root, the scheduled wait of the real
 * executable run under Mono, the logging and registry lookup of the install step, and a full data
 * move between two live PostgreSQL 15 servers laid out like Windows installations. Each test
 * builds its own throwaway folder through Dossier and deletes it in a finally block. Installation
 * fakes an install by copying an assembly with a known file version in as bin/postgres.exe.
 * Serveur and Lancer run real server binaries through the shell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using upgrade_db;
using Xunit;

namespace Tests.UpdateTools
{
    public class UpgradeDbTests
    {
        /// <summary>
        /// Runs once before any test. The tool's log object is created and disposed while the
        /// working directory is a throwaway folder, so anything it writes relative to that
        /// directory is removed with the folder. The directory is then put back.
        /// </summary>
        static UpgradeDbTests()
        {
            // journal de l'outil sur la console seulement
            string cwd = Environment.CurrentDirectory, dossier = Dossier();
            Environment.CurrentDirectory = dossier;
            UpgradeDb.log = new LogsUp();
            UpgradeDb.log.Dispose();
            Environment.CurrentDirectory = cwd;
            Directory.Delete(dossier, true);
        }

        /// <summary>
        /// Each call creates a new folder under the system temp path, named from a 32-digit GUID so
        /// repeated runs never collide. The caller owns the folder and must delete it.
        /// </summary>
        static string Dossier()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "upgdb-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public void FridayAndSaturdayMoveToSundayAndBreakNeedsAValue()
        {
            // The Friday and Saturday values both move to the following Sunday at the same 10:30
            // time, while the Thursday value is kept as given.
            Assert.Equal(new DateTime(2030, 1, 6, 10, 30, 0), UpgradeDb.GetUpgradeArgs(new[] { "wait-until=2030-01-04-10-30-00" }).WaitUntil);
            Assert.Equal(new DateTime(2030, 1, 6, 10, 30, 0), UpgradeDb.GetUpgradeArgs(new[] { "wait-until=2030-01-05-10-30-00" }).WaitUntil);
            Assert.Equal(new DateTime(2030, 1, 3, 10, 30, 0), UpgradeDb.GetUpgradeArgs(new[] { "wait-until=2030-01-03-10-30-00" }).WaitUntil);
            // A date without the hour, minute and second parts leaves WaitUntil at
            // DateTime.MinValue instead of throwing.
            Assert.Equal(DateTime.MinValue, UpgradeDb.GetUpgradeArgs(new[] { "wait-until=2030-01-03" }).WaitUntil);
            Assert.True(UpgradeDb.GetUpgradeArgs(new[] { "break=1" }).Sortie);
            // break needs an explicit value to set Sortie; the bare word leaves it false.
            Assert.False(UpgradeDb.GetUpgradeArgs(new[] { "break" }).Sortie);
        }

        /// <summary>Une installation : bin/postgres.exe est un assemblage dont la version de fichier est connue</summary>
        static void Installation(string racine, string nom, Type versionDe)
        {
            Directory.CreateDirectory(Path.Combine(racine, nom, "bin"));
            // File.Copy without overwrite throws if the target exists, so a given version folder
            // can be faked only once per root.
            File.Copy(versionDe.Assembly.Location, Path.Combine(racine, nom, "bin", "postgres.exe"));
        }

        [Fact]
        public void GetUpgradeParamsFindsTheSingleInstallAndChangesNothing()
        {
            string racine = Dossier(), setup = Path.Combine(racine, "setup.exe");
            try
            {
                var upgrader = new DatabaseUpgrader { RepertoirePostgreSQL = racine, NouvelleVersion = new Version(4, 1, 3) };
                upgrader.Installeurs = new List<InstallerInfos> { new InstallerInfos(setup, "4.1", true, Environment.Is64BitOperatingSystem) };
                // With no installation in the root yet, the current-install check fails first,
                // before the setup file is looked at.
                Assert.Equal("CurrentPgPath", Assert.Throws<ArgumentNullException>(() => upgrader.GetUpgradeParams(new UpgradeDbArgs())).ParamName);

                Installation(racine, "8.2", typeof(UpgradeDb));                   // 1.0.0.0
                // Once an older install exists, the next requirement is the installer file itself,
                // which is not on disk yet. An empty file is enough to pass this check.
                Assert.Equal("SetupPath", Assert.Throws<ArgumentNullException>(() => upgrader.GetUpgradeParams(new UpgradeDbArgs())).ParamName);
                File.WriteAllText(setup, "");
                // This snapshot of every file and folder is compared after the call, to prove that
                // computing the parameters creates, moves or deletes nothing.
                var avant = Directory.GetFileSystemEntries(racine, "*", SearchOption.AllDirectories);
                var up = upgrader.GetUpgradeParams(new UpgradeDbArgs());
                Assert.Equal(Path.Combine(racine, "8.2") + Path.DirectorySeparatorChar, up.CurrentPgPath);
                Assert.Equal(Path.Combine(racine, "4.1") + Path.DirectorySeparatorChar, up.NewPgPath);
                Assert.Equal(setup, up.SetupPath);
                // No 4.1 folder exists yet, so this is a full install rather than a minor one.
                Assert.True(up.HaveToInstall && up.DeleteSetupAfter && !up.IsMinorInstall);
                Assert.Equal(avant, Directory.GetFileSystemEntries(racine, "*", SearchOption.AllDirectories));

                // With the target version already present, nothing has to be installed. Removing
                // setup.exe therefore raises no error, and 8.2 stays the current install.
                Installation(racine, "4.1", typeof(Npgsql.NpgsqlConnection));    // 4.1.3.1 : déjà installée
                File.Delete(setup);
                up = upgrader.GetUpgradeParams(new UpgradeDbArgs());
                Assert.False(up.HaveToInstall);
                Assert.Equal(Path.Combine(racine, "8.2") + Path.DirectorySeparatorChar, up.CurrentPgPath);

                Installation(racine, "7.4", typeof(UpgradeDb));
                // Two older installs make the choice ambiguous, so the current path comes back
                // empty instead of naming either candidate.
                Assert.Equal("", upgrader.GetUpgradeParams(new UpgradeDbArgs()).CurrentPgPath);

                Directory.Delete(Path.Combine(racine, "7.4"), true);
                Directory.Delete(Path.Combine(racine, "8.2"), true);
                // Only the target's own folder is left, and it is not taken as the current
                // install, so the missing-current error returns.
                Assert.Equal("CurrentPgPath", Assert.Throws<ArgumentNullException>(() => upgrader.GetUpgradeParams(new UpgradeDbArgs())).ParamName);

                upgrader.NouvelleVersion = new Version(4, 1, 4);
                File.WriteAllText(setup, "");
                Assert.True(upgrader.GetUpgradeParams(new UpgradeDbArgs()).IsMinorInstall);
            }
            finally { Directory.Delete(racine, true); }
        }

        [Fact]
        public void ARunScheduledAMonthAheadWaits()
        {
            // The root ends with a separator so plain concatenation builds file paths, and the
            // config replacement below keeps the trailing slash.
            string racine = Dossier() + Path.DirectorySeparatorChar, outil = racine + "upgrade_db.exe";
            Process p = null;
            try
            {
                Installation(racine, "8.2", typeof(UpgradeDb));
                File.WriteAllText(racine + "postgresql-9.6.24-1-windows-x64.exe", "");
                File.WriteAllText(racine + "postgresql-9.6.24-1-windows.exe", "");
                File.Copy(typeof(UpgradeDb).Assembly.Location, outil);
                // The copied config points every /usr/lib/postgresql/ path at the throwaway root,
                // so the copied tool looks there and not at the system install.
                File.WriteAllText(outil + ".config", File.ReadAllText(typeof(UpgradeDb).Assembly.Location + ".config").Replace("/usr/lib/postgresql/", racine));
                // The time uses the same yyyy-MM-dd-HH-mm-ss form the parser expects. Even if 30
                // days ahead falls on a Friday or Saturday and is pushed to Sunday, it is still in
                // the future.
                var psi = new ProcessStartInfo("mono", "\"" + outil + "\" wait-until=" + DateTime.Now.AddDays(30).ToString("yyyy-MM-dd-HH-mm-ss"))
                { UseShellExecute = false, WorkingDirectory = racine, RedirectStandardInput = true, RedirectStandardOutput = true };
                // MONO_PATH lets the copied executable load its dependencies from the test output
                // folder.
                psi.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
                p = Process.Start(psi);
                // Closing standard input makes any console read in the tool see end of input
                // instead of blocking.
                p.StandardInput.Close();
                while (p.StandardOutput.ReadLine() != "IL NE FAUT PAS FERMER CETTE FENETRE") { }
                // Reaching the warning banner proves the tool started. Still running three seconds
                // later shows it is waiting, not upgrading or exiting.
                Assert.False(p.WaitForExit(3000));
            }
            finally
            {
                // The scheduled run would otherwise keep waiting for a month, so it is killed
                // before the folder is removed.
                if (p != null && !p.HasExited) p.Kill();
                Directory.Delete(racine, true);
            }
        }

        [Fact]
        public void ProcessLogsNoPasswordAndFindsAQuotedRepService()
        {
            string racine = Dossier(), setup = Path.Combine(racine, "setup.exe");
            TextWriter console = Console.Out;
            var sortie = new StringWriter();
            // Mono keeps its emulated registry under MONO_REGISTRY_PATH, so the keys written below
            // land in the throwaway folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", racine);
            try
            {
                // The services key is created empty, so the install step runs against a registry
                // with no service entries.
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services").Close();
                Installation(racine, "8.2", typeof(UpgradeDb));
                File.WriteAllText(setup, "");
                var upgrader = new DatabaseUpgrader { RepertoirePostgreSQL = racine, NouvelleVersion = new Version(4, 1, 3), MotDePasse = "s3cret'" };
                upgrader.Installeurs = new List<InstallerInfos> { new InstallerInfos(setup, "4.1", true, Environment.Is64BitOperatingSystem) };
                var up = upgrader.GetUpgradeParams(new UpgradeDbArgs());
                // Console output is captured only from here on, so only what Process writes is
                // checked.
                Console.SetOut(sortie);
                Assert.ThrowsAny<Exception>(() => upgrader.Process(new UpgradeDbArgs(), up));      // setup.exe vide ne démarre pas
                Assert.Contains("Start Process " + setup, sortie.ToString());
                // The password contains a quote, and a quote doubled by escaping would still
                // contain the raw text, so its absence means it was not logged in any form.
                Assert.DoesNotContain("s3cret'", sortie.ToString());

                using (var cle = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\PolarisRep"))
                    cle.SetValue("ImagePath", "\"/opt/Polaris Caisse/PolarisRepService.exe\" -service");
                Assert.EndsWith("polarisrep", ServiceUtils_Interne.GetRepService().ToLower());
            }
            finally
            {
                Console.SetOut(console);
                // Removes everything written to the emulated registry during the test. The false
                // argument keeps it from throwing if the tree is already gone.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree("SYSTEM", false);
                Directory.Delete(racine, true);
            }
        }

        static string Lancer(string commande)
        {
            // Double quotes are escaped so the command stays one -c argument: echo "a" is passed
            // as -c "echo \"a\"".
            string args = "-c \"" + commande.Replace("\"", "\\\"") + "\"";
            bool root = Environment.UserName == "root";
            // As root, the command runs as the postgres user through runuser, because the
            // PostgreSQL server programs refuse to run as root.
            var psi = new ProcessStartInfo(root ? "runuser" : "/bin/sh", root ? "-u postgres -- /bin/sh " + args : args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = System.Text.Encoding.UTF8 };
            using (var p = Process.Start(psi))
            {
                string sortie = p.StandardOutput.ReadToEnd(), erreurs = p.StandardError.ReadToEnd();
                p.WaitForExit();
                // A non-zero exit fails the test with the command and its error output in the
                // message; otherwise the trimmed standard output is returned.
                Assert.True(p.ExitCode == 0, commande + " : " + erreurs);
                return sortie.Trim();
            }
        }

        static int PortLibre()
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped at once
            // and only the number is kept.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Folder of the PostgreSQL 15 binaries; the same /usr/lib/postgresql/ prefix is what the
        /// tool's config is redirected from in the scheduled-run test.
        /// </summary>
        const string Bin = "/usr/lib/postgresql/15/bin/";

        /// <summary>Un serveur PostgreSQL 15 rangé comme une installation Windows : bin/*.exe et data/</summary>
        static string Serveur(string racine, string nom, int port)
        {
            string dossier = Path.Combine(racine, nom);
            foreach (var outil in new[] { "psql", "pg_dumpall", "postgres" })
                Lancer($"mkdir -p {dossier}/bin && ln -s {Bin}{outil} {dossier}/bin/{outil}.exe");
            // The superuser password is read from the mdp file, which must be written under the
            // root before the first call. Local connections are trusted; TCP ones need the
            // password.
            Lancer($"{Bin}initdb -D {dossier}/data -U postgres --pwfile={racine}/mdp -E UTF8 --no-locale --auth-local=trust --auth-host=scram-sha-256 >/dev/null");
            // Settings appended at the end of postgresql.conf override earlier ones, giving each
            // server its own port, loopback address and socket folder.
            File.AppendAllText(Path.Combine(dossier, "data", "postgresql.conf"), $"port = {port}\nlisten_addresses = '127.0.0.1'\nunix_socket_directories = '{racine}'\n");
            // -w waits until the server accepts connections, so queries can follow at once.
            Lancer($"{Bin}pg_ctl -D {dossier}/data -l {dossier}/log -w start >/dev/null");
            return dossier;
        }

        [Fact]
        public void DumpRestorePgHbaPortAndResyncOrderMoveTheOldServerIntoTheNewOne()
        {
            string racine = Dossier();
            // When run as root, commands run as postgres, which must own the folder to create the
            // data directories in it.
            if (Environment.UserName == "root")
                Process.Start("chown", "postgres " + racine).WaitForExit();
            File.WriteAllText(Path.Combine(racine, "mdp"), "s3cret'");
            int portAncien = PortLibre(), portNouveau = PortLibre();
            while (portNouveau == portAncien) portNouveau = PortLibre();
            string ancien = null, nouveau = null;
            try
            {
                // Both servers run PostgreSQL 15; only the folder names stand for the old and the
                // new version.
                ancien = Serveur(racine, "8.2", portAncien);
                nouveau = Serveur(racine, "9.6", portNouveau);
                Lancer($"{Bin}psql -h {racine} -p {portAncien} -U postgres -q -c 'CREATE DATABASE polaris'");
                // The accented name checks that text keeps its encoding through the dump and
                // restore.
                Lancer($"{Bin}psql -h {racine} -p {portAncien} -U postgres -d polaris -q -f {Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")} -c \"INSERT INTO membre (no_membre, nom) VALUES (1, 'Crème brûlée')\"");
                string regle = "host\tpolaris\tall\t10.1.2.0/24\tscram-sha-256";
                // This rule exists only in the old server's pg_hba.conf and is expected to be
                // copied to the new one.
                File.AppendAllText(Path.Combine(ancien, "data", "pg_hba.conf"), regle + "\n");

                // Four copies of the database enlarge the dump, so the second restore below emits
                // many errors.
                Lancer($"{Bin}psql -h {racine} -p {portAncien} -U postgres -q" + string.Concat(Enumerable.Range(1, 4).Select(i => $" -c 'CREATE DATABASE archive{i} TEMPLATE polaris'")));

                var migrateur = new DataMigrator(ancien, nouveau, portAncien.ToString(), portNouveau.ToString(), 0, "postgres", "s3cret'");
                migrateur.Run();
                // relancée, la restauration écrit une erreur par objet déjà là, bien plus que n'en tient le tube
                Assert.True(System.Threading.Tasks.Task.Run(() => migrateur.Run()).Wait(TimeSpan.FromMinutes(2)));
                PostgreSqlUtils.SyncPgHba(Path.Combine(ancien, "data", "pg_hba.conf"), Path.Combine(nouveau, "data", "pg_hba.conf"));
                Lancer($"{Bin}pg_ctl -D {ancien}/data -w stop >/dev/null");
                // The new server's port is switched to the old one's and the server is restarted
                // after the old one stops, so the old port now reaches the new server.
                PostgreSqlUtils.UpdatePortFromConfig(Path.Combine(nouveau, "data", "postgresql.conf"), portNouveau.ToString(), portAncien.ToString());
                Lancer($"{Bin}pg_ctl -D {nouveau}/data -l {nouveau}/log -w restart >/dev/null");

                // ExecuteQuery returns "0" on success and error text otherwise. A bad password
                // yields a connection message instead of throwing.
                Assert.Equal("0", PostgreSqlUtils.ExecuteQuery("postgres", "s3cret'", "127.0.0.1", (ushort)portAncien, "polaris", "INSERT INTO ordre_resynchronisation (date_demande, origine) VALUES (now(), 'upgrade_db')"));
                Assert.NotEqual("0", PostgreSqlUtils.ExecuteQuery("postgres", "s3cret'", "127.0.0.1", (ushort)portAncien, "polaris", "INSERT INTO absente VALUES (1)"));
                Assert.StartsWith("Erreur lors à la connexion", PostgreSqlUtils.ExecuteQuery("postgres", "faux", "127.0.0.1", (ushort)portAncien, "polaris", "SELECT 1"));
                // Through the old port, the restored row and the single resync order must both be
                // found in the new server.
                Assert.Equal("Crème brûlée|1", Lancer($"{Bin}psql -h {racine} -p {portAncien} -U postgres -d polaris -At -c 'SELECT nom, (SELECT count(*) FROM ordre_resynchronisation) FROM membre'"));
                Func<string, string[]> regles = d => File.ReadAllLines(Path.Combine(d, "data", "pg_hba.conf")).Where(l => l.StartsWith("host")).ToArray();
                Assert.Equal(regles(ancien), regles(nouveau));
                // The host rules of both files match line for line, and the added rule ends the
                // new file.
                Assert.Equal(regle, regles(nouveau).Last());
            }
            finally
            {
                foreach (var dossier in new[] { ancien, nouveau }.Where(d => d != null))
                    try { Lancer($"{Bin}pg_ctl -D {dossier}/data -m immediate stop >/dev/null 2>&1 || true"); } catch { }
                // File.Delete does nothing when the file does not exist, so this cleanup runs
                // whether or not the marker was written.
                File.Delete(Path.Combine(Path.GetTempPath(), "PostgreSav.complete"));
                Directory.Delete(racine, true);
            }
        }
    }
}
