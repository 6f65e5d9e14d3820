/*
 * Copies every database from the old PostgreSQL server to the new one by dumping and replaying it
 * with the new installation's client tools. Run first puts the credentials into the current
 * process environment so that both child processes inherit them. It then runs pg_dumpall against
 * the old port into a temporary file, renames that file to a second name only after a zero exit
 * code, and feeds the renamed file to psql on the new port. Any failure is logged and rethrown
 * with one common French prefix.
 */
using System;
using System.IO;
using System.Diagnostics;


namespace upgrade_db
{
    public class DataMigrator
    {
        private string _OldPgPath;
        private string _NewPgPath;
        /// <summary>
        /// Ports are kept as strings and pasted straight into the command lines: the old port is
        /// used for the dump and the new port for the restore.
        /// </summary>
        private string _OldServicePort;
        private string _NewServicePort;
        private long _TotalSize;
        private string _User;
        private string _Pass;
        public DataMigrator(string OldPgPath, string NewPgPath, string OldServicePort, string NewServicePort,long TotalSize,string User,string Password)
        {
            _OldPgPath = OldPgPath;
            _NewPgPath = NewPgPath;
            _OldServicePort = OldServicePort;
            _NewServicePort = NewServicePort;
            _User = User;
            _Pass = Password;
            _TotalSize=TotalSize;
        }

        public void Run()
        {
            // These are set on the process itself rather than on each ProcessStartInfo. Child
            // processes started with UseShellExecute false copy this environment, so pg_dumpall
            // and psql can log in without prompting.
            Environment.SetEnvironmentVariable("PGUSER", _User);
            Environment.SetEnvironmentVariable("PGPASSWORD", _Pass);
            Environment.SetEnvironmentVariable("client_encoding","UTF8");
            try
            {
                // Start the child process.		
                String output_savefile = System.IO.Path.GetTempPath() + "PostgreSav.temps";
                // The dump is written under the ".temps" name and renamed to ".complete" only
                // after a clean exit, so the restore never reads a dump from a failed run.
                String input_savefile = System.IO.Path.GetTempPath() + "PostgreSav.complete";

                try
                {
                    // Removing an earlier dump keeps a stale file from passing the existence check
                    // that follows the dump.
                    System.IO.File.Delete(output_savefile);
                }
                catch { }

                System.Diagnostics.Process p = new Process();

                UpgradeDb.log.Log(_NewPgPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + "bin" + System.IO.Path.DirectorySeparatorChar + "pg_dumpall.exe  -h 127.0.0.1 -p " + _OldServicePort + " --file=\"" + System.IO.Path.GetTempPath() + "PostgreSav.temps\"");
                p.StartInfo = new System.Diagnostics.ProcessStartInfo(_NewPgPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + "bin" + System.IO.Path.DirectorySeparatorChar + "pg_dumpall.exe", " -h 127.0.0.1 -p " + _OldServicePort + " --file=\"" + System.IO.Path.GetTempPath() + "PostgreSav.temps\"");
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardError = true;
                p.Start();
                // Standard error is read to its end before WaitForExit, because waiting first
                // could stall if the child fills the pipe buffer. The text is kept so it can be
                // logged line by line on a non-zero exit.
                StringReader erreurs = new StringReader(p.StandardError.ReadToEnd());

                p.WaitForExit();

                if (p.ExitCode == 0)
                {
                    
                    if (System.IO.File.Exists(output_savefile))
                    {
                        try
                        {
                            // File.Move fails when the target exists, so any earlier ".complete"
                            // file is removed first. If that delete fails, the file is still there
                            // and the Move below throws.
                            System.IO.File.Delete(input_savefile);
                        }
                        catch { }

                        System.IO.File.Move(output_savefile, input_savefile);
                        
                            // Start the child process.				
                            p = new Process();

                            UpgradeDb.log.Log(_NewPgPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + "bin" + System.IO.Path.DirectorySeparatorChar + "psql.exe  -h 127.0.0.1 -p " + _NewServicePort + " --file=\"" + System.IO.Path.GetTempPath() + "PostgreSav.complete\"");
                            p.StartInfo = new System.Diagnostics.ProcessStartInfo(_NewPgPath.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + "bin" + System.IO.Path.DirectorySeparatorChar + "psql.exe", " -h 127.0.0.1 -p " + _NewServicePort + " --file=\"" + System.IO.Path.GetTempPath() + "PostgreSav.complete\"");

                            p.StartInfo.UseShellExecute = false;
                            p.StartInfo.RedirectStandardError = true;
                            p.Start();
                            // Reusing erreurs here means that only the restore's messages are
                            // logged when the restore fails.
                            erreurs = new StringReader(p.StandardError.ReadToEnd());
                            p.WaitForExit();

                            if (p.ExitCode != 0)
                            {
                                while (erreurs.Peek() >= 0)
                                {
                                    UpgradeDb.log.Log(erreurs.ReadLine());
                                }
                                throw new Exception("L'utilitaire de restauration à renvoyé une erreur !");
                            }
                        
                    }
                    else { 
                        UpgradeDb.log.Log("Erreur sauvegarde : " + output_savefile);
						throw new Exception("Erreur sauvegarde : " + output_savefile);
                    }
                }
                else
                {
                    while (erreurs.Peek() >= 0)
                    {
                        UpgradeDb.log.Log(erreurs.ReadLine());
                    }
                    throw new Exception("L'utilitaire de sauvegarde à renvoyé une erreur !");
                }
				
            }
            catch (Exception e)
            {
                UpgradeDb.log.Log("Erreur lors de la migration des données : " + e.Message);

                // The two utility failures thrown above also end up here. A dump failure, for
                // example, reaches the caller as "Erreur lors de la migration des données :
                // L'utilitaire de sauvegarde à renvoyé une erreur !".
                throw new Exception("Erreur lors de la migration des données : " + e.Message);

            }
        }
    }




}
