using System;
using System.ComponentModel;

namespace Filters
{
    /// <summary>
    /// Filtre d'extraction : un filtre par catégorie (XMLFilter) et le traitement des données en quarantaine ;
    /// FiltreChange signale chaque modification
    /// </summary>
    public class FilterComponent : Component
    {
        protected readonly Extractor.Filters _Filters = new Extractor.Filters();

        public event EventHandler FiltreChange;

        public Extractor.Filters.QuarantineState IncludeQuarantineDatas { get; set; }

        public bool RestrictQuarantines { get; set; }

        public FilterComponent()
        {
        }

        public FilterComponent(IContainer Container)
        {
            // Registers the component so it is disposed along with its container.
            Container.Add(this);
        }

        public string XMLFilter
        {
            get
            {
                // The quarantine choice is pushed into _Filters first, so it is written into the
                // XML.
                _Filters.QuarantineMethod = IncludeQuarantineDatas;
                return _Filters.ToXML();
            }
            set
            {
                // Null is read as an empty string. The quarantine choice is then taken back from
                // the loaded XML, and FiltreChange is raised.
                _Filters.LoadFromXML(value ?? "");
                IncludeQuarantineDatas = _Filters.QuarantineMethod;
                Invalidate();
            }
        }

        /// <summary>
        /// Filtre de la catégorie, null si elle n'est pas filtrée
        /// </summary>
        public Extractor.Filter GetRawFilter(string Category)
        {
            Extractor.Filter filtre;
            return _Filters.TryGetValue(Category, out filtre) ? filtre : null;
        }

        public Extractor.Filter GetOrCreateFilter(string Category)
        {
            return _Filters.GetOrCreateFilter(Category);
        }

        public void ExcludeAll(string Category)
        {
            _Filters.ExcludeAll(Category);
            Invalidate();
        }

        /// <summary>
        /// Retire le filtre de la catégorie : tous ses éléments sont pris
        /// </summary>
        public void IncludeAll(string Category)
        {
            // Without a filter, every element of the category is taken.
            _Filters.Remove(Category);
            Invalidate();
        }

        public void Include(string Category, string Id)
        {
            // The filter is created on the first inclusion. An existing filter keeps its other
            // entries.
            if (!_Filters.ContainsKey(Category))
                _Filters.CreateFilter(Category);
            _Filters[Category][Id] = Extractor.Filter.FilterMode.Inclusion;
            Invalidate();
        }

        public void Invalidate()
        {
            // Nothing happens when there are no subscribers.
            FiltreChange?.Invoke(this, EventArgs.Empty);
        }
    }
}
