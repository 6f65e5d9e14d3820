/*
 * Holds the application's single Replicateur and runs work against it. Open must be called first,
 * because ListeConnexions, Action and the sending methods all reach through the static Replicateur
 * field. Action and the first SendToReplicateur wrap a Traitment, so the work runs off the window
 * thread and its outcome returns to it. Replicateur loads the user's rights once at construction
 * and answers text commands by name. It also applies instruction jobs in a single transaction and
 * starts scheduled tasks on their own thread, recording each result in the crontache table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IOLicence;
using logger;
using Npgsql;
using PlugIns;
using ralrifen_Systeme.Utilitaire;
using RepClient;
using RepGestionBase;
using RepGestionBase.Replication;
using RepPlugIns;

namespace LienSGBDM
{
    /// <summary>
    /// Lien de l'application avec la base de données et son réplicateur
    /// </summary>
    public static class SGBDM
    {
        /// <summary>
        /// This is null until Open runs, and members that read it throw NullReferenceException
        /// before then.
        /// </summary>
        public static Replicateur Replicateur;

        public static void Open(string connectionString, string username)
        {
            Replicateur = new Replicateur(connectionString, username);
        }

        public delegate void ActionProc(ContexteFrontEnd c);

        public delegate void ActionEnd(DesignProgress.Traitment t);

        public delegate bool ActionError(DesignProgress.Traitment t, Exception Error);

        public delegate void SendToReplicateurEndOperationHandler(RepMessage msg);

        /// <summary>
        /// Connexion à la base pour les lectures directes
        /// </summary>
        public static string ListeConnexions
        {
            get { return Replicateur.ConnectionString; }
        }

        /// <summary>
        /// Exécute Proc sur un thread de travail avec un contexte du poste, puis End (ou Error, qui rend vrai s'il a traité l'erreur)
        /// sur le thread de la fenêtre
        /// </summary>
        public static void Action(System.Windows.Forms.IWin32Window Owner, ActionProc Proc, ActionEnd End = null, ActionError Error = null, string Title = "")
        {
            var t = new DesignProgress.Traitment(Title);
            // Each run builds a fresh ContexteFrontEnd on the worker thread, tied to this
            // Traitment.
            t.TraitmentProc += (Source, Stats) => Proc(new ContexteFrontEnd(Source));
            // End runs only on success. On failure, Error's return value decides whether Traitment
            // still logs and shows the error; with no Error, only a cancellation stays handled.
            t.TraitmentComplete += (DesignProgress.Traitment Source, Exception Erreur, ref bool ExceptionHandled) =>
            {
                if (Erreur == null)
                    End?.Invoke(Source);
                else if (Error != null)
                    ExceptionHandled = Error(Source, Erreur);
            };
            t.BeginExecute(Owner);
        }

        /// <summary>
        /// Envoie les instructions au réplicateur sur un thread de travail ; End reçoit sa réponse sur le thread de la fenêtre
        /// </summary>
        public static void SendToReplicateur(System.Windows.Forms.IWin32Window Owner, string Title, RepCommon.Constantes.RepPriorities Priority,
            SendToReplicateurEndOperationHandler End, RepCommon.Constantes.JobTypes JobType, Instructions Instructions)
        {
            RepMessage reponse = null;
            var t = new DesignProgress.Traitment(Title);
            // The reply is stored in a captured variable on the worker thread and read in the
            // completion handler after the marshal to the window thread.
            t.TraitmentProc += (Source, Stats) => reponse = Replicateur.Send(new RepJob(Instructions) { Priority = Priority, JobType = JobType });
            t.TraitmentComplete += (DesignProgress.Traitment Source, Exception Erreur, ref bool ExceptionHandled) =>
            {
                // On failure End is not called, and the error falls to Traitment's default logging
                // and message box.
                if (Erreur == null)
                    End?.Invoke(reponse);
            };
            t.BeginExecute(Owner);
        }

        /// <summary>
        /// Envoie le message au réplicateur et rend sa réponse
        /// </summary>
        public static RepMessage SendToReplicateur(ProgressTraitment Source, RepJob Job)
        {
            // Checks for cancellation before sending; a null Source skips the check.
            Source?.CancelCheck();
            return Replicateur.Send(Job);
        }
    }

    /// <summary>
    /// Utilisateur connecté : le jeton de son profil (lecture seule ou écriture)
    /// </summary>
    public class Utilisateur
    {
        public readonly TokenKind ProfilToken;

        public Utilisateur(TokenKind profilToken)
        {
            ProfilToken = profilToken;
        }
    }

    /// <summary>
    /// Réplicateur, dans le programme : il applique les instructions d'un message dans une transaction
    /// et lance les tâches planifiées sur un thread de travail
    /// </summary>
    public class Replicateur
    {
        public readonly string ConnectionString;
        public readonly Droits CurrentRights;
        public readonly Utilisateur CurrentUser;

        /// <summary>
        /// Traitements du réplicateur demandés par la commande "TRAITMENT NOM arguments", par nom
        /// </summary>
        public static readonly Dictionary<string, Func<ContexteReplicateur, string[], RepMessage>> Traitements = new Dictionary<string, Func<ContexteReplicateur, string[], RepMessage>>();
        public readonly Licence IOLicence = new Licence();
        public readonly ReplicateurDaemon Daemon = new ReplicateurDaemon();

        public Replicateur(string connectionString, string username)
        {
            ConnectionString = connectionString;
            var droits = new List<CSTRights>();
            // Users start as writers with no rights, and an unknown username yields no rows, which
            // keeps that state.
            var token = TokenKind.Ecriture;
            using (var cnx = new NpgsqlConnection(connectionString))
            {
                cnx.Open();
                // The LEFT JOIN gives one row per profile right, or a single row with a null right
                // when the profile has none.
                var cmd = new NpgsqlCommand(@"SELECT p.tous_droits, d.droit, p.lecture FROM utilisateur AS u JOIN profil AS p ON (p.no_profil = u.no_profil)
                    LEFT JOIN profil_droit AS d ON (d.no_profil = p.no_profil) WHERE u.username = @u", cnx);
                cmd.Parameters.AddWithValue("u", username ?? "");
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        // A read-only flag on any row makes the token Lecture.
                        if (reader.GetBoolean(2))
                            token = TokenKind.Lecture;
                        // With tous_droits, every CSTRights value is added once per row, so the
                        // list can hold duplicates; otherwise each right name that parses as a
                        // CSTRights is added and the others are skipped.
                        if (reader.GetBoolean(0))
                            droits.AddRange((CSTRights[])Enum.GetValues(typeof(CSTRights)));
                        else if (!reader.IsDBNull(1) && Enum.TryParse(reader.GetString(1), out CSTRights droit))
                            droits.Add(droit);
                    }
            }
            CurrentRights = new Droits(droits);
            CurrentUser = new Utilisateur(token);
        }

        public ContexteReplicateur NewContexte(string logName)
        {
            // Each context opens its own named log on the application log.
            return new ContexteReplicateur(ConnectionString, ULog.AppLog.OpenLog(logName), IOLicence, Daemon);
        }

        /// <summary>
        /// Requête texte "COMMANDE données"
        /// </summary>
        public RepMessage Send(object Source, string Query)
        {
            // The command is the text before the first space. For "TRAITMENT EXPORT a b", the
            // command is "TRAITMENT" and the handler gets ["EXPORT", "a", "b"], its own name
            // included. With no space, i is -1 and Substring(i + 1) is the whole query.
            var i = Query.IndexOf(' ');
            var commande = i < 0 ? Query : Query.Substring(0, i);
            if (commande == CronTacheLaunchArgs.Commande)
                return Lance(CronTacheLaunchArgs.FromQuery(Query.Substring(i + 1)));
            if (commande == "TRAITMENT")
            {
                var args = Query.Substring(i + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Func<ContexteReplicateur, string[], RepMessage> traitement;
                if (args.Length > 0 && Traitements.TryGetValue(args[0], out traitement))
                    return traitement(NewContexte("replicateur"), args);
                return new RepMessage(Codes.erreur, LoadResources.LoadPack.Translate("Traitement inconnu : ") + string.Join(" ", args));
            }
            return new RepMessage(Codes.erreur, LoadResources.LoadPack.Translate("Commande inconnue : ") + commande);
        }

        /// <summary>
        /// Applique les instructions du message dans une seule transaction
        /// </summary>
        public RepMessage Send(RepJob job)
        {
            // All instructions share one connection and one transaction. The commit happens only
            // after the last instruction succeeds; if any throws, the transaction is disposed
            // uncommitted, which rolls it back.
            using (var cnx = new NpgsqlConnection(ConnectionString))
            {
                cnx.Open();
                using (var tr = cnx.BeginTransaction())
                {
                    try
                    {
                        foreach (var instruction in job.Instructions)
                            instruction.Execute(cnx);
                        tr.Commit();
                        return new RepMessage(Codes.OK, NoReturns.Des(job.Instructions));
                    }
                    catch (Exception e)
                    {
                        // Errors are logged and returned as an erreur message instead of being
                        // thrown.
                        ULog.AppLog.Error(e, "Message du réplicateur refusé");
                        return new RepMessage(Codes.erreur, e.Message);
                    }
                }
            }
        }

        private RepMessage Lance(CronTacheLaunchArgs args)
        {
            // The task is matched on both its type's full name and its plugin's name, taking the
            // first match across all plugins.
            var entry = PluginHost.Plugins.SelectMany(p => p.Entries).OfType<PluginCronTache>()
                .FirstOrDefault(e => e.TacheType.FullName == args.TacheType && e.Plugin.PluginName == args.PluginName);
            if (entry == null)
                return new RepMessage(Codes.erreur, LoadResources.LoadPack.Translate("Tâche inconnue : ") + args.TacheType);
            // Activator needs a public parameterless constructor; a failure here throws to the
            // caller, outside the thread's catch.
            var tache = (CronTache)Activator.CreateInstance(entry.TacheType);
            var ctx = NewContexte("replicateur");
            var thread = new Thread(() =>
            {
                try
                {
                    var resu = tache.Execute(ctx, args.Args);
                    using (var cnx = ctx.OpenConnexion())
                    {
                        // ON CONFLICT on tache keeps one row per task, overwriting the last run
                        // time, the result and the error flag; PostgreSQL requires a unique
                        // constraint on tache for this.
                        var cmd = new NpgsqlCommand(@"INSERT INTO crontache (tache, plugin, derniere_execution, resultat, erreur) VALUES (@t, @p, now(), @r, @e)
                            ON CONFLICT (tache) DO UPDATE SET derniere_execution = now(), resultat = @r, erreur = @e", cnx);
                        cmd.Parameters.AddWithValue("t", args.TacheType);
                        cmd.Parameters.AddWithValue("p", args.PluginName);
                        cmd.Parameters.AddWithValue("r", resu.Message ?? "");
                        cmd.Parameters.AddWithValue("e", resu.IsError);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    // Failures in the task or while saving its result are logged to the task's
                    // context, not returned.
                    ctx.Logs.Error(e, "Tâche planifiée {0} en échec", args.Titre);
                }
            });
            thread.IsBackground = true;
            thread.Name = args.Titre;
            thread.Start();
            // The reply is sent at once with the task's title, before the task has finished.
            return new RepMessage(Codes.deroulement_options, args.Titre);
        }
    }
}
