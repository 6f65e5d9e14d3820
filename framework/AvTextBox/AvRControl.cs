/*
 * Two list-cell editors built on ControlSaisie. Each passes its input control to the base
 * constructor and exposes it through a typed property. The numeric editor clamps values written to
 * Donnee into Minimum..Maximum and validates the typed text. The map editor selects by key among
 * the key/label pairs loaded through AvComboBoxMap.Values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Listes;
using VegaControl;

namespace AvTextBox
{
    /// <summary>
    /// Éditeur numérique d'une cellule de liste, borné par AvNumerique.Minimum et Maximum
    /// </summary>
    public class AvRControlNumerique : ControlSaisie
    {
        public AvRControlNumerique()
            : base(new VNumericUpDown())
        {
        }

        public VNumericUpDown AvNumerique
        {
            get { return (VNumericUpDown)Saisie; }
        }

        public override object Donnee
        {
            // Parses the displayed text, stores it in Value and returns it, so any typed edit is
            // committed. Text that is not a number throws FormatException.
            get { return AvNumerique.Value = decimal.Parse(AvNumerique.Text); }
            // Null is taken as 0, and the value is then clamped. With Minimum 0 and Maximum 100,
            // 150 becomes 100 and -5 becomes 0.
            set { AvNumerique.Value = Math.Min(AvNumerique.Maximum, Math.Max(AvNumerique.Minimum, Convert.ToDecimal(value ?? 0))); }
        }

        public override bool OnValidating()
        {
            decimal valeur;
            // False when the text is not a number or lies outside Minimum..Maximum.
            return decimal.TryParse(AvNumerique.Text, out valeur) && valeur >= AvNumerique.Minimum && valeur <= AvNumerique.Maximum;
        }
    }

    /// <summary>
    /// Éditeur d'une cellule de liste par choix dans une table de correspondance (clé, libellé) ; sa donnée est { clé }
    /// </summary>
    public class AvRControlComboBoxMap : ControlSaisie
    {
        public AvRControlComboBoxMap()
            : base(new AvComboBoxMap())
        {
        }

        public AvComboBoxMap AvComboBox
        {
            get { return (AvComboBoxMap)Saisie; }
        }

        public override object Donnee
        {
            // With nothing selected the result is { null }.
            get { return new object[] { (AvComboBox.SelectedItem as KeyValuePair<string, string>?)?.Key }; }
            set
            {
                // Accepts an array, whose first element is used, or a bare key. Keys are compared
                // as strings, so 5 matches "5". When no key matches, FindIndex gives -1 and the
                // selection is cleared.
                object cle = value is object[] valeurs ? valeurs.FirstOrDefault() : value;
                AvComboBox.SelectedIndex = AvComboBox.Items.Cast<KeyValuePair<string, string>>().ToList().FindIndex(v => v.Key == Convert.ToString(cle));
            }
        }
    }

    public class AvComboBoxMap : VComboBox
    {
        public AvComboBoxMap()
        {
            DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            DisplayMember = "Value";
        }

        /// <summary>
        /// Write-only. It replaces all items in the dictionary's enumeration order.
        /// </summary>
        public Dictionary<string, string> Values
        {
            set
            {
                Items.Clear();
                foreach (KeyValuePair<string, string> valeur in value)
                    Items.Add(valeur);
            }
        }
    }
}
