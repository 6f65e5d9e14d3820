using System;
using System.Windows.Forms;

namespace Listes
{
    /// <summary>
    /// Éditeur d'une cellule de liste (un texte) ; Entrée valide la saisie, Échap l'annule
    /// </summary>
    public class ControlSaisie : UserControl
    {
        protected readonly Control Saisie;
        internal BListView Liste;

        public ControlSaisie()
            : this(new TextBox())
        {
        }

        protected ControlSaisie(Control Saisie)
        {
            this.Saisie = Saisie;
            Saisie.Dock = DockStyle.Fill;
            Controls.Add(Saisie);
            Height = Saisie.Height;
            Visible = false;
        }

        public virtual object Donnee
        {
            get { return Saisie.Text; }
            set { Saisie.Text = Convert.ToString(value); }
        }

        public virtual bool OnValidating()
        {
            return true;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Saisie.Focus();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            (Saisie as TextBoxBase)?.SelectAll();
            (Saisie as UpDownBase)?.Select(0, Saisie.Text.Length);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Enter || keyData == Keys.Tab)
            {
                Liste?.FinSaisie();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                Liste?.AnnuleSaisie();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
