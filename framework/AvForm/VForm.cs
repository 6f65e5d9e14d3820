using System;
using System.Windows.Forms;

namespace AvForm
{
    /// <summary>
    /// Fenêtre de l'application ; ShowOwned désactive la fenêtre parente jusqu'à sa fermeture,
    /// puis signale ApresParentReactive
    /// </summary>
    public class VForm : Form
    {
        protected ToolTip vToolTip = new ToolTip();

        public event EventHandler ApresParentReactive;

        /// <summary>
        /// Nom sous lequel la fenêtre enregistre sa disposition
        /// </summary>
        public string NomDeSauveGarde { get; set; }

        public void ShowOwned()
        {
            ShowOwned(Owner);
        }

        public void ShowOwned(IWin32Window owner)
        {
            var parent = owner as Form;
            if (parent != null)
            {
                Owner = parent;
                parent.Enabled = false;
            }
            FormClosed += (s, e) =>
            {
                if (parent != null)
                {
                    parent.Enabled = true;
                    parent.Activate();
                }
                ApresParentReactive?.Invoke(this, EventArgs.Empty);
            };
            Show();
        }
    }
}
