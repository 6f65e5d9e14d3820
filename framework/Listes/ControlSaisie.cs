using System;
using System.Windows.Forms;

namespace Listes
{
    /// <summary>
    /// Éditeur d'une cellule de liste (un texte) ; Entrée ou la sortie du focus valide la saisie, Échap l'annule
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

        /// <summary>
        /// Le focus qui quitte l'éditeur (hors de la liste, qui le lui rend) valide la saisie comme Entrée, sans ouvrir la cellule suivante
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (Liste != null && Liste.GetContainerControl()?.ActiveControl != Liste)
                Liste.FinSaisie(false);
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
