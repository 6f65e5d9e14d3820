/*
 * Edits the filters of a FrontEndFilterComponent: a list of categories on the left and, for the
 * selected category, either a checked list of elements or a range editor with a mode and bounds.
 * Choosing a category runs AfficheElements, which loads rows from the category's Elements SQL
 * (column 0 is the key, column 1 the label) and checks each one the raw filter includes. User
 * edits go back to the component through Enregistre for checked lists and through EnregistrePlage
 * for ranges. The shared _Affichage flag is set while the control fills itself or writes to the
 * component, so the events this raises neither write back nor reload. A FiltreChange from the
 * component reloads the categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Filters.Data;
using Filters.Extractor;
using Npgsql;

namespace ExtractionWindow
{
    /// <summary>
    /// Éditeur d'un filtre d'extraction : à gauche les catégories de sa requête, à droite les éléments de la catégorie choisie,
    /// cochés quand le filtre les retient, ou pour une plage ("Date.", "Decimal.") son mode et ses bornes ;
    /// EvAffichageChanged signale un changement fait par l'utilisateur
    /// </summary>
    public class FiltersControl : UserControl
    {
        public event EventHandler EvAffichageChanged;

        private readonly ListBox _Categories = new ListBox { Dock = DockStyle.Left, Width = 160, IntegralHeight = false };
        private readonly CheckedListBox _Elements = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
        private readonly CheckBox _Tous = new CheckBox { Dock = DockStyle.Top, Text = LoadResources.LoadPack.Translate("Tous") };
        private readonly FlowLayoutPanel _Plage = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Visible = false };
        private readonly ComboBox _Mode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
        private readonly DateTimePicker _Debut = new DateTimePicker { Format = DateTimePickerFormat.Short };
        private readonly DateTimePicker _Fin = new DateTimePicker { Format = DateTimePickerFormat.Short };
        private readonly NumericUpDown _Minimum = new NumericUpDown { DecimalPlaces = 2, Minimum = -9999999, Maximum = 9999999 };
        private readonly NumericUpDown _Maximum = new NumericUpDown { DecimalPlaces = 2, Minimum = -9999999, Maximum = 9999999 };
        private readonly CheckBox _Exclure = new CheckBox { AutoSize = true, Text = LoadResources.LoadPack.Translate("Exclure cette période") };
        private FrontEndFilterComponent _ExtractComponent;
        /// <summary>
        /// True while the control fills its own widgets or writes to the component. Every handler
        /// checks it, so programmatic changes are not recorded as user edits, and a FiltreChange
        /// caused by the control's own writes does not rebuild the list under it.
        /// </summary>
        private bool _Affichage;

        public FiltersControl()
        {
            // All range editors share one handler. EnregistrePlage ignores the changes
            // AffichePlage makes, because _Affichage is set at that time.
            _Plage.Controls.AddRange(new Control[] { _Mode, _Debut, _Fin, _Minimum, _Maximum, _Exclure });
            EventHandler plage = delegate { EnregistrePlage(); };
            _Mode.SelectedIndexChanged += plage;
            _Debut.ValueChanged += plage;
            _Fin.ValueChanged += plage;
            _Minimum.ValueChanged += plage;
            _Maximum.ValueChanged += plage;
            _Exclure.CheckedChanged += plage;
            Controls.Add(_Plage);
            Controls.Add(_Elements);
            Controls.Add(_Tous);
            Controls.Add(_Categories);
            _Categories.SelectedIndexChanged += delegate { AfficheElements(); };
            // ItemCheck fires before the item's state changes, so Enregistre is posted with
            // BeginInvoke and reads CheckedItems after the change. Without a window handle nothing
            // is posted and the click is not recorded.
            _Elements.ItemCheck += delegate
            {
                if (!_Affichage && IsHandleCreated)
                    BeginInvoke(new MethodInvoker(Enregistre));
            };
            // Check all or uncheck all. _Affichage stops each SetItemChecked from posting its own
            // Enregistre, and a single Enregistre then records the whole list. The same flag makes
            // the handler return when Enregistre or AfficheElements updates _Tous.Checked.
            _Tous.CheckedChanged += delegate
            {
                if (_Affichage)
                    return;
                _Affichage = true;
                for (int i = 0; i < _Elements.Items.Count; i++)
                    _Elements.SetItemChecked(i, _Tous.Checked);
                _Affichage = false;
                Enregistre();
            };
        }

        public FrontEndFilterComponent ExtractComponent
        {
            get { return _ExtractComponent; }
            // Moves the FiltreChange subscription from the old component to the new one, so a
            // replaced component no longer refreshes this control, then reloads the categories.
            set
            {
                if (_ExtractComponent != null)
                    _ExtractComponent.FiltreChange -= ExtractComponent_FiltreChange;
                _ExtractComponent = value;
                if (_ExtractComponent != null)
                    _ExtractComponent.FiltreChange += ExtractComponent_FiltreChange;
                AfficheCategories();
            }
        }

        private void ExtractComponent_FiltreChange(object sender, EventArgs e)
        {
            if (!_Affichage)
                AfficheCategories();
        }

        private void AfficheCategories()
        {
            // The previous selection is looked up by reference in the new list. Categories come
            // from the shared CategorieFiltre.Toutes array, so the same instance is found again.
            // If it is gone, IndexOf gives -1 and Math.Max selects the first category.
            var choix = _Categories.SelectedItem as CategorieFiltre;
            _Categories.Items.Clear();
            if (_ExtractComponent != null)
                _Categories.Items.AddRange(_ExtractComponent.Categories.ToArray());
            if (_Categories.Items.Count > 0)
                _Categories.SelectedIndex = choix == null ? 0 : Math.Max(0, _Categories.Items.IndexOf(choix));
            else
                AfficheElements();
        }

        private void AfficheElements()
        {
            _Affichage = true;
            try
            {
                _Elements.Items.Clear();
                var categorie = _Categories.SelectedItem as CategorieFiltre;
                // A category with null Elements ("Date." or "Decimal.") is edited as a range, not
                // as a list.
                bool plage = categorie != null && categorie.Elements == null;
                _Plage.Visible = plage;
                _Elements.Visible = _Tous.Visible = !plage;
                if (plage)
                    AffichePlage(categorie);
                // Nothing is read when there is no category, for a range, or when there is no
                // replicator. In those cases _Tous keeps its previous state.
                if (categorie == null || plage || LienSGBDM.SGBDM.Replicateur == null)
                    return;
                // A null filter means the category is not filtered, so every element is shown
                // checked.
                Filters.Extractor.Filter filtre = _ExtractComponent.GetRawFilter(categorie.Id);
                using (var cnx = new NpgsqlConnection(LienSGBDM.SGBDM.ListeConnexions))
                {
                    cnx.Open();
                    using (var reader = new NpgsqlCommand(categorie.Elements, cnx).ExecuteReader())
                        while (reader.Read())
                        {
                            var element = new KeyValuePair<string, string>(Convert.ToString(reader.GetValue(0)), Convert.ToString(reader.GetValue(1)));
                            // Example: with a filter that includes key "3" only, the rows
                            // ("3","A") and ("5","B") give A checked and B unchecked.
                            _Elements.SetItemChecked(_Elements.Items.Add(new Element(element)), filtre == null || filtre[element.Key] == Filters.Extractor.Filter.FilterMode.Inclusion);
                        }
                }
                // With no rows, 0 == 0 checks _Tous. Its handler returns at once because
                // _Affichage is still true.
                _Tous.Checked = _Elements.CheckedItems.Count == _Elements.Items.Count;
            }
            finally
            {
                _Affichage = false;
            }
        }

        /// <summary>
        /// Reporte les éléments cochés dans le filtre de la catégorie : aucun filtre si tous le sont
        /// </summary>
        private void Enregistre()
        {
            var categorie = _Categories.SelectedItem as CategorieFiltre;
            if (categorie == null)
                return;
            // _Affichage is set during the writes so that any FiltreChange they raise does not
            // reload the list being edited.
            _Affichage = true;
            try
            {
                // When everything is checked the filter is removed. Otherwise the filter is
                // rebuilt from nothing: ExcludeAll, then Include for each checked key. Example: 3
                // elements with keys 1 and 4 checked give ExcludeAll then Include(1) and
                // Include(4). An empty list counts as all checked.
                if (_Elements.CheckedItems.Count == _Elements.Items.Count)
                    _ExtractComponent.IncludeAll(categorie.Id);
                else
                {
                    _ExtractComponent.ExcludeAll(categorie.Id);
                    foreach (Element element in _Elements.CheckedItems)
                        _ExtractComponent.Include(categorie.Id, element.Valeur.Key);
                }
                _Tous.Checked = _Elements.CheckedItems.Count == _Elements.Items.Count;
            }
            finally
            {
                _Affichage = false;
            }
            // Raised after the flag is reset, so listeners see the component already updated.
            EvAffichageChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Affiche le mode et les bornes du filtre de la plage (aucun filtre s'il n'y en a pas)
        /// </summary>
        private void AffichePlage(CategorieFiltre Categorie)
        {
            Filter filtre = _ExtractComponent.GetRawFilter(Categorie.Id);
            bool date = Categorie.Id.StartsWith("Date.");
            _Mode.Items.Clear();
            // The combo items follow the enum's declaration order. The selected index is the enum
            // value cast to int, so position i stands for enum value i.
            foreach (Enum mode in Enum.GetValues(date ? typeof(FilterDateData) : typeof(FilterNumData)))
                _Mode.Items.Add(LoadResources.LoadPack.Translate(TemplateObjet.EnumDescription.ReturnDescription(mode)));
            _Debut.Visible = _Fin.Visible = _Exclure.Visible = date;
            _Minimum.Visible = _Maximum.Visible = !date;
            // Both a date and a decimal default are always built, so every editor gets a value
            // even when it is hidden. With no DateFilter, the start date defaults to today.
            DateComplexe periode = (filtre as DateFilter ?? new DateFilter { Date = { DatePersoDebut = DateTime.Today } }).Date;
            DecimalFilter nombre = filtre as DecimalFilter ?? new DecimalFilter();
            _Mode.SelectedIndex = date ? (int)periode.Mode : (int)nombre.Mode;
            _Debut.Value = periode.DatePersoDebut;
            _Fin.Value = periode.DatePersoFin;
            _Exclure.Checked = periode.ModeInterpretation == Filter.FilterMode.FILTER_EXCLUDE;
            _Minimum.Value = nombre.Minimum;
            _Maximum.Value = nombre.Maximum;
        }

        /// <summary>
        /// Reporte le mode et les bornes choisis dans le filtre de la plage : aucun filtre pour le premier mode (Aucun filtre)
        /// </summary>
        private void EnregistrePlage()
        {
            var categorie = _Categories.SelectedItem as CategorieFiltre;
            // Ignores changes made while displaying, with no category, or while the combo is empty
            // (for example during _Mode.Items.Clear in AffichePlage).
            if (_Affichage || categorie == null || _Mode.SelectedIndex < 0)
                return;
            _Affichage = true;
            try
            {
                // Index 0 is the "no filter" mode, so the category filter is removed rather than
                // stored with that mode.
                if (_Mode.SelectedIndex == 0)
                    _ExtractComponent.IncludeAll(categorie.Id);
                else
                {
                    // The type of the filter the component returns decides which editors are read.
                    // The combo index is cast back to the same enum that filled it.
                    Filter filtre = _ExtractComponent.GetOrCreateFilter(categorie.Id);
                    if (filtre is DateFilter date)
                    {
                        date.Date.Mode = (FilterDateData)_Mode.SelectedIndex;
                        // .Date drops the time part kept by the pickers.
                        date.Date.DatePersoDebut = _Debut.Value.Date;
                        date.Date.DatePersoFin = _Fin.Value.Date;
                        date.Date.ModeInterpretation = _Exclure.Checked ? Filter.FilterMode.FILTER_EXCLUDE : Filter.FilterMode.Inclusion;
                    }
                    else if (filtre is DecimalFilter nombre)
                    {
                        nombre.Mode = (FilterNumData)_Mode.SelectedIndex;
                        nombre.Minimum = _Minimum.Value;
                        nombre.Maximum = _Maximum.Value;
                    }
                    _ExtractComponent.Invalidate();
                }
            }
            finally
            {
                _Affichage = false;
            }
            EvAffichageChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pairs a row's key with its label. ToString supplies the label shown in the
        /// CheckedListBox, and Enregistre uses Valeur.Key for the filter.
        /// </summary>
        private class Element
        {
            public readonly KeyValuePair<string, string> Valeur;

            public Element(KeyValuePair<string, string> Valeur)
            {
                this.Valeur = Valeur;
            }

            public override string ToString()
            {
                return Valeur.Value;
            }
        }
    }
}
