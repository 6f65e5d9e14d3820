/*
 * Runs a long job on a background thread and reports its end on the window thread. BeginExecute
 * starts the worker thread and a Windows Forms timer that opens a progress window once QuietTime
 * has passed, unless the job has already ended. The worker catches any exception from
 * TraitmentProc and marshals a completion step to the owner or the captured context. That step
 * closes the window and calls Termine, where TraitmentComplete handlers can mark the error
 * handled.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using RepGestionBase;
using TemplateObjet;

namespace DesignProgress
{
    /// <summary>
    /// Traitement long : TraitmentProc tourne sur un thread de travail, derrière une fenêtre de progression
    /// qui paraît après QuietTime secondes, puis TraitmentComplete sur le thread de la fenêtre
    /// </summary>
    public class Traitment : ProgressTraitment
    {
        public delegate void TraitmentEventHandler(Traitment Source, ProgressStats Stats);

        public delegate void TraitmentCompleteEventHandler(Traitment Source, Exception Error, ref bool ExceptionHandled);

        public event TraitmentEventHandler TraitmentProc;

        public event TraitmentCompleteEventHandler TraitmentComplete;

        public string Title { get; set; } = "";

        public ProgressStats Stats { get; } = new ProgressStats();

        /// <summary>
        /// Secondes avant l'affichage de la fenêtre de progression
        /// </summary>
        public int QuietTime { get; set; }

        public object ContextData { get; set; }

        public object ContextReturnData { get; set; }

        public Traitment()
        {
        }

        public Traitment(string Title)
        {
            this.Title = Title;
        }

        /// <summary>
        /// OnDo and OnEnd return the same instance, so handlers can be chained before BeginExecute.
        /// </summary>
        public Traitment OnDo(TraitmentEventHandler Proc)
        {
            TraitmentProc += Proc;
            return this;
        }

        public Traitment OnEnd(TraitmentCompleteEventHandler End)
        {
            TraitmentComplete += End;
            return this;
        }

        public void BeginExecute(IWin32Window Owner)
        {
            Control owner = Owner as Control;
            SynchronizationContext contexte = SynchronizationContext.Current;
            Form fenetre = null;
            System.Windows.Forms.Timer attente = null;
            bool fini = false;
            // The timer and progress window exist only when called from a Windows Forms thread;
            // elsewhere the job runs with no window.
            if (contexte is WindowsFormsSynchronizationContext)
            {
                // Timer intervals must be at least 1, so a QuietTime of 0 or less gives 1 ms and
                // the window opens on the first tick.
                attente = new System.Windows.Forms.Timer { Interval = Math.Max(1, QuietTime * 1000) };
                attente.Tick += delegate
                {
                    // Stopping on the first tick shows the window at most once; fini keeps it from
                    // opening if the job ended first, since both run on the window thread.
                    attente.Stop();
                    if (!fini)
                    {
                        fenetre = FenetreProgression();
                        fenetre.Show(owner != null && !owner.IsDisposed ? owner.FindForm() : null);
                    }
                };
                attente.Start();
            }
            var thread = new Thread(() =>
            {
                Exception erreur = null;
                try
                {
                    TraitmentProc?.Invoke(this, Stats);
                }
                catch (Exception e)
                {
                    erreur = e;
                }
                SendOrPostCallback fin = delegate
                {
                    fini = true;
                    attente?.Dispose();
                    fenetre?.Close();
                    Termine(owner, erreur);
                };
                // The end step runs through the owner when its handle is usable, otherwise through
                // the captured context, and as a last resort directly on the worker thread.
                if (owner != null && owner.IsHandleCreated && !owner.IsDisposed)
                    owner.BeginInvoke(fin, new object[] { null });
                else if (contexte != null)
                    contexte.Post(fin, null);
                else
                    fin(null);
            });
            // A background thread does not keep the process alive when the application exits.
            thread.IsBackground = true;
            thread.Name = Title;
            thread.Start();
        }

        private void Termine(Control Owner, Exception Error)
        {
            // Cancellation counts as handled by default, so it is neither logged nor shown unless
            // a handler sets the flag back to false.
            bool handled = Error is OperationCanceledException;
            TraitmentComplete?.Invoke(this, Error, ref handled);
            if (Error != null && !handled)
            {
                logger.ULog.AppLog.Error(Error);
                MessageBox.Show(Owner != null && !Owner.IsDisposed ? Owner.FindForm() : null, Error.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private Form FenetreProgression()
        {
            var fenetre = new Form { Text = Title, FormBorderStyle = FormBorderStyle.FixedDialog, ControlBox = false, ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(360, 150) };
            var etapes = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            // The step titles are copied under the Steps lock as they stand when the window opens;
            // the list is not refreshed afterwards.
            lock (Stats.Steps)
                foreach (ProgressStep step in Stats.Steps)
                    etapes.Items.Add(step.Title);
            var barre = new ProgressBar { Dock = DockStyle.Bottom, Style = ProgressBarStyle.Marquee };
            var annuler = new Button { Dock = DockStyle.Bottom, Text = LoadResources.LoadPack.Translate("Annuler") };
            annuler.Click += delegate
            {
                Annuler();
                // The button is disabled after the first click, so Annuler is called only once.
                annuler.Enabled = false;
            };
            fenetre.Controls.Add(etapes);
            fenetre.Controls.Add(barre);
            fenetre.Controls.Add(annuler);
            return fenetre;
        }
    }
}
