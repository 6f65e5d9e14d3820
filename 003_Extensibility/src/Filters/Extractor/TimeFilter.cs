/*
 * Time-of-day filter: the field is cast to time and compared either with noon or with the range
 * HeureDebut to HeureFin, according to Mode.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Filters.Extractor
{
    /// <summary>
    /// Filtre d'une catégorie "Heure." : une plage de l'heure du jour
    /// </summary>
    public class TimeFilter : Filter
    {
        private static readonly TimeSpan Midi = new TimeSpan(12, 0, 0);

        public FilterTimeData Mode;

        public TimeSpan HeureDebut = TimeSpan.Zero;
        /// <summary>
        /// The default range 00:00:00 to 23:59:59 spans the whole day to the second.
        /// </summary>
        public TimeSpan HeureFin = new TimeSpan(23, 59, 59);

        public override void CalculFiltreSQL(string champSQL, StringBuilder resultat)
        {
            string heure = "CAST(" + champSQL + " AS time)";
            switch (Mode)
            {
                case FilterTimeData.NoFilter: resultat.Append("true"); break;
                // Morning is strictly before 12:00:00 and afternoon is from 12:00:00 on, so each
                // time falls in exactly one of them.
                case FilterTimeData.Matin: resultat.AppendFormat("({0}<'{1:hh\\:mm\\:ss}')", heure, Midi); break;
                case FilterTimeData.ApreMidi: resultat.AppendFormat("({0}>='{1:hh\\:mm\\:ss}')", heure, Midi); break;
                // Every other mode uses the inclusive range, so 08:30 to 17:00 gives (CAST(f AS
                // time)>='08:30:00' AND CAST(f AS time)<='17:00:00').
                default: resultat.AppendFormat("({0}>='{1:hh\\:mm\\:ss}' AND {0}<='{2:hh\\:mm\\:ss}')", heure, HeureDebut, HeureFin); break;
            }
        }

        protected override void EcrireDonnees(XmlWriter writer)
        {
            writer.WriteAttributeString("type", Mode.ToString());
            // The "c" format, such as 08:30:00, is read back by TimeSpan.Parse with the same
            // culture.
            writer.WriteAttributeString("debut", HeureDebut.ToString("c", CultureInfo.InvariantCulture));
            writer.WriteAttributeString("fin", HeureFin.ToString("c", CultureInfo.InvariantCulture));
        }

        protected override void LireDonnees(XmlNode node)
        {
            if (node.Attributes["type"] == null)
                return;
            Mode = (FilterTimeData)Enum.Parse(typeof(FilterTimeData), node.Attributes["type"].Value);
            HeureDebut = TimeSpan.Parse(node.Attributes["debut"].Value, CultureInfo.InvariantCulture);
            HeureFin = TimeSpan.Parse(node.Attributes["fin"].Value, CultureInfo.InvariantCulture);
        }
    }
}
