/*
 * Base filter of a category: a default mode plus per-item exceptions, turned into an SQL condition
 * on a field and saved as XML. CreateFilter picks a subclass from the category prefix, and
 * subclasses add their own data through EcrireDonnees and LireDonnees, which are called in the
 * middle of ToXML and at the end of LoadFromXML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using RepCommon;

namespace Filters.Extractor
{
    /// <summary>
    /// Filtre d'une catégorie : le mode par défaut et les éléments qui s'en écartent
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// Saved as their integer values in the XML; WithValue is the same value as Inclusion.
        /// </summary>
        public enum FilterMode
        {
            Inclusion = 0,
            FILTER_EXCLUDE = 1,
            WithValue = Inclusion,
        }

        public FilterMode DefaultMode = FilterMode.Inclusion;

        /// <summary>
        /// Items whose mode is set explicitly; any item missing here takes DefaultMode.
        /// </summary>
        public Dictionary<string, FilterMode> Datas = new Dictionary<string, FilterMode>();

        public Filter()
        {
        }

        /// <summary>
        /// Crée le filtre du type demandé par le préfixe de la catégorie
        /// </summary>
        public static Filter CreateFilter(string CategoryID)
        {
            // Any prefix not listed gives the plain item-list filter.
            if (CategoryID.StartsWith("DateP."))
                return new DateFilterPeriode();
            if (CategoryID.StartsWith("Date."))
                return new DateFilter();
            if (CategoryID.StartsWith("Heure."))
                return new TimeFilter();
            if (CategoryID.StartsWith("Decimal."))
                return new DecimalFilter();
            return new Filter();
        }

        public FilterMode this[string id]
        {
            get
            {
                FilterMode mode;
                return Datas.TryGetValue(id, out mode) ? mode : DefaultMode;
            }
            set { Datas[id] = value; }
        }

        /// <summary>
        /// Both ExcludeAll and IncludeAll clear Datas, so every item then takes the new default.
        /// </summary>
        public void ExcludeAll()
        {
            Datas.Clear();
            DefaultMode = FilterMode.FILTER_EXCLUDE;
        }

        public void IncludeAll()
        {
            Datas.Clear();
            DefaultMode = FilterMode.Inclusion;
        }

        /// <summary>
        /// Condition SQL du filtre sur le champ
        /// </summary>
        public virtual void CalculFiltreSQL(string champSQL, StringBuilder resultat)
        {
            // Only entries that differ from DefaultMode matter: with an Inclusion default and
            // Datas {A: FILTER_EXCLUDE, B: Inclusion}, ecarts is [A] and the result is field NOT
            // IN (list of A); with no such entry the condition is the constant true or false.
            List<string> ecarts = Datas.Where(pair => pair.Value != DefaultMode).Select(pair => pair.Key).ToList();
            if (ecarts.Count == 0)
                resultat.Append(DefaultMode == FilterMode.Inclusion ? "true" : "false");
            else
                resultat.AppendFormat(DefaultMode == FilterMode.Inclusion ? "{0} NOT IN ({1})" : "{0} IN ({1})", champSQL, StringSQL.GenerationINCote(ecarts));
        }

        public string CalculFiltreSQL(string champSQL)
        {
            StringBuilder resultat = new StringBuilder();
            CalculFiltreSQL(champSQL, resultat);
            return resultat.ToString();
        }

        public void ToXML(string CategoryID, XmlWriter writer)
        {
            writer.WriteStartElement(CategoryID);
            writer.WriteAttributeString("mode", ((int)DefaultMode).ToString());
            // Subclass data comes right after the mode attribute and before the "i" children,
            // because XmlWriter needs attributes written before any child content.
            EcrireDonnees(writer);
            foreach (var pair in Datas)
            {
                writer.WriteStartElement("i");
                writer.WriteAttributeString("id", pair.Key);
                writer.WriteAttributeString("m", ((int)pair.Value).ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public void LoadFromXML(XmlNode node)
        {
            Datas.Clear();
            XmlAttribute mode = node.Attributes["mode"];
            // Enum.Parse accepts the numeric strings written by ToXML, so "1" gives
            // FILTER_EXCLUDE; a missing mode means Inclusion.
            DefaultMode = mode == null ? FilterMode.Inclusion : (FilterMode)Enum.Parse(typeof(FilterMode), mode.Value);
            foreach (XmlNode item in node.ChildNodes)
            {
                if (item.LocalName == "i")
                    Datas[item.Attributes["id"].Value] = (FilterMode)Enum.Parse(typeof(FilterMode), item.Attributes["m"].Value);
            }
            LireDonnees(node);
        }

        /// <summary>
        /// Données propres au type de filtre, écrites dans l'élément de la catégorie (attributs puis éléments)
        /// </summary>
        protected virtual void EcrireDonnees(XmlWriter writer)
        {
        }

        protected virtual void LireDonnees(XmlNode node)
        {
        }
    }
}
