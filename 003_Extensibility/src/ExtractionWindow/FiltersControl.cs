using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Npgsql;

namespace ExtractionWindow
{
    /// <summary>
    /// Éditeur d'un filtre d'extraction : à gauche les catégories de sa requête, à droite les éléments de la catégorie choisie,
    /// cochés quand le filtre les retient ; EvAffichageChanged signale un changement fait par l'utilisateur
    /// </summary>
    public class FiltersControl : UserControl
    {
        public event EventHandler EvAffichageChanged;

        private readonly ListBox _Categories = new ListBox { Dock = DockStyle.Left, Width = 160, IntegralHeight = false };
        private readonly CheckedListBox _Elements = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
        private readonly CheckBox _Tous = new CheckBox { Dock = DockStyle.Top, Text = LoadResources.LoadPack.Translate("Tous") };
        private FrontEndFilterComponent _ExtractComponent;
        private bool _Affichage;

        public FiltersControl()
        {
            Controls.Add(_Elements);
            Controls.Add(_Tous);
            Controls.Add(_Categories);
            _Categories.SelectedIndexChanged += delegate { AfficheElements(); };
            _Elements.ItemCheck += delegate
            {
                if (!_Affichage && IsHandleCreated)
                    BeginInvoke(new MethodInvoker(Enregistre));
            };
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
                if (categorie == null || LienSGBDM.SGBDM.Replicateur == null)
                    return;
                Filters.Extractor.Filter filtre = _ExtractComponent.GetRawFilter(categorie.Id);
                using (var cnx = new NpgsqlConnection(LienSGBDM.SGBDM.ListeConnexions))
                {
                    cnx.Open();
                    using (var reader = new NpgsqlCommand(categorie.Elements, cnx).ExecuteReader())
                        while (reader.Read())
                        {
                            var element = new KeyValuePair<string, string>(Convert.ToString(reader.GetValue(0)), Convert.ToString(reader.GetValue(1)));
                            _Elements.Items.Add(new Element(element), filtre == null || filtre[element.Key] == Filters.Extractor.Filter.FilterMode.Inclusion);
                        }
                }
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
            _Affichage = true;
            try
            {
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
            EvAffichageChanged?.Invoke(this, EventArgs.Empty);
        }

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
