/*
 * Lets the user pick one of the plug-ins' scheduled tasks, edit its parameters in the task's own
 * configuration control, and save them to crontache. The task can also be launched at once through
 * the replicator. Rows are keyed by the task type's full name, which Commande binds as @t for
 * every query, so every read and write needs a selected task. A two-second timer refreshes the
 * last run shown for the selection. Execute saves before launching, so the task runs with the
 * parameters on screen.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LienSGBDM;
using LoadResources;
using Npgsql;
using Parametre;
using PlugIns;
using ralrifen_Systeme.Utilitaire;
using RepClient;
using RepGestionBase.Utilitaire.TacheCron;
using RepPlugIns;

namespace Polaris
{
    /// <summary>
    /// Tâches planifiées : les tâches des plug-ins, leurs paramètres, leur lancement immédiat et leur dernier résultat
    /// </summary>
    public class TachesPlanifiees : AvForm.VForm
    {
        private readonly ListBox _Taches = new ListBox { Dock = DockStyle.Left, Width = 250 };
        private readonly Panel _Parametres = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        private readonly Label _Resultat = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// The configuration control of the selected task, or null when it has none. Enregistre
        /// reads the parameters from it.
        /// </summary>
        private ICronConfControl _ConfControl;

        public TachesPlanifiees()
        {
            Text = LoadPack.Translate("Tâches planifiées");
            Width = 900;
            Height = 600;
            var bas = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            var enregistrer = new Button { Text = LoadPack.Translate("Enregistrer"), Dock = DockStyle.Right, Width = 110 };
            var executer = new Button { Text = LoadPack.Translate("Exécuter maintenant"), Dock = DockStyle.Right, Width = 140 };
            enregistrer.Click += (s, e) => Enregistre();
            executer.Click += (s, e) => Execute();
            bas.Controls.AddRange(new Control[] { _Resultat, enregistrer, executer });
            // _Parametres is added first so it is docked last and fills what remains beside the
            // list and above the bottom bar. _Resultat sits left of the buttons for the same
            // reason.
            Controls.AddRange(new Control[] { _Parametres, _Taches, bas });

            _Taches.DisplayMember = "Titre";
            // Items are the task entries themselves. DisplayMember shows their Titre, and Tache
            // casts the selection back.
            _Taches.Items.AddRange(PluginHost.GetEntries<PluginCronTache>().ToArray());
            _Taches.SelectedIndexChanged += (s, e) => Affiche();
            // Polling keeps going while the form is open, so a run started elsewhere or by Execute
            // shows up within about two seconds. The timer is disposed when the form closes.
            var timer = new Timer { Interval = 2000, Enabled = true };
            timer.Tick += (s, e) => AfficheResultat();
            FormClosed += (s, e) => timer.Dispose();
        }

        private PluginCronTache Tache
        {
            get { return _Taches.SelectedItem as PluginCronTache; }
        }

        private NpgsqlCommand Commande(NpgsqlConnection cnx, string sql)
        {
            var cmd = new NpgsqlCommand(sql, cnx);
            // Tache must not be null here; every caller checks it before reaching this point.
            cmd.Parameters.AddWithValue("t", Tache.TacheType.FullName);
            return cmd;
        }

        private object Lit(string colonne)
        {
            using (var cnx = new NpgsqlConnection(SGBDM.Replicateur.ConnectionString))
            {
                cnx.Open();
                // Returns null when the task has no row and DBNull when the column is NULL;
                // Affiche's type test treats both as no saved value.
                return Commande(cnx, "SELECT " + colonne + " FROM crontache WHERE tache = @t").ExecuteScalar();
            }
        }

        private void Affiche()
        {
            _Parametres.Controls.Clear();
            // Reset before the null check, so a deselection leaves no stale control for Enregistre
            // to read.
            _ConfControl = null;
            if (Tache == null)
                return;
            if (!String.IsNullOrEmpty(Tache.ConfControlTypeName))
            {
                // The type name must resolve, and the type must be a Control implementing
                // ICronConfControl; otherwise this throws.
                var control = (Control)Activator.CreateInstance(Type.GetType(Tache.ConfControlTypeName, true));
                _ConfControl = (ICronConfControl)control;
                // Saved parameters are restored only when a non-empty string is stored. A missing
                // row or NULL leaves the control at its defaults.
                if (Lit("args") is string args && args != "")
                    _ConfControl.LoadFromString(args);
                _Parametres.Controls.Add(control);
            }
            AfficheResultat();
        }

        private void AfficheResultat()
        {
            if (Tache == null)
                return;
            using (var cnx = new NpgsqlConnection(SGBDM.Replicateur.ConnectionString))
            {
                cnx.Open();
                // Only rows with a run timestamp count, and without one the label says the task
                // never ran. For example, a row with erreur true shows the date, "(erreur)" and
                // the result text.
                using (var reader = Commande(cnx, "SELECT derniere_execution, resultat, erreur FROM crontache WHERE tache = @t AND derniere_execution IS NOT NULL").ExecuteReader())
                    _Resultat.Text = reader.Read()
                        ? String.Format(LoadPack.Translate("Dernière exécution {0} : {1} {2}"), reader.GetDateTime(0), reader.GetBoolean(2) ? LoadPack.Translate("(erreur)") : "", reader.GetString(1))
                        : LoadPack.Translate("Jamais exécutée");
            }
        }

        /// <summary>
        /// Garde les paramètres de la tâche ; null s'ils ne sont pas valides
        /// </summary>
        private string Enregistre()
        {
            if (Tache == null)
                return null;
            var args = "";
            if (_ConfControl != null)
            {
                _ConfControl.PostData(CurrentUser.Params.Username);
                args = _ConfControl.SaveToString();
                // An empty string means invalid parameters, so a task with a control is never
                // saved with empty args. A task without a control saves "".
                if (args == "")
                {
                    MessageBox.Show(this, LoadPack.Translate("Les paramètres de la tâche ne sont pas valides."), Text);
                    return null;
                }
            }
            using (var cnx = new NpgsqlConnection(SGBDM.Replicateur.ConnectionString))
            {
                cnx.Open();
                // Upsert on tache: the first save creates the row with its plug-in name, and later
                // saves only replace args.
                var cmd = Commande(cnx, "INSERT INTO crontache (tache, plugin, args) VALUES (@t, @p, @a) ON CONFLICT (tache) DO UPDATE SET args = @a");
                cmd.Parameters.AddWithValue("p", Tache.Plugin.PluginName);
                cmd.Parameters.AddWithValue("a", args);
                cmd.ExecuteNonQuery();
            }
            return args;
        }

        private void Execute()
        {
            // Saving first stores the on-screen parameters. A null result, meaning no task or
            // invalid parameters, cancels the launch.
            var args = Enregistre();
            if (args == null)
                return;
            var launch = new CronTacheLaunchArgs(Tache.Titre, Tache.Plugin.PluginName, Tache.TacheType.FullName,
                CronTabOptions.InvocationDirecte, args, CurrentUser.Params.Username);
            RepMessage msg = SGBDM.Replicateur.Send(this, launch.GetQuery());
            // deroulement_options marks the launch as accepted and prefixes the reply. Any other
            // code shows the reply as is.
            _Resultat.Text = msg.AnswerCode == Codes.deroulement_options ? LoadPack.Translate("Tâche lancée : ") + msg.Message : msg.Message;
        }
    }
}
