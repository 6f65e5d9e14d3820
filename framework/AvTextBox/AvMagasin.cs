/*
 * Store picker made of a drop-down list of the stores from ListeMagasins beside an "all" checkbox.
 * Ticking the box disables the drop-down. A change to the box and a selection committed by the
 * user both raise DataChanged. Choix is the selected store number and Checked is the state of the
 * box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AvControl.Templates;

namespace AvTextBox
{
    /// <summary>
    /// Choix d'un magasin ou de tous (Checked)
    /// </summary>
    public class AvMagasin : AvTemplate
    {
        private readonly CheckBox _Tous = new CheckBox { Dock = DockStyle.Left, AutoSize = true, Text = LoadResources.LoadPack.Translate("Tous") };
        /// <summary>
        /// Binds to the KeyValuePair entries of ListeMagasins: the list shows the "code - nom"
        /// label, while SelectedValue is the store number.
        /// </summary>
        private readonly ComboBox _Magasins = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Value", ValueMember = "Key" };

        public AvMagasin()
        {
            Controls.Add(_Magasins);
            Controls.Add(_Tous);
            Height = _Magasins.Height;
            _Tous.CheckedChanged += delegate
            {
                _Magasins.Enabled = !_Tous.Checked;
                OnDataChanged();
            };
            // SelectionChangeCommitted fires only on a choice made by the user, so setting Choix
            // in code does not raise DataChanged.
            _Magasins.SelectionChangeCommitted += delegate { OnDataChanged(); };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
                _Magasins.DataSource = ListeMagasins();
        }

        public bool Checked
        {
            get { return _Tous.Checked; }
            set { _Tous.Checked = value; }
        }

        public string Choix
        {
            // Returns "" when no store is selected.
            get { return Convert.ToString(_Magasins.SelectedValue ?? ""); }
            set { _Magasins.SelectedValue = value; }
        }
    }
}
