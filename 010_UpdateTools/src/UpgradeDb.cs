/*
 * Runs a scheduled PostgreSQL upgrade and lets only one copy of itself do it. Main coordinates
 * with other copies through a small named shared-memory block. Byte 0 carries a cancel request to
 * a copy that is still waiting, and byte 1 is set to 2 once a copy commits to the upgrade, so
 * later copies exit. After claiming the block, Main opens the log and turns the arguments into
 * UpgradeDbArgs through GetArgs and GetUpgradeArgs. It then gets and checks parameters from
 * DatabaseUpgrader, waits for the scheduled time while polling for cancellation, and runs the
 * upgrade.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace upgrade_db
{
    class UpgradeDb
    {
        /// <summary>
        /// Assigned only by Main's using block; GetUpgradeArgs writes to it, so it must run after
        /// that assignment.
        /// </summary>
        public static LogsUp log;
        /// <summary>
        /// Block shared between instances: byte 0 is the cancel flag and byte 1 the state flag,
        /// where 2 means the upgrade is committed. Disposed in Main's finally.
        /// </summary>
        public static MemoryMappedFile MemoryMappedFile;
       
        /// <summary>
        /// Puts each key=value argument into the dictionary. An argument without '=' past its
        /// second character counts as a bare path, and the last one wins. It is stored under
        /// "pgPath" unless that key was given explicitly.
        /// </summary>
        static Dictionary<string, string> GetArgs(string[] args)
        {
            Dictionary<string, string> argsDico = new Dictionary<string, string>();
            var pgPath = "";
            if (args.Length > 0)
                foreach (var arg in args)
                {
                    // IndexOf > 1 needs a key of at least two characters: "ab=1" is split, while
                    // "a=1" or "=x" falls through as a bare path.
                    if (arg.IndexOf('=') > 1)
                    {
                        // Only the first two pieces are kept, so "k=a=b" stores "a". A repeated
                        // key makes Dictionary.Add throw ArgumentException.
                        var argPart = arg.Split('=');
                        argsDico.Add(argPart[0], argPart[1]);
                    }
                    else
                    {
                        pgPath = arg;
                    }
                }
            if (pgPath != "" && !argsDico.ContainsKey("pgPath"))
            {
                argsDico.Add("pgPath", pgPath);
            }
            return argsDico;
        }
        /// <summary>
        /// "wait-until" sets the scheduled time, and "break" sets Sortie, which makes Main stop
        /// after reading parameters. The resulting time is logged, so log must already be open.
        /// </summary>
        public static UpgradeDbArgs GetUpgradeArgs(string[] args)
        {
            UpgradeDbArgs upgradeArgs = new UpgradeDbArgs();
            var argsDico = GetArgs(args);
            if (argsDico.ContainsKey("wait-until"))
            {
                // Expects six dash-separated numbers in year-month-day-hour-minute-second order.
                // Any other count leaves WaitUntil at its default, and a non-numeric or
                // out-of-range piece throws from Convert or the DateTime constructor.
                string[] elem = argsDico["wait-until"].Split('-');
                if (elem.Length == 6)
                {
                    upgradeArgs.WaitUntil = new DateTime(Convert.ToInt32(elem[0]), Convert.ToInt32(elem[1]), Convert.ToInt32(elem[2]), Convert.ToInt32(elem[3]), Convert.ToInt32(elem[4]), Convert.ToInt32(elem[5]));
                    // The two checks run in sequence, so a Friday target moves to Saturday and
                    // then again to Sunday, two days in all. A Saturday target moves one day to
                    // Sunday.
                    if (upgradeArgs.WaitUntil.DayOfWeek == DayOfWeek.Friday)
                        upgradeArgs.WaitUntil = upgradeArgs.WaitUntil.AddDays(1);
                    if (upgradeArgs.WaitUntil.DayOfWeek == DayOfWeek.Saturday)
                        upgradeArgs.WaitUntil = upgradeArgs.WaitUntil.AddDays(1);
                }
            }
            if (argsDico.ContainsKey("break"))
            {
                upgradeArgs.Sortie = true;
            }
            log.Log($"Heure programmée {upgradeArgs.WaitUntil.ToString()}");
            return upgradeArgs;
        }

        static int Main(string[] args)
        {
            try
            {
                // Succeeds only if another instance created the block; otherwise
                // FileNotFoundException leads to the creation below.
                MemoryMappedFile = MemoryMappedFile.OpenExisting("update_db_zalvaren");
                byte isAlreadyRunning = 0;
                using (var accessor = MemoryMappedFile.CreateViewAccessor())
                {
                    accessor.Read(1, out isAlreadyRunning);
                }   
                // Another instance has already committed to the upgrade, so this one quits with
                // -1.
                if ( isAlreadyRunning == 2)
                {
                    return -1;
                }
                // Asks an instance still in its waiting loop to cancel. That loop polls byte 0
                // about once a second, so the three-second pause gives it time to exit.
                using (MemoryMappedViewAccessor accessor = MemoryMappedFile.CreateViewAccessor())
                {
                    byte value = 1;
                    accessor.Write(0, ref value);
                }
                Thread.Sleep(3000);
                isAlreadyRunning = 0;
                using (MemoryMappedViewAccessor accessor = MemoryMappedFile.CreateViewAccessor())
                {
                    accessor.Read(1, out isAlreadyRunning);
                }
                // Checked again because the other instance may have committed between the first
                // read and the cancel request.
                if (isAlreadyRunning == 2)
                {
                    return -1;
                }

            }
            catch (FileNotFoundException)
            {
                // The first instance creates a 1024-byte block, of which only two bytes are used.
                MemoryMappedFile = MemoryMappedFile.CreateOrOpen("update_db_zalvaren", 1024);
            }
            // Clears both flags so this instance starts as the uncancelled owner; after a takeover
            // this also clears the cancel request it sent itself.
            using (MemoryMappedViewAccessor accessor = MemoryMappedFile.CreateViewAccessor())
            {
                byte value = 0;
                accessor.Write(0, ref value);
                accessor.Write(1, ref value);
            }
            try
            {
                // log is set here before GetUpgradeArgs uses it, and it is disposed on every
                // return or exception out of this block.
                using (log = new LogsUp())
                {
                    string exePath = System.Windows.Forms.Application.ExecutablePath;
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(exePath);
                    log.Log($"Utilitaire de migration PostgreSQL {myFileVersionInfo.FileVersion}");
                    try
                    {
                        var upgrader = new DatabaseUpgrader();
                        var upgradeArgs = GetUpgradeArgs(args);
                        var up = upgrader.GetUpgradeParams(upgradeArgs);
                        if (upgradeArgs.Sortie)
                        {
                            return 0;
                        }
                        // An empty CurrentPgPath is reported as more than one PostgreSQL
                        // installation; the message stays ten seconds before exiting with 0.
                        if (up.CurrentPgPath == "")
                        {
                            log.Log("Mise à jour automatique impossible il existe plus d'une version de postgres sur la machine");
                            Thread.Sleep(10000);
                            return 0;
                        }

                        // The version text must contain "9.6."; otherwise the exception goes to
                        // the catch below, which logs it and waits for a key.
                        if (up.NewVersion.ToString().IndexOf("9.6.") < 0)
                        {
                            log.Log("Mise à jour automatique ne peut mettre à jour que la version 9.6");
                            throw new Exception("Attente annuler");
                        }

                        if (upgradeArgs.WaitUntil > DateTime.Now)
                        {
                            log.Log($"*******************************************************************************");
                            log.Log($"LA MISE A JOUR DE POLARIS/POSTGRES EST PROGRAMMEE POUR LE : " + upgradeArgs.WaitUntil.ToString());
                            log.Log($"IL NE FAUT PAS FERMER CETTE FENETRE");
                            log.Log($"IL NE FAUT PAS ÉTEINDRE L'ORDINATEUR");
                            log.Log($"VOUS POUVEZ CONTINUER A TRAVAILLER ET/OU A SAISIR VOS VENTES");
                            log.Log($"POUR TOUTE QUESTION VEUILLEZ APPELER LA HOTLINE DE ZALVAREN INFORMATIQUE AU 01-00-00-00-00");
                            log.Log($"*******************************************************************************");
                            TimeSpan waitms;
                            // Each pass first honours a cancel request, then sleeps the lesser of
                            // one second and the time left, clamped at zero. With 2.5 s remaining
                            // it sleeps 1000, 1000, then 500 ms, and ends once no time is left.
                            do
                            {
                                byte cancelRequested = 0;
                                using (MemoryMappedViewAccessor accessor = MemoryMappedFile.CreateViewAccessor())
                                {
                                    accessor.Read(0, out cancelRequested);
                                }
                                if (cancelRequested == 1)
                                {
                                    throw new Exception("Attente annuler");
                                }
                                int max_ms = 1000;
                                waitms = upgradeArgs.WaitUntil - DateTime.Now;
                                Thread.Sleep((int)Math.Max(0, Math.Min(max_ms, waitms.TotalMilliseconds)));
                                waitms = upgradeArgs.WaitUntil - DateTime.Now;
                            } while (waitms.TotalMilliseconds > 0);
                            // Marks the upgrade as committed, so any instance started from now on
                            // exits at its first check instead of cancelling this one.
                            using (var accessor = MemoryMappedFile.CreateViewAccessor())
                            {
                                byte value = 2;
                                accessor.Write(1, ref value);
                            }
                        }
                        else
                        {
                            // With no future target the upgrade starts at once, but a cancel
                            // request is still checked once before committing.
                            byte cancelRequested = 0;
                            using (MemoryMappedViewAccessor accessor = MemoryMappedFile.CreateViewAccessor())
                            {
                                accessor.Read(0, out cancelRequested);
                            }
                            if (cancelRequested == 1)
                            {
                                throw new Exception("Attente annuler");
                            }

                            using (var accessor = MemoryMappedFile.CreateViewAccessor())
                            {
                                byte value = 2;
                                accessor.Write(1, ref value);
                            }
                        }
                        upgrader.Process(upgradeArgs, up);

                        log.Log($"*******************************************************************************");
                        log.Log($"La migration du gestionnaire de bases de données a été réalisée avec succès !");
                        log.Log($"Redémarrer l’ordinateur pour finir la migration");
                        log.Log($"*******************************************************************************");
                        // Keeps the window and its success message open for about 24.8 days; the
                        // return below is reached only after that.
                        Thread.Sleep(int.MaxValue - 1);
                        return 0;
                    }
                    catch (Exception e)
                    {
                        // ArgumentNullException is reported as nothing to do and returns -1 after
                        // three seconds. Every other exception, including the "Attente annuler"
                        // cancellation, is logged with inner exception and stack trace and returns
                        // 1 after a key press.
                        if (e is ArgumentNullException)
                        {
                            log.Log("Rien à faire");
                            Thread.Sleep(3000);
                            return -1;
                        }
                        else
                        {
                            log.Log(e.Message);
                            log.Log($"Erreur :{e.Message}");
                            log.Log($"{(e.InnerException != null ? e.InnerException.ToString() : "")}");
                            log.Log(e.StackTrace);
                            log.Log($"Appuyez sur une touche pour quitter");
                        }
                        Console.ReadKey();
                        return 1;
                    }
                }
            }
            finally
            {
                // Releases this process's handle on the shared block on every path after it was
                // opened or created.
                MemoryMappedFile.Dispose();
            }
        }
        /// <summary>
        /// Returns the chosen PostgreSQL directory with a trailing separator, or an empty string if
        /// the dialog is not confirmed.
        /// </summary>
        static string _AskForPgDirectory()
        {
            string pgdir = String.Empty;
            // The dialog runs on its own single-threaded-apartment thread, as Windows Forms
            // dialogs require. Join blocks the caller until the user answers, and the lambda
            // writes the result into the captured pgdir.
            Thread t = new Thread(new ThreadStart(() =>
            {
                // A hidden TopMost owner form makes the picker appear above other windows.
                Form f = new Form();
                f.TopMost = true;
                f.Visible = false;

                var fbd = new FolderBrowserDialog
                {
                    Description = "Selectionnez le repertoire d'installation de la version courante de PostgreSQL.",
                    ShowNewFolderButton = false
                };

                DialogResult result = fbd.ShowDialog(f);
                if (result == DialogResult.OK)
                {
                    pgdir = fbd.SelectedPath;
                    if (!pgdir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        pgdir += Path.DirectorySeparatorChar.ToString();
                }
            }));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return pgdir;
        }
    }
    /// <summary>
    /// Wraps kernel32 and user32 calls that show or hide the process's console window.
    /// </summary>
    public static class ConsoleHelper
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Creates a console if the process has none; otherwise shows the existing window.
        /// </summary>
        public static void ShowConsoleWindow()
        {
            var handle = GetConsoleWindow();

            if (handle == IntPtr.Zero)
            {
                AllocConsole();
            }
            else
            {
                ShowWindow(handle, SW_SHOW);
            }
        }

        public static void HideConsoleWindow()
        {
            var handle = GetConsoleWindow();

            ShowWindow(handle, SW_HIDE);
        }
    }
}
