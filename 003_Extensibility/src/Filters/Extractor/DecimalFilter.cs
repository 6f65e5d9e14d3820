/*
 * Numeric filter: the SQL condition compares the field with Minimum, Maximum or zero according to
 * Mode, and the three fields are saved as attributes of the category element.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Filters.Extractor
{
    /// <summary>
    /// Filtre d'une catégorie "Decimal." : une borne ou un intervalle de valeurs
    /// </summary>
    public class DecimalFilter : Filter
    {
        public FilterNumData Mode;

        public decimal Minimum;
        public decimal Maximum;

        public override void CalculFiltreSQL(string champSQL, StringBuilder resultat)
        {
            // Invariant culture keeps '.' as the decimal separator whatever the user's locale, so
            // 12.5 is written 12.5 and not 12,5, in the SQL as in the XML.
            string min = Minimum.ToString(CultureInfo.InvariantCulture);
            string max = Maximum.ToString(CultureInfo.InvariantCulture);
            switch (Mode)
            {
                case FilterNumData.NoFilter: resultat.Append("true"); break;
                // Bounds are inclusive: field prix with Minimum 10 and Maximum 20 gives (prix>=10
                // AND prix<=20); Superieur uses only Minimum, Inferieur only Maximum, and the two
                // zero modes ignore both bounds and compare strictly.
                case FilterNumData.Intervalle: resultat.AppendFormat("({0}>={1} AND {0}<={2})", champSQL, min, max); break;
                case FilterNumData.Superieur: resultat.AppendFormat("({0}>={1})", champSQL, min); break;
                case FilterNumData.Inferieur: resultat.AppendFormat("({0}<={1})", champSQL, max); break;
                case FilterNumData.Superieur0: resultat.AppendFormat("({0}>0)", champSQL); break;
                case FilterNumData.Inferieur0: resultat.AppendFormat("({0}<0)", champSQL); break;
            }
        }

        protected override void EcrireDonnees(XmlWriter writer)
        {
            writer.WriteAttributeString("type", Mode.ToString());
            writer.WriteAttributeString("min", Minimum.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("max", Maximum.ToString(CultureInfo.InvariantCulture));
        }

        protected override void LireDonnees(XmlNode node)
        {
            // Without a type attribute the fields keep their values; with it, min and max must
            // both be present.
            if (node.Attributes["type"] == null)
                return;
            Mode = (FilterNumData)Enum.Parse(typeof(FilterNumData), node.Attributes["type"].Value);
            Minimum = decimal.Parse(node.Attributes["min"].Value, CultureInfo.InvariantCulture);
            Maximum = decimal.Parse(node.Attributes["max"].Value, CultureInfo.InvariantCulture);
        }
    }
}
