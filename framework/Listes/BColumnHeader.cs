/*
 * BColumnHeader describes one list column and turns a cell's raw value into display text. It uses
 * procStyle if set, otherwise Format by value type and FormatChamp flags, and then applies the
 * casing flags. Changing NonVisible asks the owning list to refresh. BColumnHeaderCollection holds
 * the columns of one BListView; it sets each added column's ListView and requests a refresh on Add
 * and Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using RepCommon;

namespace Listes
{
    /// <summary>
    /// Colonne d'une liste : son entête et la présentation de ses cellules (procStyle, sinon FormatChamp)
    /// </summary>
    public class BColumnHeader : Component
    {
        public string Text { get; set; } = "";
        public int Width { get; set; } = 60;
        public ContentAlignment ColAlign { get; set; } = ContentAlignment.MiddleLeft;
        public ContentAlignment TextAlign { get; set; } = ContentAlignment.MiddleLeft;
        public Font ColFont { get; set; }
        public Color ColForeColor { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public Font SFont { get; set; }
        public Image IconPackImg { get; set; }
        public Rectangle MargeColumn { get; set; }
        public BListView ListView { get; set; }
        public ColumnCasing FormatChamp { get; set; }
        public ProcedureFormatage.PTransform procStyle { get; set; }
        public bool ColonneEdit { get; set; }
        public object Tag { get; set; }

        private bool _NonVisible;

        public bool NonVisible
        {
            get { return _NonVisible; }
            set
            {
                _NonVisible = value;
                ListView?.DemandeRafraichir();
            }
        }

        public void Cacher()
        {
            NonVisible = true;
        }

        public void Montrer()
        {
            NonVisible = false;
        }

        /// <summary>
        /// Texte affiché d'une cellule de la colonne
        /// </summary>
        public string Texte(object donnee)
        {
            // procStyle receives the current user's parameters, null, and the cell as an array; a
            // non-array value is wrapped in a one-element array.
            string texte = procStyle != null
                ? procStyle(Parametre.CurrentUser.Params, null, donnee as object[] ?? new object[] { donnee })
                : Format(donnee);
            // Returning early on empty text means First never indexes an empty string.
            if (string.IsNullOrEmpty(texte))
                return "";
            // Flags apply in order: with WordFirst, "jean dupont" becomes "Jean Dupont". Splitting
            // on single spaces keeps empty pieces, so double spaces survive.
            if ((FormatChamp & ColumnCasing.UpperCase) != 0)
                texte = texte.ToUpper();
            if ((FormatChamp & ColumnCasing.WordFirst) != 0)
                texte = string.Join(" ", texte.Split(' ').Select(m => m.Length > 0 ? char.ToUpper(m[0]) + m.Substring(1) : m));
            if ((FormatChamp & ColumnCasing.First) != 0)
                texte = char.ToUpper(texte[0]) + texte.Substring(1);
            return texte;
        }

        private string Format(object donnee)
        {
            if (donnee == null || donnee is DBNull)
                return "";
            // Each element is formatted recursively and empty results are dropped: {"12", null,
            // "rue"} gives "12 rue".
            if (donnee is object[] valeurs)
                return string.Join(" ", valeurs.Select(Format).Where(v => v != ""));
            // The date_jjmmyyyy flag forces day/month/year; otherwise the current culture's short
            // date is used.
            if (donnee is DateTime date)
                return (FormatChamp & ColumnCasing.date_jjmmyyyy) != 0 ? date.ToString("dd/MM/yyyy") : date.ToShortDateString();
            // Strings and booleans are checked before the numeric flags, so those flags never
            // apply to them.
            if (donnee is string || donnee is bool)
                return Convert.ToString(donnee);
            // "#,##0.##" drops trailing zeros: 3.00 gives "3" and 1234.5 gives 1234.5 with the
            // culture's grouping separator.
            if ((FormatChamp & (ColumnCasing.Quantite | ColumnCasing.nombre)) != 0)
                return Convert.ToDecimal(donnee).ToString("#,##0.##", CultureInfo.CurrentCulture);
            // N2 always shows two decimals: 3 gives "3.00".
            if ((FormatChamp & (ColumnCasing.Devise | ColumnCasing.monnaie | ColumnCasing.decimaux)) != 0)
                return Convert.ToDecimal(donnee).ToString("N2", CultureInfo.CurrentCulture);
            return Convert.ToString(donnee, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Colonnes d'une liste, visibles ou non
    /// </summary>
    public class BColumnHeaderCollection : IEnumerable<BColumnHeader>
    {
        private readonly List<BColumnHeader> _Colonnes = new List<BColumnHeader>();
        private readonly BListView _Liste;

        internal BColumnHeaderCollection(BListView Liste)
        {
            _Liste = Liste;
        }

        public BColumnHeader this[int index]
        {
            get { return _Colonnes[index]; }
        }

        public int Count
        {
            get { return _Colonnes.Count; }
        }

        /// <summary>
        /// The return value is the new column's position, Count - 1.
        /// </summary>
        public int Add(BColumnHeader Colonne)
        {
            Colonne.ListView = _Liste;
            _Colonnes.Add(Colonne);
            _Liste.DemandeRafraichir();
            return _Colonnes.Count - 1;
        }

        public void AddRange(BColumnHeader[] Colonnes)
        {
            foreach (BColumnHeader colonne in Colonnes)
                Add(colonne);
        }

        public int IndexOf(BColumnHeader Colonne)
        {
            return _Colonnes.IndexOf(Colonne);
        }

        public void Clear()
        {
            _Colonnes.Clear();
            _Liste.DemandeRafraichir();
        }

        public IEnumerator<BColumnHeader> GetEnumerator()
        {
            return _Colonnes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
