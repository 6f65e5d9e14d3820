/*
 * Ties a list view to its create, modify and delete buttons: assigning a button through its
 * property moves the Click handler from the old button to the new one. GeneListe empties the items
 * and lets the ThreadStart delegate refill them and pick an item to select. Modifying runs from
 * the button, a double-click or Enter, and lets EventCanModif handlers veto before
 * EventModification. Deleting asks for confirmation before EventSuppression, and Sortie turns true
 * once the window handle is destroyed.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Listes
{
    /// <summary>
    /// Liste liée à ses boutons de création, modification et suppression ; ThreadStart la remplit
    /// </summary>
    public class ListeAvecBouton : BListView
    {
        /// <summary>
        /// The delegate fills ItemsList and may set SelectedItem by reference; GeneListe then
        /// selects that item.
        /// </summary>
        public delegate void PThreadStart(ref BListViewItem SelectedItem, BListViewItemCollection ItemsList);

        public delegate void EventCanModifEventHandler(ListeAvecBouton Source, EventCanModifEventArgs Args);

        public class EventCanModifEventArgs : EventArgs
        {
            public int Ligne;
            /// <summary>
            /// Starts true, so modification goes ahead unless a handler sets it to false.
            /// </summary>
            public bool CanModify = true;
        }

        public event EventData EventCreation;

        public event EventData EventModification;

        public event EventData EventSuppression;

        public event EventCanModifEventHandler EventCanModif;

        public PThreadStart ThreadStart;

        public Button BSelect { get; set; }

        public Button BClone { get; set; }

        /// <summary>
        /// Vrai quand la liste est fermée : un remplissage en cours s'arrête
        /// </summary>
        public bool Sortie { get; private set; }

        /// <summary>
        /// Backing fields let Lie unhook the button that was assigned before.
        /// </summary>
        private Button _BCreer, _BModifier, _BSupprimer;

        public Button BCreer
        {
            get { return _BCreer; }
            set { Lie(ref _BCreer, value, Creation); }
        }

        public Button BModifier
        {
            get { return _BModifier; }
            set { Lie(ref _BModifier, value, Modification); }
        }

        public Button BSupprimer
        {
            get { return _BSupprimer; }
            set { Lie(ref _BSupprimer, value, Suppression); }
        }

        /// <summary>
        /// Unhooking the old button first stops it from still firing Action. Assigning the same
        /// button twice leaves one subscription, and assigning null only detaches.
        /// </summary>
        private void Lie(ref Button Bouton, Button Nouveau, EventHandler Action)
        {
            if (Bouton != null)
                Bouton.Click -= Action;
            Bouton = Nouveau;
            if (Bouton != null)
                Bouton.Click += Action;
        }

        public virtual void GeneListe()
        {
            BListViewItem selection = null;
            BeginUpdate();
            try
            {
                Items.Clear();
                // selection stays null if no delegate is set or the delegate picks nothing.
                ThreadStart?.Invoke(ref selection, Items);
            }
            finally
            {
                // In finally so the control is not left frozen when the delegate throws.
                EndUpdate();
            }
            // IndexOf gives -1 if the delegate returned an item it did not put in Items.
            if (selection != null)
                Selected = Items.IndexOf(selection);
        }

        /// <summary>
        /// Données des lignes choisies, passées aux événements : leur référence (ou Tag, ou numéro)
        /// </summary>
        private BrowseEventDataArgs DonneesSelection()
        {
            // Materialized once so both arrays below come from the same rows.
            var lignes = LignesChoisies().ToArray();
            // Each row gives its Reference, else its Tag, else its row number; with rows 2 and 5
            // and neither set, this gives {2, 5}. Quarantaines gets one "1" per row, so both
            // arrays have the same length.
            return new BrowseEventDataArgs
            {
                ChampsDeSelection = lignes.Select(l => Items[l].Reference ?? Items[l].Tag ?? l).ToArray(),
                Quarantaines = lignes.Select(l => (object)"1").ToArray()
            };
        }

        private void Creation(object sender, EventArgs e)
        {
            // Creation sends empty args: no selection is involved.
            EventCreation?.Invoke(this, new BrowseEventDataArgs());
        }

        private void Modification(object sender, EventArgs e)
        {
            if (!SelectValide())
                return;
            var args = new EventCanModifEventArgs { Ligne = Selected };
            // With no subscriber, CanModify stays true and modification proceeds.
            EventCanModif?.Invoke(this, args);
            if (args.CanModify)
                EventModification?.Invoke(this, DonneesSelection());
        }

        private void Suppression(object sender, EventArgs e)
        {
            BrowseEventDataArgs args = DonneesSelection();
            // With nothing selected, no dialog is shown and no event is raised.
            if (args.ChampsDeSelection.Length == 0)
                return;
            // The dialog is owned by the containing form and shows the row count; only Yes raises
            // EventSuppression.
            if (MessageBox.Show(FindForm(), LoadResources.LoadPack.StringFormat("Supprimer les {0} élément(s) sélectionné(s) ?", args.ChampsDeSelection.Length),
                LoadResources.LoadPack.Translate("Suppression"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                EventSuppression?.Invoke(this, args);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Acts only when the modify button is assigned and enabled, as a click on it would.
            if (_BModifier != null && _BModifier.Enabled)
                Modification(this, e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter && _BModifier != null && _BModifier.Enabled)
                Modification(this, e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Set before the base call so fill code that checks Sortie sees the list closing.
            Sortie = true;
            base.OnHandleDestroyed(e);
        }
    }
}
