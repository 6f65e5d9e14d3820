/*
 * Runs the people-counter import task TacheCompter against local folders and checks the
 * compterpassage rows it writes, the files it removes and the archives it builds. Args assembles
 * the XML task arguments for machine 1 with two sensors, sensor 0 counting entries and sensor 1
 * exits; Lance registers the built-in counter types and runs the task once; Passages renders every
 * row in a fixed order for comparison. Each test instance owns a temporary root folder that
 * Dispose removes, and Dossier hands out fresh subfolders inside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using LienSGBDM;
using melnoZo;
using melnoZo.GestionCompter;
using ralrifen_Referencier.Utilitaire;
using ralrifen_Systeme.Utilitaire;
using Xunit;

namespace Tests.DalreLin
{
    public class CompteurPassageTests : IDisposable
    {
        /// <summary>
        /// CC4 file header: marker line, counter name, store 12 and the column line; data rows
        /// follow with four counts C1 to C4.
        /// </summary>
        const string EnteteCC4 = "#TCC4\nCompteur\nMagasin;12\nNo;Date;Heure;C1;C2;C3;C4\n";

        readonly string _Racine = Path.Combine(Path.GetTempPath(), "cpt-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit creates one instance per test and disposes it afterwards, so every folder the test
        /// created is deleted recursively.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(_Racine, true);
        }

        string Dossier()
        {
            return Directory.CreateDirectory(Path.Combine(_Racine, Guid.NewGuid().ToString("N"))).FullName;
        }

        static string Args(string nom, string source, string noms, string archive = "")
        {
            // The remote host is left empty and Path is a local folder; the archive flag is true
            // only when an archive path is given.
            return "<CronArgsCompter><OptionCompter><Nom>" + nom + "</Nom><IdMachine>1</IdMachine><OptionsCapteurs>"
                + "<OptionCapteur><IdCapteur>0</IdCapteur><Sens>Entree</Sens></OptionCapteur><OptionCapteur><IdCapteur>1</IdCapteur><Sens>Sortie</Sens></OptionCapteur>"
                + "</OptionsCapteurs><NbCapteur>2</NbCapteur><No_Magasin>12</No_Magasin><URL><Host></Host><Path>" + source + "</Path></URL>"
                + "<NameFiles>" + noms + "</NameFiles><DeleteServeur>true</DeleteServeur><Archive>" + (archive != "" ? "true" : "false") + "</Archive>"
                + "<CheminArchive>" + archive + "</CheminArchive><TypeFichier>*.csv</TypeFichier></OptionCompter></CronArgsCompter>";
        }

        static CronTache.CronTacheRunOutArgs Lance(string args)
        {
            // Registers the built-in counter types before each run so the counter name in the
            // arguments can be resolved.
            TypeCompters.BuildinCompter();
            return new TacheCompter().Execute(SGBDM.Replicateur.NewContexte("test"), args);
        }

        static string Passages()
        {
            // Each row reads machine:sensor:HH:MI:passage:quarantaine, ordered by time then
            // sensor.
            return String.Join(" ", SGBDM.Replicateur.NewContexte("test").SqlQueryListString(
                "SELECT idmachine || ':' || idcapteur || ':' || to_char(heure, 'HH24:MI') || ':' || passage || ':' || quarantaine FROM compterpassage ORDER BY heure, idcapteur"));
        }

        [Fact]
        public void TaskImportsTheFolderFilesAndArchivesThem()
        {
            Database.Create();
            var source = Dossier();
            var archive = Dossier();
            File.WriteAllText(Path.Combine(source, "a.csv"), EnteteCC4 + "1;15/03/2012;10:00;12;8;0;0\n");
            var zip = Dossier();
            File.WriteAllText(Path.Combine(zip, "b.csv"), EnteteCC4 + "1;15/03/2012;11:00;5;0;0;0\n");
            new FastZip().CreateZip(Path.Combine(source, "b.zip"), zip, false, "");
            File.WriteAllText(Path.Combine(source, "c.txt"), "");
            // CptArchive is a private static counter; its value is saved here so the second run
            // can start again from it.
            var cpt = typeof(ACompterFichier).GetField("CptArchive", BindingFlags.NonPublic | BindingFlags.Static);
            var cptAvant = cpt.GetValue(null);

            // The masks pick a.csv and b.zip but not c.txt; b.zip holds one more CC4 file at
            // 11:00.
            var resu = Lance(Args("CC4V2", source, "*.csv;*.zip", archive));

            Assert.False(resu.IsError, resu.Message);
            // At 10:00 sensor 0 records 12 entries and sensor 1 stores its 8 exits as -8; from
            // b.zip only the 11:00 count of 5 on sensor 0 is stored.
            Assert.Equal("1:0:10:00:12:0 1:1:10:00:-8:0 1:0:11:00:5:0", Passages());
            // Imported files and the zip are deleted from the source, leaving the unmatched c.txt.
            Assert.Equal(new[] { "c.txt" }, Directory.GetFiles(source).Select(Path.GetFileName));
            // One archive holds both imported files, the zip being archived as is rather than
            // unpacked.
            using (var archivee = new ZipFile(Directory.GetFiles(archive).Single()))
                Assert.Equal(new[] { "a.csv", "b.zip" }, archivee.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));

            // Tab-separated AES row: machine 1, door 0 at 12:00 with 6 entries and 4 exits,
            // followed by a short trailing row.
            File.WriteAllText(Path.Combine(source, "d.csv"), "No\tSite\tMachine\tDate\tPorte\tHeure\tEntrees\tSorties\n15\t20\t1\t15.03.2012\t0\t12:00\t6\t4\n1\n");
            // Restoring the counter makes the second run behave like a program restarted the same
            // day.
            cpt.SetValue(null, cptAvant); // le programme relancé le même jour
            resu = Lance(Args("AES", source, "*.csv", archive));
            Assert.False(resu.IsError, resu.Message);
            // The AES counts land on sensors 1 and 2, entries positive and exits negative; the
            // short trailing row does not fail the run.
            Assert.EndsWith("1:1:12:00:6:0 1:2:12:00:-4:0", Passages());
            // The second run writes a new archive next to the first instead of replacing it.
            Assert.Equal(2, Directory.GetFiles(archive).Length);

            using (var fs = File.Create(Path.Combine(zip, "c.zip")))
            using (var chiffree = new ZipSecurizedArchive(fs) { Password = "secret" })
                chiffree.AddFile(Path.Combine(zip, "b.csv"), "b.csv");
            using (var chiffree = new ZipFile(Path.Combine(zip, "c.zip")))
                Assert.Equal(256, chiffree[0].AESKeySize);
        }

        [Fact]
        public void StoredCountsAreKeptUnlessTheyChanged()
        {
            var cs = Database.Create();
            // Seeds 10:00 rows before the import: sensor 0 already holds 12 and sensor 1 holds -5.
            Database.Execute(cs, "INSERT INTO compterpassage VALUES (12, 1, 0, '2012-03-15', '2012-03-15 10:00', 12, 1, 1), (12, 1, 1, '2012-03-15', '2012-03-15 10:00', -5, 2, 1)");
            var source = Dossier();
            File.WriteAllText(Path.Combine(source, "a.csv"), EnteteCC4 + "1;15/03/2012;10:00;12;8;0;0\n");

            Assert.False(Lance(Args("CC4V2", source, "*.csv")).IsError);
            // Sensor 0's unchanged count keeps its quarantaine of 1, while sensor 1's changed
            // count is rewritten as -8 with quarantaine 0.
            Assert.Equal("1:0:10:00:12:1 1:1:10:00:-8:0", Passages());
        }

        [Fact]
        public void ErrorsMarkTheRun()
        {
            Database.Create();
            // An unknown counter type fails the run, and the message names it.
            var inconnu = Lance(Args("Inconnu", Dossier(), "*.csv"));
            Assert.True(inconnu.IsError);
            Assert.Contains("Inconnu", inconnu.Message);

            var source = Dossier();
            File.WriteAllText(Path.Combine(source, "a.csv"), EnteteCC4 + "1;15/03/2012;10:00;12;8;0;0\n");
            // b.csv lacks the #TCC4 header.
            File.WriteAllText(Path.Combine(source, "b.csv"), "#AUTRE\n1;15/03/2012;11:00;12;8;0;0\n");
            var mauvais = Lance(Args("CC4V2", source, "*.csv"));
            // The bad file marks the run as failed without a message, yet a.csv is still imported
            // and both files leave the source folder.
            Assert.True(mauvais.IsError);
            Assert.Null(mauvais.Message);
            Assert.Equal("1:0:10:00:12:0 1:1:10:00:-8:0", Passages());
            Assert.Empty(Directory.GetFiles(source));

            // Polaris reads comma-separated rows; this row followed by a blank line makes the task
            // throw.
            File.WriteAllText(Path.Combine(source, "c.csv"), "20120315,120000,1,42,E\n\n");
            var plante = Lance(Args("Polaris", source, "*.csv"));
            Assert.True(plante.IsError);
            // The exception is reported through the message, the file stays in the source folder
            // and no new rows are stored.
            Assert.Contains("ArgumentOutOfRangeException", plante.Message);
            Assert.True(File.Exists(Path.Combine(source, "c.csv")));
            Assert.Equal(2, Passages().Split(' ').Length);
        }
    }
}
