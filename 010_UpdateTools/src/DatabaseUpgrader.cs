/*
 * Upgrades the local PostgreSQL server using settings read from the executable's configuration
 * file. GetUpgradeParams inspects the PostgreSQL folders without changing anything and fills an
 * UpgradeParams, which Process then carries out. Process stops the Polaris service first and
 * restarts it only at the end. A minor install reruns the installer over the existing server. A
 * major install sets up a second server on its own port and service, migrates the data into it,
 * removes the old server and moves the new one onto the old port.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LoadResources;

namespace upgrade_db
{
    /// <summary>
    /// Met à jour le serveur PostgreSQL du poste d'après les réglages de upgrade_db.exe.config
    /// </summary>
    public class DatabaseUpgrader
    {
        public String RepertoirePostgreSQL;
        public Version NouvelleVersion;
        public List<InstallerInfos> Installeurs;
        public String ServiceAncien;
        public String ServiceNouveau;
        public String PortAncien;
        public String PortNouveau;
        public String MotDePasse;
        public String Base;
        public String OrdreResynchronisation;

        public DatabaseUpgrader()
        {
            // Settings come from the .config file next to the assembly; a missing key makes the
            // indexer return null, so reading its Value throws.
            KeyValueConfigurationCollection reglages = ConfigurationManager.OpenExeConfiguration(typeof(DatabaseUpgrader).Assembly.Location).AppSettings.Settings;
            RepertoirePostgreSQL = reglages["RepertoirePostgreSQL"].Value;
            NouvelleVersion = Version.Parse(reglages["NouvelleVersion"].Value);
            Installeurs = new List<InstallerInfos>();
            // Installers are separated by '|' and each has four ';'-separated fields, the last two
            // parsed as booleans; fewer fields throw IndexOutOfRangeException and a non-boolean
            // field throws FormatException.
            foreach (String installeur in reglages["Installeurs"].Value.Split('|'))
            {
                String[] champs = installeur.Split(';');
                Installeurs.Add(new InstallerInfos(champs[0], champs[1], Boolean.Parse(champs[2]), Boolean.Parse(champs[3])));
            }
            ServiceAncien = reglages["ServiceAncien"].Value;
            ServiceNouveau = reglages["ServiceNouveau"].Value;
            PortAncien = reglages["PortAncien"].Value;
            PortNouveau = reglages["PortNouveau"].Value;
            MotDePasse = reglages["MotDePasse"].Value;
            Base = reglages["Base"].Value;
            OrdreResynchronisation = reglages["OrdreResynchronisation"].Value;
        }

        static String AvecSeparateur(String Dossier)
        {
            // Trims any trailing separators, then appends exactly one, so "C:\PG\10\\" and
            // "C:\PG\10" both become "C:\PG\10\"; this lets folder paths be compared as plain
            // strings.
            return Dossier.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// L'installation à mettre à jour et l'installeur à appliquer, sans rien modifier ; ArgumentNullException s'il n'y a rien à faire
        /// </summary>
        public UpgradeParams GetUpgradeParams(UpgradeDbArgs args)
        {
            UpgradeParams up = new UpgradeParams();
            // The first installer whose Is64Bits matches up.Getx64() is used, so the order in the
            // Installeurs setting decides between duplicates.
            InstallerInfos installeur = Installeurs.FirstOrDefault(i => i.Is64Bits == up.Getx64());
            if (installeur == null)
                throw new ArgumentNullException("Installeurs", LoadPack.Translate("Aucun installeur pour ce système"));
            up.NewVersion = NouvelleVersion;
            up.SetupPath = Path.Combine(Path.GetDirectoryName(typeof(DatabaseUpgrader).Assembly.Location), installeur.FileName);
            up.DeleteSetupAfter = installeur.DeleteAfterInstall;
            // NewPgPath ends with a separator so it can be compared with the normalised folder
            // names in the loop below.
            up.NewPgPath = AvecSeparateur(Path.Combine(RepertoirePostgreSQL, installeur.MajorVersion));

            List<String> installations = new List<String>();
            Version versionCourante = null;
            foreach (String dossier in Directory.GetDirectories(RepertoirePostgreSQL).Select(AvecSeparateur))
            {
                // Folders whose version reads as null are ignored.
                Version version = PostgreSqlUtils.ReadVersionFromBaseDir(dossier);
                if (version == null)
                    continue;
                // A target folder that already holds the new version or a later one means the
                // installer is skipped, and that folder is not counted as an upgrade source.
                if (dossier == up.NewPgPath && version >= up.NewVersion)
                {
                    up.HaveToInstall = false;
                    continue;
                }
                installations.Add(dossier);
                // When several folders qualify, versionCourante keeps only the last one's version.
                versionCourante = version;
            }
            // With more than one candidate, the parameters are returned as they stand, without
            // CurrentPgPath or IsMinorInstall being set.
            if (installations.Count > 1)
                return up;
            if (installations.Count == 0 || versionCourante >= up.NewVersion)
                throw new ArgumentNullException("CurrentPgPath", LoadPack.Translate("Aucune version de PostgreSQL à mettre à jour"));
            if (up.HaveToInstall && !File.Exists(up.SetupPath))
                throw new ArgumentNullException("SetupPath", LoadPack.Translate("Installeur absent : ") + up.SetupPath);
            up.CurrentPgPath = installations[0];
            // A minor install means the current server already has the installer's major version:
            // a current 9.6.3 gives "9.6", which matches a MajorVersion of "9.6".
            up.IsMinorInstall = versionCourante.ToString(2) == installeur.MajorVersion;
            return up;
        }

        static void Installer(String SetupPath, String Arguments)
        {
            UpgradeDb.log.Log("Start Process " + SetupPath + " " + Arguments.Split(new[] { " --superpassword " }, StringSplitOptions.None)[0]); // sans le mot de passe du superutilisateur
            Process p = new Process();
            // UseShellExecute false starts the file directly; WaitForExit blocks until the
            // installer ends, and any non-zero exit code becomes an exception.
            p.StartInfo = new ProcessStartInfo(SetupPath, Arguments);
            p.StartInfo.UseShellExecute = false;
            p.Start();
            p.WaitForExit();
            if (p.ExitCode != 0)
                throw new Exception(LoadPack.Translate("L'installation du nouveau gestionnaire de bases de données a échoué, code ") + p.ExitCode);
        }

        /// <summary>
        /// Arrête Polaris, installe le nouveau serveur, y recopie l'ancien, lui donne son port, désinstalle l'ancien et commande une resynchronisation
        /// </summary>
        public void Process(UpgradeDbArgs args, UpgradeParams up)
        {
            List<ServiceInfos> servicesPolaris = new List<ServiceInfos>();
            String repService = ServiceUtils_Interne.GetRepService();
            // An empty name means no Polaris service was found, so none is stopped or restarted.
            if (repService != "")
                servicesPolaris.Add(new ServiceInfos(repService, "Polaris"));
            ServiceUtils_Interne.StopService(servicesPolaris);
            ServiceUtils_Interne.WaitStop(servicesPolaris);

            String installation = "--mode unattended --unattendedmodeui minimal";
            if (up.IsMinorInstall)
            {
                // The minor path runs the installer with only the unattended options, then starts
                // the old service again.
                Installer(up.SetupPath, installation);
                ServiceUtils_Interne.StartService(ServiceAncien);
            }
            else
            {
                if (up.HaveToInstall)
                    Installer(up.SetupPath, String.Format("{0} --prefix \"{1}\" --datadir \"{1}{5}data\" --serverport {2} --servicename \"{3}\" --superpassword \"{4}\"", installation, up.NewPgPath.TrimEnd(Path.DirectorySeparatorChar), PortNouveau, ServiceNouveau, MotDePasse, Path.DirectorySeparatorChar));

                // Both servers get the same postgres password, so DataMigrator connects to each
                // with one set of credentials.
                PostgreSqlUtils.DefineRolePassword(up.CurrentPgPath, ServiceAncien, PortAncien, "postgres", MotDePasse);
                PostgreSqlUtils.DefineRolePassword(up.NewPgPath, ServiceNouveau, PortNouveau, "postgres", MotDePasse);
                new DataMigrator(up.CurrentPgPath, up.NewPgPath, PortAncien, PortNouveau, 0, "postgres", MotDePasse).Run();
                PostgreSqlUtils.SyncPgHba(up.CurrentPgPath + "data" + Path.DirectorySeparatorChar + "pg_hba.conf", up.NewPgPath + "data" + Path.DirectorySeparatorChar + "pg_hba.conf");

                ServiceUtils_Interne.StopService(ServiceAncien);
                // Any non-empty text from the uninstall is an error message; it aborts the upgrade
                // here, after the old service has been stopped.
                String erreur = PostgreSqlUtils.UninstallPostgreSQL(up.CurrentPgPath);
                if (erreur != "")
                    throw new Exception(erreur);

                // This runs after the old server is gone and rewrites the new server's
                // postgresql.conf using both ports; the stop and start that follow restart it, and
                // the query below then reaches it through PortAncien.
                PostgreSqlUtils.UpdatePortFromConfig(up.NewPgPath + "data" + Path.DirectorySeparatorChar + "postgresql.conf", PortNouveau, PortAncien);
                ServiceUtils_Interne.StopService(ServiceNouveau);
                ServiceUtils_Interne.StartService(ServiceNouveau);

                // The resynchronisation command runs on Base through PortAncien; any result other
                // than "0" is thrown as an error.
                erreur = PostgreSqlUtils.ExecuteQuery("postgres", MotDePasse, "127.0.0.1", ushort.Parse(PortAncien), Base, OrdreResynchronisation);
                if (erreur != "0")
                    throw new Exception(erreur);
            }

            ServiceUtils_Interne.StartService(servicesPolaris);
            // The setup file is deleted only when its installer entry asks for it and it was
            // actually run.
            if (up.DeleteSetupAfter && up.HaveToInstall)
                File.Delete(up.SetupPath);
        }
    }
}
