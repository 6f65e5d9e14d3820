/*
 * Declares the delegates and argument types of list events: the references of chosen rows with
 * their requested quarantine states, an item collection, and the cell being edited with a Valide
 * flag. BStyle is a component that groups appearance settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Listes
{
    public delegate void EventData(object sender, BrowseEventDataArgs e);

    public delegate void EventBrowse(object sender, EventBrowseArgs e);

    /// <summary>
    /// Lignes choisies d'une liste : leurs références et leur état de quarantaine demandé
    /// </summary>
    public class BrowseEventDataArgs : EventArgs
    {
        /// <summary>
        /// Both arrays start empty, so reading Length on a new instance does not throw.
        /// </summary>
        public object[] ChampsDeSelection = new object[0];
        public object[] Quarantaines = new object[0];
    }

    public class EventBrowseArgs : EventArgs
    {
        public BListViewItemCollection Items;
    }

    /// <summary>
    /// Cellule en cours de saisie ; Valide accepte ou refuse l'étape
    /// </summary>
    public class EventArgsEdit : EventArgs
    {
        public int Ligne;
        public int Colonne;
        /// <summary>
        /// Valide starts false, like any bool field, until a handler sets it.
        /// </summary>
        public bool Valide;
    }

    public class BStyle : Component
    {
        public Color BackColor { get; set; }
        public AnchorStyles Bordure { get; set; }
        public Color CadreColor { get; set; }
        public bool EcritureStyleDefaut { get; set; }
        public bool FixFont { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public Image IconPackImg { get; set; }
        public int IconSize { get; set; }
        public Color SelectBackColor { get; set; }
        public Font SelectFont { get; set; }
        public Color SelectForeColor { get; set; }
    }
}
