/*
 * Category filters whose condition is a date: each class keeps one Data object and hands it both
 * the SQL generation and its own XML, while the Filter base class writes the category element, its
 * mode and its "i" items around that XML.
 */
using System.Text;
using System.Xml;

namespace Filters.Extractor
{
    /// <summary>
    /// Filtre d'une catégorie "Date." : une période relative ou personnalisée
    /// </summary>
    public class DateFilter : Filter
    {
        public Data.DateComplexe Date = new Data.DateComplexe();

        public override void CalculFiltreSQL(string champSQL, StringBuilder resultat)
        {
            Date.CalculFiltreSQL(champSQL, resultat);
        }

        protected override void EcrireDonnees(XmlWriter writer)
        {
            // WriteRaw inserts the object's XML text unchanged inside the category element, where
            // LireDonnees later looks for a DateComplexe child.
            writer.WriteRaw(Date.ToXml());
        }

        protected override void LireDonnees(XmlNode node)
        {
            XmlNode donnee = node["DateComplexe"];
            // Without a DateComplexe child, the current value is kept, which is the new default
            // object unless it was already loaded.
            if (donnee != null)
                Date = Data.DateComplexe.LoadFromXML(donnee.OuterXml);
        }
    }

    /// <summary>
    /// Filtre d'une catégorie "DateP." : une date de référence
    /// </summary>
    public class DateFilterPeriode : Filter
    {
        public Data.DateComplexePeriode Periode = new Data.DateComplexePeriode();

        public override void CalculFiltreSQL(string champSQL, StringBuilder resultat)
        {
            Periode.CalculFiltreSQL(champSQL, resultat);
        }

        protected override void EcrireDonnees(XmlWriter writer)
        {
            writer.WriteRaw(Periode.ToXml());
        }

        protected override void LireDonnees(XmlNode node)
        {
            XmlNode donnee = node["DateComplexePeriode"];
            if (donnee != null)
                Periode = Data.DateComplexePeriode.LoadFromXML(donnee.OuterXml);
        }
    }
}
