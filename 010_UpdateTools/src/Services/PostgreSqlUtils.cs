/*
 * Static helpers that drive a local PostgreSQL installation during an upgrade. DefineRolePassword
 * ties several of them together. It stops the service and uses OpenPgHba to replace pg_hba.conf
 * with loopback trust rules after saving a ".backup" copy. It then restarts the service, sets the
 * postgres role password through psql, restores the saved file with ClosePgHba and restarts once
 * more. The other helpers read the server version, uninstall the old server, rewrite the port,
 * copy missing host rules and run one statement through Npgsql. UninstallPostgreSQL and
 * ExecuteQuery report failures as returned text rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Threading;


namespace upgrade_db
{
    public class PostgreSqlUtils
    {
        public static void OpenPgHba(String FilePath)
        {

            UpgradeDb.log.Log("Open pghba " + FilePath);

            String backNewFilePath = FilePath + ".tmp";
            String backSaveFilePath = FilePath + ".backup";

            // ClosePgHba later restores this .backup copy, so it must be written before the file
            // is replaced. An older backup is overwritten.
            File.Copy(FilePath, backSaveFilePath, true);
            using (FileStream fs = new FileStream(backNewFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.ASCII))
                {
                    // The replacement file holds only these trust rules. While it is in place,
                    // only the postgres user connecting from loopback can log in, and no password
                    // is asked.
                    sw.WriteLine("host\tall\tpostgres\t127.0.0.1/32\ttrust");
                    if (TemplateObjet.OsVersionHelper.GetOsInfos().dwMajorVersion > 5)//vista pour supporter powershell-ISE qui génère des connexions ipv4 mais aussi ipv6
                    {
                        sw.WriteLine("host\tall\tpostgres\t::1/128\ttrust");
                    }
                }
            }

            //suppression du fichier d'origine ...
            FileMove(backNewFilePath, FilePath);
        }


        public static void ClosePgHba(String FileName)
        {
            UpgradeDb.log.Log("Close pghba " + FileName);
            // This does nothing when no .backup file exists, so it must follow OpenPgHba for the
            // original rules to come back.
            FileMove(FileName + ".backup", FileName);

        }


        /// <summary>
        /// Moves the file by copying it and then deleting the source, replacing any existing
        /// target. When the source is missing, nothing happens and no error is raised.
        /// </summary>
        public static void FileMove(String deFileName, String versFileName)
        {
            if (File.Exists(deFileName))
            {
                if (File.Exists(versFileName))
                {
                    File.Delete(versFileName);
                }
                UpgradeDb.log.Log("copie de  " + deFileName + " vers " + versFileName);

                File.Copy(deFileName, versFileName, true);

                File.Delete(deFileName);
            }
        }

        public static void DefineRolePassword(String InstallPath, String ServiceName, String Port, String User, String Password)
        {
            UpgradeDb.log.Log("DefineRolePassword " + InstallPath + " " + ServiceName + " " + Port + " " + User);

            String PgHbaPath = InstallPath;

            // Both branches yield InstallPath, then data, then pg_hba.conf. The check avoids a
            // doubled separator when the path already ends with one.
            if (PgHbaPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                PgHbaPath = PgHbaPath + "data" + System.IO.Path.DirectorySeparatorChar.ToString() + "pg_hba.conf";
            }
            else
            {
                PgHbaPath = PgHbaPath + System.IO.Path.DirectorySeparatorChar.ToString() + "data" + System.IO.Path.DirectorySeparatorChar.ToString() + "pg_hba.conf";
            }

            try
            {
                // The service is stopped before the file swap and started after it, so that the
                // server reads the trust-only rules.
                ServiceUtils_Interne.StopService(ServiceName);
                try
                {
                    OpenPgHba(PgHbaPath);

                    try
                    {
                        ServiceUtils_Interne.StartService(ServiceName);

                        // Start the child process.		
                        Process psql = new Process();
                        // Redirect the output stream of the child process.

                        UpgradeDb.log.Log("Start Process " + InstallPath + System.IO.Path.DirectorySeparatorChar.ToString() + "bin" + System.IO.Path.DirectorySeparatorChar.ToString() + "psql.exe -h 127.0.0.1 -p " + Port);
                        psql.StartInfo = new System.Diagnostics.ProcessStartInfo(InstallPath + System.IO.Path.DirectorySeparatorChar.ToString() + "bin" + System.IO.Path.DirectorySeparatorChar.ToString() + "psql.exe", " -h 127.0.0.1 -p " + Port);
                        psql.StartInfo.UseShellExecute = false;
                        // The credentials go into this child's environment only, not into the
                        // current process.
                        psql.StartInfo.EnvironmentVariables.Add("PGUSER", User);
                        psql.StartInfo.EnvironmentVariables.Add("PGPASSWORD", Password);

                        psql.StartInfo.RedirectStandardInput = true;
                        psql.StartInfo.RedirectStandardError = true;
                        psql.StartInfo.RedirectStandardOutput = true;


                        psql.Start();
                        // Single quotes are doubled so the password stays one SQL literal; for
                        // example o'k becomes 'o''k'. A null password sets an empty one. The \q
                        // line ends the session so that WaitForExit can return.
                        psql.StandardInput.WriteLine(String.Format("ALTER ROLE postgres WITH LOGIN password '{0}';", (Password ?? "").Replace("'", "''")));
                        psql.StandardInput.WriteLine(@"\q");
                        psql.WaitForExit();

                        if (psql.ExitCode != 0)
                        {
                            // Error and output text are read only after a non-zero exit, and both
                            // are appended to the exception message.
                            String IOerrorlogs = psql.StandardError.ReadToEnd();
                            IOerrorlogs = IOerrorlogs + psql.StandardOutput.ReadToEnd();
                            throw new Exception("Impossible de définir le mot de passe du rôle postgres ! " + IOerrorlogs);
                        }
                    }
                    finally
                    {
                        // This runs whether or not psql succeeded, so the original rules are put
                        // back even when the password could not be set.
                        ClosePgHba(PgHbaPath);
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            // This is reached only when everything above succeeded. The restart makes the server
            // reload the restored pg_hba.conf.
            ServiceUtils_Interne.StopService(ServiceName);
            ServiceUtils_Interne.StartService(ServiceName);
        }



        public static Version ReadVersionFromBaseDir(String BaseDir)
        {
            // BaseDir is expected without a trailing separator, because one is added before bin.
            String fileName = BaseDir + System.IO.Path.DirectorySeparatorChar + @"bin" + System.IO.Path.DirectorySeparatorChar + "postgres.exe";

            if (System.IO.File.Exists(fileName))
            {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(BaseDir + System.IO.Path.DirectorySeparatorChar + @"bin" + System.IO.Path.DirectorySeparatorChar + "postgres.exe");

                // Version.Parse throws when FileVersion is not dotted numbers. A missing
                // postgres.exe gives null instead.
                return Version.Parse(fvi.FileVersion);
            }
            return null;
        }

        public static String UninstallPostgreSQL(string InstallFolder)
        {
            Process p =null;
            try
            {
                // InstallFolder is joined without a separator, so it must end with one for the
                // uninstaller to be found.
                String UninstallExe = InstallFolder + "uninstall-postgresql.exe";
                if (System.IO.File.Exists(UninstallExe))
                {
                    // Start the child process.		
                    p= new Process();

                    // The path is quoted for cmd so that a folder name containing spaces stays one
                    // argument. The flags ask the uninstaller to run without user input.
                    String com = "\"" + UninstallExe + "\" --unattendedmodeui minimal --mode unattended";
                    UpgradeDb.log.Log("Start Process cmd /c " + com);
                    p.StartInfo = new System.Diagnostics.ProcessStartInfo("cmd", "/c " + com);
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.Verb = "runas";

                    p.Start();
                    p.WaitForExit();
                    // Failure is reported as returned text; an uninstaller exit code of 1, for
                    // example, gives a message ending in "code 1". An empty string means success.
                    if (p.ExitCode != 0)
                        return "Erreur lors du processus de désinstallation de l'ancien gestionnaire de bases de données : code " + p.ExitCode;

                    Thread.Sleep(5000);

                }
                else
                {

                    // Start the child process.		
                    if (InstallFolder.IndexOf("8.2") >= 0)
                    {
                        // Without the uninstaller executable, only folders whose path contains
                        // "8.2" are handled, by asking msiexec to remove the product code shown.
                        // Its exit code is not checked.
                        p= new Process();
                        UpgradeDb.log.Log("Start Process msiexec /quiet /passive /qn /x{1F701DBD-1660-4108-B10A-FB435EA63BF0}");
                        p.StartInfo = new System.Diagnostics.ProcessStartInfo("msiexec", "/quiet /passive /qn /x{1F701DBD-1660-4108-B10A-FB435EA63BF0}");
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.RedirectStandardError = true;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.StartInfo.Verb = "runas";
                        p.Start();

                        p.WaitForExit();
                        Thread.Sleep(5000);
                    }
                    else {
                        return "Impossible de désinstaller l'ancien gestionnaire de base de données : aucune méthode de déinstallation trouvée !";
                    }
                }

            }
            catch (Exception ex)
            {

                // An exception becomes a message only when a process object was created. Otherwise
                // control falls through to the empty-string return.
                if (p != null)
                {
                    return "Erreur lors du processus de désinstallation de l'ancien gestionnaire de bases de données :" + ex.Message;
                }
            }
            
            return "";
        }

        public static void UpdatePortFromConfig(String ConfigPath, String OldPort, String NewPort)
        {
            // The whole file is rebuilt in memory and only then written back, so a failure while
            // reading leaves the original untouched.
            StringBuilder postgre_Conf_New = new StringBuilder();
            using (Stream st = File.OpenRead(ConfigPath))
            {
                using (StreamReader sr = new StreamReader(st))
                {
                    while (sr.Peek() >= 0)
                    {
                        String line = sr.ReadLine();
                        line = line.TrimStart(' ');
                        // Leading spaces are removed from every line, not just port lines. On a
                        // line starting with "port", every occurrence of OldPort is replaced, so
                        // "port = 5432" with 5432 and 5433 becomes "port = 5433". A line starting
                        // with "#port" is left as is.
                        if (line.StartsWith("port"))
                        {
                            line = line.Replace(OldPort, NewPort);
                        }
                        postgre_Conf_New.AppendLine(line);
                    }
                }
            }

            using (Stream st = File.Create(ConfigPath))
            {
                // File.Create truncates the file, and the rebuilt text is saved as ASCII.
                using (StreamWriter sr = new StreamWriter(st, Encoding.ASCII))
                {
                    sr.Write(postgre_Conf_New.ToString());
                }
            }
        }

        public static void SyncPgHba(String OldPgHbaPath, String NewPgHbaPath) {
            List<String> OldList_host = new List<string>();

            using (StreamReader sr = new StreamReader(OldPgHbaPath)) {

                while(!sr.EndOfStream) {
                    String line = sr.ReadLine();
                    line = line.TrimStart(' ');

                    // StartsWith also matches hostssl and hostnossl rules.
                    if(line.StartsWith("host")) {
                        OldList_host.Add(line);
                    }
                }
            }

            List<String> NewList_host = new List<string>();

            using (StreamReader sr = new StreamReader(NewPgHbaPath))
            {

                while (!sr.EndOfStream)
                {
                    String line = sr.ReadLine();
                    line = line.TrimStart(' ');

                    if (line.StartsWith("host"))
                    {
                        NewList_host.Add(line);
                    }
                }
            }

            List<String> newHostLine = new List<string>();
            foreach(String oldLine in OldList_host) {
                // Matching is by exact text after leading spaces are trimmed, so a rule that
                // differs only in spacing counts as missing. An old rule that appears twice and is
                // absent from the new file is appended twice.
                if(!NewList_host.Contains(oldLine)) {
                    newHostLine.Add(oldLine);
                }
            }

            if(newHostLine.Count>0) {
                // The file is opened in append mode, so the copied rules land after the new file's
                // own rules. Because pg_hba.conf is matched from top to bottom, they apply only
                // where no earlier line matches.
                using (StreamWriter sr = new StreamWriter(NewPgHbaPath,true))
                {
                    foreach(String linetoadd in newHostLine)
                    sr.WriteLine(linetoadd);
                }
            }
        }



        public static string ExecuteQuery(string User, string Password,string Host,ushort Port, string Database, string Query) {
            Npgsql.NpgsqlConnectionStringBuilder NpgConnString = new Npgsql.NpgsqlConnectionStringBuilder();


            NpgConnString.Username = User;
            NpgConnString.Password = Password;
            NpgConnString.Host = Host;
            // A port of 0 selects the default port, 5432.
            if (Port == 0)
            {
                NpgConnString.Port = 5432;
            }
            else
            {
                NpgConnString.Port = Port;
            }
            NpgConnString.Database = Database;


            Npgsql.NpgsqlConnection _Connection = new Npgsql.NpgsqlConnection(NpgConnString.ToString());
            try
            {
                _Connection.Open();
            }

            catch (Exception e)
            {
                // A connection failure returns a message naming the database, host, port and user
                // instead of throwing.
                return (string.Format("Erreur lors à la connexion à la base de données '{0}' sur '{1}:{2}' avec l'utilisateur '{3}' : {4}", Database, Host, NpgConnString.Port, User,e.Message));
            }

            
            try
            {
                Npgsql.NpgsqlCommand cmd = _Connection.CreateCommand();
                cmd.CommandText = Query;

                // Success needs exactly one affected row; zero rows or several rows return an
                // error message.
                if (cmd.ExecuteNonQuery() != 1)
                {
                    return (string.Format("Impossible d'inserer l'ordre de reynchronisation sur la base de données'{0}' sur '{1}:{2}' avec l'utilisateur '{3}' !", Database, Host, NpgConnString.Port, User));
                }


            }
            catch (Exception e)
            {
                // If the helper finds a database exception inside e and it is an NpgsqlException,
                // its ErrorCode is returned as text. A database exception of another type falls
                // through to the final "0".
                System.Data.Common.DbException DbErr = logger.UEG_Exception.ContainsDbError(e);
                if (DbErr != null)
                {
                    Npgsql.NpgsqlException Npge = DbErr as Npgsql.NpgsqlException;
                    if (Npge != null)
                    {
                        return (Npge.ErrorCode.ToString());
                    }
                }
                else { 
                    return (String.Format("Erreur lors de l'éxécution de la requête '{0}'", Query));
                }
            }
            finally
            {
                // Closing in finally covers every return that happens after the connection opened.
                _Connection.Close();
            }
            // "0" signals success; every other result is an error code or an error message.
            return "0";
        }

    }

}
