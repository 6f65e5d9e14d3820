/*
 * BListViewModule is one cell, BListViewItem is a row of cells with tree links, and
 * BListViewItemCollection stores the rows in one flat list in tree order. A child is inserted
 * after its parent and all of the parent's existing descendants, and Niveau records its depth.
 */
using System.Collections;
using System.Collections.Generic;

namespace Listes
{
    /// <summary>
    /// Cellule d'une ligne : sa donnée brute, son style d'apparence et son objet associé
    /// </summary>
    public class BListViewModule
    {
        public object donnee;
        public int Apparence;
        public object Tag;

        public BListViewModule()
        {
        }

        public BListViewModule(object donnee)
        {
            this.donnee = donnee;
        }
    }

    /// <summary>
    /// Ligne d'une liste : une cellule par colonne
    /// </summary>
    public class BListViewItem
    {
        public BListViewModule[] data;
        public object Tag;

        internal BListViewItem Parent;
        internal int Niveau;
        internal object Reference;
        internal object[] CustomData;

        /// <summary>
        /// The array starts with null entries, which the other constructor replaces with empty
        /// cells.
        /// </summary>
        public BListViewItem(int NbColonnes)
            : this(new BListViewModule[NbColonnes])
        {
        }

        public BListViewItem(params BListViewModule[] Modules)
        {
            data = Modules;
            // Every cell is made non-null, so callers can set data[i].donnee directly.
            for (int i = 0; i < data.Length; i++)
                if (data[i] == null)
                    data[i] = new BListViewModule();
        }
    }

    /// <summary>
    /// Lignes d'une liste, dans l'ordre de l'arbre : un enfant suit son parent et les autres enfants de celui-ci
    /// </summary>
    public class BListViewItemCollection : IEnumerable<BListViewItem>
    {
        private readonly List<BListViewItem> _Items = new List<BListViewItem>();
        private readonly BListView _Liste;

        internal BListViewItemCollection(BListView Liste)
        {
            _Liste = Liste;
        }

        public BListViewItem this[int index]
        {
            get { return _Items[index]; }
        }

        public int Count
        {
            get { return _Items.Count; }
        }

        /// <summary>
        /// This is the same flat list, already in tree order.
        /// </summary>
        public IEnumerable<BListViewItem> ListTree
        {
            get { return _Items; }
        }

        public int Add(BListViewItem Item)
        {
            return AddTree(Item, null);
        }

        public int AddTree(BListViewItem Item, BListViewItem Parent)
        {
            // A row without a parent is appended at level 0.
            int index = _Items.Count;
            Item.Parent = Parent;
            Item.Niveau = 0;
            if (Parent != null)
            {
                Item.Niveau = Parent.Niveau + 1;
                index = _Items.IndexOf(Parent) + 1;
                // Rows deeper than or as deep as the new child belong to earlier siblings'
                // subtrees and are skipped. Example: parent at index 2, level 0; rows 3 (level 1),
                // 4 (level 2) and 5 (level 0). A level-1 child is inserted at 5.
                while (index < _Items.Count && _Items[index].Niveau >= Item.Niveau)
                    index++;
            }
            _Items.Insert(index, Item);
            _Liste?.DemandeRafraichir();
            // The returned index can be in the middle of the list, and later rows shift down by
            // one.
            return index;
        }

        public int IndexOf(BListViewItem Item)
        {
            return _Items.IndexOf(Item);
        }

        public void Clear()
        {
            _Items.Clear();
            _Liste?.DemandeRafraichir();
        }

        public IEnumerator<BListViewItem> GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
