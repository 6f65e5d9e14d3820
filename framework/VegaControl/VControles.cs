/*
 * Windows Forms controls of the VegaControl family. Most are plain subclasses or add properties
 * that are only stored. VMenuItem and VComboBox paint their own items, VSeparator paints a
 * gradient, VWebBrowser shows its address as a clickable link and VNumericUpDown converts Value.
 * VCtrlHotSpot shows an input warning as soon as it is constructed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VegaControl
{
    public class VLabel : Label
    {
    }

    public class VGroupBox : GroupBox
    {
    }

    public class VTabControl : TabControl
    {
    }

    public class VTabPage : TabPage
    {
    }

    public class VPanel : Panel
    {
    }

    public class VUserControl : UserControl
    {
    }

    public class VSplitContainer : SplitContainer
    {
    }

    /// <summary>
    /// Stand-in du navigateur intégré (WebBrowser), que Mono ne dessine pas ici : l'adresse de la page est montrée en lien, ouvert par le navigateur du poste
    /// </summary>
    public class VWebBrowser : UserControl
    {
        private readonly LinkLabel _Lien = new LinkLabel { Dock = DockStyle.Top, AutoSize = true };
        private Uri _Url;

        /// <summary>
        /// These browser options are kept as properties; nothing in this class reads them.
        /// </summary>
        public bool IsWebBrowserContextMenuEnabled { get; set; } = true;
        public bool ScriptErrorsSuppressed { get; set; }
        public bool WebBrowserShortcutsEnabled { get; set; } = true;

        public VWebBrowser()
        {
            Controls.Add(_Lien);
            // A click passes the address text to Process.Start, which opens it with the system's
            // default handler.
            _Lien.LinkClicked += (s, e) => System.Diagnostics.Process.Start(_Url.ToString());
        }

        public Uri Url
        {
            get { return _Url; }
            set
            {
                _Url = value;
                // A null Url clears the link text.
                _Lien.Text = value == null ? "" : value.ToString();
            }
        }
    }

    public class VTooltip : ToolTip
    {
    }

    public class VCheckBox : CheckBox
    {
        public string ImageFromIconPack { get; set; }
    }

    public class VPictureBox : PictureBox
    {
        public string ImageFromIconPack { get; set; }
    }

    public class VButton : Button
    {
        public int IconSize { get; set; }

        public string ImageFromIconPack { get; set; }

        public bool MultiLineLabel { get; set; }
    }

    /// <summary>
    /// Élément de menu dessiné par lui-même (OwnerDraw) : son image et son texte
    /// </summary>
    public class VMenuItem : MenuItem
    {
        public Image Image { get; set; }

        public string ImageFromIconPack { get; set; }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            base.OnMeasureItem(e);
            Size taille = TextRenderer.MeasureText(Text, SystemFonts.MenuFont);
            // The width adds 40 pixels to the text for the 24-pixel icon margin plus padding, and
            // the height is at least 22. Example: text measuring 100 by 15 gives an item of 140 by
            // 22.
            e.ItemWidth = taille.Width + 40;
            e.ItemHeight = Math.Max(taille.Height + 6, 22);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            bool choisi = (e.State & DrawItemState.Selected) != 0;
            e.Graphics.FillRectangle(choisi ? SystemBrushes.Highlight : SystemBrushes.Menu, e.Bounds);
            // The icon is drawn at 16 by 16, two pixels from the left and centred vertically,
            // inside the margin reserved before the text.
            if (Image != null)
                e.Graphics.DrawImage(Image, e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - 16) / 2, 16, 16);
            // Text colour is the highlight colour when selected, otherwise the menu text colour,
            // or grey when the item is disabled.
            TextRenderer.DrawText(e.Graphics, Text, SystemFonts.MenuFont, new Rectangle(e.Bounds.X + 24, e.Bounds.Y, e.Bounds.Width - 24, e.Bounds.Height),
                choisi ? SystemColors.HighlightText : Enabled ? SystemColors.MenuText : SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }
    }

    public class VContextMenu : ContextMenu
    {
        public Color ColorBar { get; set; }

        public ImageList IconMenu { get; set; }
    }

    /// <summary>
    /// Zone de texte ; TextInterieur est le texte d'aide affiché quand elle est vide
    /// </summary>
    public class VTextBox : TextBox
    {
        public bool ForceColor { get; set; }

        public bool SupportTransparency { get; set; }

        public string TextInterieur { get; set; }
    }

    /// <summary>
    /// Saisie numérique lue ou écrite en entier ou en réel
    /// </summary>
    public class VNumericUpDown : NumericUpDown
    {
        public int SelectionStart { get; set; }

        public int SelectionLength { get; set; }

        public int ValueInt
        {
            // Convert.ToInt32 rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
            get { return Convert.ToInt32(Value); }
            // A value outside Minimum..Maximum throws ArgumentOutOfRangeException, as
            // NumericUpDown.Value does.
            set { Value = value; }
        }

        public double ValueDouble
        {
            get { return Convert.ToDouble(Value); }
            // NaN or infinity can't become a decimal and throws OverflowException.
            set { Value = Convert.ToDecimal(value); }
        }
    }

    /// <summary>
    /// Liste déroulante dessinée avec les couleurs alternées des lignes
    /// </summary>
    public class VComboBox : ComboBox
    {
        public Color BackColor_ligne1 { get; set; } = SystemColors.Window;

        public Color BackColor_ligne2 { get; set; } = SystemColors.Window;

        public Color ForeColor_ligne1 { get; set; } = SystemColors.WindowText;

        public Color ForeColor_ligne2 { get; set; } = SystemColors.WindowText;

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // e.Index is -1 when there is no item to draw, for example with no selection.
            if (e.Index < 0)
                return;
            bool choisi = (e.State & DrawItemState.Selected) != 0;
            // Even indexes use the ligne1 colours and odd ones the ligne2 colours, so item 0 is
            // ligne1 and item 1 is ligne2. Selection overrides both. All four colours default to
            // the window colours, so the rows alternate only after they are changed.
            using (var fond = new SolidBrush(choisi ? SystemColors.Highlight : e.Index % 2 == 0 ? BackColor_ligne1 : BackColor_ligne2))
                e.Graphics.FillRectangle(fond, e.Bounds);
            TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds,
                choisi ? SystemColors.HighlightText : e.Index % 2 == 0 ? ForeColor_ligne1 : ForeColor_ligne2, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            // Called after the custom drawing, so DrawItem handlers can paint over it.
            base.OnDrawItem(e);
        }
    }

    /// <summary>
    /// Trait de séparation dégradé de ColorStart à ColorEnd (inversé par InverseColor)
    /// </summary>
    public class VSeparator : Control
    {
        public Color ColorStart { get; set; } = SystemColors.ControlDark;

        public Color ColorEnd { get; set; } = SystemColors.Control;

        public bool InverseColor { get; set; }

        public VSeparator()
        {
            // ResizeRedraw repaints the whole gradient on every resize, and double buffering
            // avoids flicker.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // LinearGradientBrush throws on an empty rectangle, hence the early return.
            if (Width <= 0 || Height <= 0)
                return;
            // An angle of 0 runs the gradient left to right for a wide separator, and 90 runs it
            // top to bottom for a tall one. A square separator counts as wide.
            using (var pinceau = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle,
                InverseColor ? ColorEnd : ColorStart, InverseColor ? ColorStart : ColorEnd, Width >= Height ? 0f : 90f))
                e.Graphics.FillRectangle(pinceau, ClientRectangle);
        }
    }

    /// <summary>
    /// Signale une saisie incorrecte : une bulle près du contrôle, qui prend le focus
    /// </summary>
    public class VCtrlHotSpot
    {
        public VCtrlHotSpot(Control Control, int NoMessage)
        {
            string texte;
            // Two message numbers have their own text; any other number gives the generic text.
            switch (NoMessage)
            {
                case 150994945:
                    texte = LoadResources.LoadPack.Translate("Cette information doit être renseignée");
                    break;
                case 150994984:
                    texte = LoadResources.LoadPack.Translate("La date ne peut pas être dans le futur");
                    break;
                default:
                    texte = LoadResources.LoadPack.Translate("Saisie incorrecte");
                    break;
            }
            // Focus is taken first. The balloon appears only if the control has a window handle
            // and is visible, just below its bottom-left corner, for 3000 ms.
            Control.Focus();
            if (Control.IsHandleCreated && Control.Visible)
                new ToolTip { IsBalloon = true, ToolTipTitle = LoadResources.LoadPack.Translate("Attention") }.Show(texte, Control, 0, Control.Height, 3000);
        }
    }
}
