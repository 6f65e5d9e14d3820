/*
 * Shows rows kept in its own Columns and Items collections through a detail-view ListView,
 * rebuilding the native columns and rows in Rafraichir. Rebuilds are deferred while a BeginUpdate
 * is open and merged through DemandeRafraichir into one posted call. The selected row lives in
 * _Selected and is copied both ways with the native selection, with _Affichage muting the events
 * that its own changes cause. Clicking an editable cell or pressing F2 places the last
 * ControlSaisie over the cell. FinSaisie writes the value back, lets ValideEdit refuse it,
 * rebuilds and opens the row's next editable cell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Listes
{
    /// <summary>
    /// Liste en colonnes : ses lignes (en arbre) s'affichent dans une ListView en détail,
    /// les colonnes ColonneEdit se saisissent avec le dernier des ControlSaisies
    /// </summary>
    public class BListView : ListView
    {
        /// <summary>
        /// Shared by CanEditLine, SelectEdit and ValideEdit; a handler refuses by setting e.Valide
        /// to false.
        /// </summary>
        public delegate void PEdit(object sender, EventArgsEdit e);

        public delegate void PSelectedIndexChanged(object sender, EventArgs e);

        /// <summary>
        /// Hides the base event; it is raised by the Selected setter even when the value is
        /// unchanged, and on user selection only when the index changes.
        /// </summary>
        public new event PSelectedIndexChanged SelectedIndexChanged;

        /// <summary>
        /// Raised before the editor receives the cell value; refusing leaves no editor open.
        /// </summary>
        public event PEdit CanEditLine;

        /// <summary>
        /// Raised after the editor's Donnee is set, so a handler can adjust it or still refuse.
        /// </summary>
        public event PEdit SelectEdit;

        /// <summary>
        /// Raised after the new value is written to the cell; refusing restores the old value and
        /// keeps the editor open.
        /// </summary>
        public event PEdit ValideEdit;

        /// <summary>
        /// The native base.Columns are rebuilt from these only in Rafraichir.
        /// </summary>
        public new BColumnHeaderCollection Columns { get; }

        public new BListViewItemCollection Items { get; }

        /// <summary>
        /// DebutSaisie always uses the last element, so the list must keep at least one editor.
        /// </summary>
        public List<ControlSaisie> ControlSaisies { get; } = new List<ControlSaisie> { new ControlSaisie() };

        #region Présentation
        public bool ActiveLecture { get; set; }
        /// <summary>
        /// Even rows (0, 2, ...) use the ligne1 colours and odd rows the ligne2 colours; a column's
        /// ColForeColor overrides the foreground.
        /// </summary>
        public Color BackColor_ligne1 { get; set; } = SystemColors.Window;
        public Color BackColor_ligne2 { get; set; } = SystemColors.Window;
        public Color ForeColor_ligne1 { get; set; } = SystemColors.WindowText;
        public Color ForeColor_ligne2 { get; set; } = SystemColors.WindowText;
        public Color ColorDisable { get; set; }
        public Color ColorFondTotal { get; set; }
        public Color ColorPreSelectFond { get; set; }
        public Color ColorSelectContour { get; set; }
        public Color ColorSelectFond { get; set; }
        public Color ColorTotal { get; set; }
        public bool EnteteTreeView { get; set; }
        public bool FenetrePop { get; set; }
        public bool MenuSauve { get; set; }
        public bool Metro { get; set; }
        public bool SaisieBox { get; set; }
        public bool SauveBrowseList { get; set; }
        public bool SauveColList { get; set; }
        public int SelectNiveauTree { get; set; }
        public int TailleHeader { get; set; }
        public int TailleSupHeader { get; set; }
        public int Tailleligne { get; set; }
        public string TypeFormSaisie { get; set; }
        /// <summary>
        /// Column whose text is indented by row level; when null, column 0 of Columns is used.
        /// </summary>
        public BColumnHeader TreeColumn { get; set; }

        /// <summary>
        /// An empty colour turns grid lines off, and any other colour turns them on.
        /// </summary>
        public Color ColorGrille
        {
            get { return _ColorGrille; }
            set
            {
                _ColorGrille = value;
                GridLines = !value.IsEmpty;
            }
        }
        private Color _ColorGrille;

        public bool HeaderCliquable
        {
            get { return HeaderStyle == ColumnHeaderStyle.Clickable; }
            set { HeaderStyle = value ? ColumnHeaderStyle.Clickable : ColumnHeaderStyle.Nonclickable; }
        }
        #endregion

        /// <summary>
        /// Index into Items, with -1 for none; it also indexes the native rows, because Rafraichir
        /// adds one native row per item in the same order.
        /// </summary>
        private int _Selected = -1;
        /// <summary>
        /// Nesting depth of BeginUpdate calls.
        /// </summary>
        private int _Maj;
        /// <summary>
        /// Set while a rebuild is still owed.
        /// </summary>
        private bool _ARafraichir;
        /// <summary>
        /// True while this code changes the native display, so the selection and width handlers
        /// ignore the events it causes.
        /// </summary>
        private bool _Affichage;
        /// <summary>
        /// Visible columns in native column order; maps a native column index back to its
        /// BColumnHeader.
        /// </summary>
        private readonly List<BColumnHeader> _Affichees = new List<BColumnHeader>();
        private ControlSaisie _Editeur;
        /// <summary>
        /// Row and Columns index (hidden columns counted) of the cell being edited.
        /// </summary>
        private int _LigneEdit, _ColEdit;

        /// <summary>
        /// Columns index of the last clicked or edited cell, and the starting column for F2.
        /// </summary>
        public int ColSelect { get; set; }

        public BListView()
        {
            Columns = new BColumnHeaderCollection(this);
            Items = new BListViewItemCollection(this);
            View = View.Details;
            FullRowSelect = true;
            // Keeps the selected row highlighted while the cell editor has the focus.
            HideSelection = false;
            MultiSelect = false;
        }

        /// <summary>
        /// Ligne choisie (-1 : aucune) ; la changer signale SelectedIndexChanged
        /// </summary>
        public int Selected
        {
            get { return _Selected; }
            set
            {
                // Not range-checked: an out-of-range value clears the native selection.
                _Selected = value;
                // A pending rebuild also applies the selection, so one pass is enough.
                if (_ARafraichir)
                    Rafraichir();
                else
                    AppliqueSelection();
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool SelectValide()
        {
            return _Selected >= 0 && _Selected < Items.Count;
        }

        /// <summary>
        /// Lignes choisies, la ligne Selected en premier
        /// </summary>
        protected IEnumerable<int> LignesChoisies()
        {
            if (!SelectValide())
                return new int[0];
            // The filter drops native indices beyond Items, which can remain until the next
            // rebuild.
            return new[] { _Selected }.Concat(base.SelectedIndices.Cast<int>().Where(i => i != _Selected && i < Items.Count));
        }

        public new void BeginUpdate()
        {
            // Only counts and does not call the base BeginUpdate; Rafraichir wraps its own rebuild
            // in the base pair.
            _Maj++;
        }

        public new void EndUpdate()
        {
            // Extra calls at zero are ignored; for example, Begin, Begin, a change, End, End
            // rebuilds once, at the last End.
            if (_Maj > 0 && --_Maj == 0 && _ARafraichir)
                Rafraichir();
        }

        internal void DemandeRafraichir()
        {
            // Repeated requests merge into one posted rebuild; the posted call checks again
            // because EndUpdate or Rafraichir may have run, or a BeginUpdate may be open by then.
            if (_ARafraichir)
                return;
            _ARafraichir = true;
            // Without a handle or inside BeginUpdate, only the flag is set, and OnHandleCreated or
            // EndUpdate acts on it.
            if (_Maj == 0 && IsHandleCreated)
                BeginInvoke(new MethodInvoker(() => { if (_ARafraichir && _Maj == 0) Rafraichir(); }));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Rafraichir does nothing without a handle, so the first real build happens here.
            Rafraichir();
        }

        /// <summary>
        /// Reconstruit l'affichage à partir des colonnes et des lignes
        /// </summary>
        protected void Rafraichir()
        {
            // The open editor's position and row would be stale after the rebuild.
            AnnuleSaisie();
            _ARafraichir = false;
            if (!IsHandleCreated)
            {
                _ARafraichir = true;
                return;
            }
            _Affichage = true;
            base.BeginUpdate();
            try
            {
                var visibles = Columns.Where(c => !c.NonVisible).ToList();
                // Native columns are recreated only when the set or order of visible columns
                // changes; text, width and alignment are copied on every rebuild.
                if (!visibles.SequenceEqual(_Affichees))
                {
                    base.Columns.Clear();
                    foreach (BColumnHeader colonne in visibles)
                        base.Columns.Add(new ColumnHeader());
                    _Affichees.Clear();
                    _Affichees.AddRange(visibles);
                }
                for (int i = 0; i < visibles.Count; i++)
                {
                    base.Columns[i].Text = visibles[i].Text;
                    base.Columns[i].Width = visibles[i].Width;
                    // Chosen by the suffix of the ColAlign name: a name ending in Right gives
                    // Right, one ending in Center gives Center, and anything else gives Left.
                    base.Columns[i].TextAlign = visibles[i].ColAlign.ToString().EndsWith("Right") ? HorizontalAlignment.Right
                        : visibles[i].ColAlign.ToString().EndsWith("Center") ? HorizontalAlignment.Center : HorizontalAlignment.Left;
                }
                // An index in Columns, hidden columns counted, compared with c below; a TreeColumn
                // that is absent from Columns gives -1, and then nothing is indented.
                int arbre = TreeColumn != null ? Columns.IndexOf(TreeColumn) : 0;
                var lignes = new ListViewItem[Items.Count];
                for (int l = 0; l < Items.Count; l++)
                {
                    BListViewItem item = Items[l];
                    // Without this, the per-cell colours and fonts set below would be ignored.
                    var ligne = new ListViewItem { UseItemStyleForSubItems = false };
                    for (int i = 0; i < visibles.Count; i++)
                    {
                        // Row data is stored by Columns index, not by visible position; a row
                        // shorter than c shows an empty cell.
                        int c = Columns.IndexOf(visibles[i]);
                        string texte = c < item.data.Length ? visibles[i].Texte(item.data[c].donnee) : "";
                        if (c == arbre && item.Niveau > 0)
                            texte = new string(' ', 4 * item.Niveau) + texte;
                        // A new ListViewItem already holds its first subitem, and the other cells
                        // are added.
                        var cellule = i == 0 ? ligne.SubItems[0] : ligne.SubItems.Add("");
                        cellule.Text = texte;
                        cellule.BackColor = l % 2 == 0 ? BackColor_ligne1 : BackColor_ligne2;
                        // For example, row 3 is odd, so it gets ForeColor_ligne2 unless the column
                        // sets its own colour.
                        cellule.ForeColor = visibles[i].ColForeColor.IsEmpty ? (l % 2 == 0 ? ForeColor_ligne1 : ForeColor_ligne2) : visibles[i].ColForeColor;
                        if (visibles[i].ColFont != null)
                            cellule.Font = visibles[i].ColFont;
                    }
                    lignes[l] = ligne;
                }
                base.Items.Clear();
                base.Items.AddRange(lignes);
                // Clearing the native rows dropped the selection, so it is applied again.
                AppliqueSelection();
            }
            finally
            {
                base.EndUpdate();
                _Affichage = false;
            }
        }

        private void AppliqueSelection()
        {
            // A native row count that differs from Items means a rebuild is owed, and that rebuild
            // applies the selection.
            if (!IsHandleCreated || base.Items.Count != Items.Count)
                return;
            // The previous value is restored because Rafraichir calls this while the flag is
            // already true.
            bool affichage = _Affichage;
            _Affichage = true;
            try
            {
                base.SelectedIndices.Clear();
                if (SelectValide())
                {
                    base.Items[_Selected].Selected = true;
                    base.Items[_Selected].Focused = true;
                    base.Items[_Selected].EnsureVisible();
                }
            }
            finally
            {
                _Affichage = affichage;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (_Affichage)
                return;
            // Takes the focused row if it is selected, otherwise the first selected row, and -1
            // when none is selected.
            int selected = base.SelectedIndices.Count > 0 ? (base.FocusedItem != null && base.FocusedItem.Selected ? base.FocusedItem.Index : base.SelectedIndices[0]) : -1;
            if (selected == _Selected)
                return;
            _Selected = selected;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            // A width changed by the user is copied back to the column so the next rebuild keeps
            // it; widths set by Rafraichir itself are ignored.
            if (!_Affichage && e.ColumnIndex < _Affichees.Count)
                _Affichees[e.ColumnIndex].Width = base.Columns[e.ColumnIndex].Width;
        }

        #region Saisie
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            ListViewHitTestInfo info = HitTest(e.Location);
            // Position of the clicked cell among the native columns, or -1 outside any cell.
            int visible = info.Item == null || info.SubItem == null ? -1 : info.Item.SubItems.IndexOf(info.SubItem);
            if (visible < 0 || visible >= _Affichees.Count)
                return;
            // Converts the native position into the Columns index used by the data and the editing
            // methods.
            int colonne = Columns.IndexOf(_Affichees[visible]);
            ColSelect = colonne;
            if (Columns[colonne].ColonneEdit)
                DebutSaisie(info.Item.Index, colonne);
        }

        /// <summary>
        /// Le focus donné à la liste passe à la cellule en cours de saisie (l'éditeur est posé sur le parent)
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // The editor sits on the parent, so the focus given to the list is passed on to it.
            _Editeur?.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.F2)
                EditPremiereCase();
        }

        /// <summary>
        /// Saisit la cellule (Selected, ColSelect), ou la suivante saisissable de la ligne
        /// </summary>
        public void EditPremiereCase()
        {
            // Brings the native rows up to date first, because DebutSaisie refuses when their
            // count differs from Items.
            if (_ARafraichir)
                Rafraichir();
            // For example, with ColSelect 2, where column 2 is not editable and column 3 is,
            // column 3 is opened; with Selected -1, every attempt fails.
            for (int c = Math.Max(0, ColSelect); c < Columns.Count; c++)
                if (DebutSaisie(_Selected, c))
                    return;
        }

        private bool DebutSaisie(int Ligne, int Colonne)
        {
            // Any open editor is closed first, even when the new cell is then refused.
            AnnuleSaisie();
            // Hidden columns are refused because they have no native cell to cover.
            if (Ligne < 0 || Ligne >= Items.Count || Colonne < 0 || Colonne >= Columns.Count || !Columns[Colonne].ColonneEdit || Columns[Colonne].NonVisible)
                return false;
            var e = new EventArgsEdit { Ligne = Ligne, Colonne = Colonne, Valide = true };
            CanEditLine?.Invoke(this, e);
            if (!e.Valide)
                return false;
            ControlSaisie editeur = ControlSaisies[ControlSaisies.Count - 1];
            // Gives null when the row has no data for this column.
            editeur.Donnee = Colonne < Items[Ligne].data.Length ? Items[Ligne].data[Colonne].donnee : null;
            SelectEdit?.Invoke(this, e);
            // The native rows must match Items so that the bounds read below belong to the right
            // row.
            if (!e.Valide || !IsHandleCreated || base.Items.Count != Items.Count)
                return false;
            int x = base.Items[Ligne].Bounds.X;
            // Adds the widths of the visible columns before the target; for example, widths 80 and
            // 120 before the third column give X + 200.
            for (int i = 0; _Affichees[i] != Columns[Colonne]; i++)
                x += _Affichees[i].Width;
            Rectangle cellule = base.Items[Ligne].Bounds;
            editeur.Liste = this;
            // posé sur le parent de la liste : Mono ne dessine pas les contrôles ajoutés à une ListView
            Control hote = Parent ?? this;
            // At least as tall as the editor, so the editor is never squeezed.
            Rectangle place = new Rectangle(x, cellule.Y, Columns[Colonne].Width, Math.Max(cellule.Height, editeur.Height));
            // Converts the list's client coordinates into those of the host through screen
            // coordinates.
            editeur.Bounds = hote == this ? place : hote.RectangleToClient(RectangleToScreen(place));
            // Added once, then reused by later edits.
            if (editeur.Parent != hote)
                hote.Controls.Add(editeur);
            _Editeur = editeur;
            _LigneEdit = Ligne;
            _ColEdit = Colonne;
            ColSelect = Colonne;
            editeur.Visible = true;
            editeur.BringToFront();
            editeur.Focus();
            return true;
        }

        /// <summary>
        /// Valide la saisie en cours (ValideEdit peut la refuser) et passe à la cellule suivante de la ligne, si Suivante
        /// </summary>
        public void FinSaisie(bool Suivante = true)
        {
            ControlSaisie editeur = _Editeur;
            // Editors that fail OnValidating stay open unchanged.
            if (editeur == null || !editeur.OnValidating())
                return;
            if (_ColEdit >= Items[_LigneEdit].data.Length)
                Items[_LigneEdit].data = new BListViewItem(Items[_LigneEdit].data.Concat(new BListViewModule[_ColEdit + 1 - Items[_LigneEdit].data.Length]).ToArray()).data;
            BListViewModule cellule = Items[_LigneEdit].data[_ColEdit];
            object avant = cellule.donnee;
            // Written before ValideEdit so that handlers see the new value in the row.
            cellule.donnee = editeur.Donnee;
            var e = new EventArgsEdit { Ligne = _LigneEdit, Colonne = _ColEdit, Valide = true };
            ValideEdit?.Invoke(this, e);
            if (!e.Valide)
            {
                cellule.donnee = avant;
                return;
            }
            AnnuleSaisie();
            Rafraichir();
            if (!Suivante)
                return;
            // The search reads e, so a ValideEdit handler that changes e.Colonne changes where the
            // search starts.
            for (int c = e.Colonne + 1; c < Columns.Count; c++)
                if (DebutSaisie(e.Ligne, c))
                    return;
            // No further editable cell on the row, so the focus goes back to the list, which no
            // longer redirects it because _Editeur is null.
            Focus();
        }

        public void AnnuleSaisie()
        {
            if (_Editeur == null)
                return;
            ControlSaisie editeur = _Editeur;
            // Cleared before hiding: hiding the focused editor can fire its OnLeave, and the
            // FinSaisie called there then returns at once.
            _Editeur = null;
            editeur.Visible = false;
        }
        #endregion
    }
}
