/*
 * Keeps one Filter per category id plus a quarantine setting, and round-trips both through XML.
 * Filters are made by CreateFilter, through the Filter factory, or by GetOrCreateFilter, which
 * picks a subclass from the id prefix; IsFiltered, ExcludeAll and IncludeAll then query or reset
 * them by category. ToXML writes a filters element with a quarantine attribute and one child per
 * filter, and LoadFromXML clears everything before rebuilding from that shape, so a load replaces
 * the current content.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Filters.Extractor
{
    public class Filters : Dictionary<string, Filter>
    {
        public enum QuarantineState
        {
            [System.ComponentModel.Description("Exclure les données en quarantaine")]
            No,
            [System.ComponentModel.Description("Inclure les données en quarantaine")]
            Yes,
            [System.ComponentModel.Description("Seulement les données en quarantaine")]
            Only,
            /// <summary>
            /// OnlyValid, Standard and Default equal No and Included equals Yes; names sharing a
            /// value parse to that same value, so whichever name ToXML writes reads back as the
            /// same state.
            /// </summary>
            OnlyValid = No, Standard = No, Default = No, Included = Yes,
        };
        public QuarantineState QuarantineMethod;

        /// <summary>
        /// Creation d'un filtre pour la category demandée 
        /// </summary>
        /// <param name="CategoryID"></param>
        /// <returns></returns>
        public Filter CreateFilter(string CategoryID)
        {
            // Add throws if the category already has a filter, which is why ExcludeAll and
            // IncludeAll test ContainsKey before calling this.
            Filter newfilter = Filter.CreateFilter(CategoryID);
            this.Add(CategoryID, newfilter);
            return newfilter;
        }

        /// <summary>
        /// Retourne le filtre pour la category en cours si il existe, sinon le créé
        /// et retourne ce filtre
        /// </summary>
        /// <param name="CategoryID"></param>
        /// <returns></returns>
        public Filter GetOrCreateFilter(string CategoryID)
        {
            if (this.ContainsKey(CategoryID))
            {
                return this[CategoryID];
            }


            Filter newfilter;

            // "DateP." must be tested before "Date." because every id starting with "DateP." also
            // starts with "Date."; swapped, period ids would get a DateFilter. Ids with no known
            // prefix get a plain Filter.
            if (CategoryID.StartsWith("DateP."))
            {
                newfilter = new DateFilterPeriode();
            }
            else if (CategoryID.StartsWith("Date."))
            {
                newfilter = new DateFilter();
            }
            else if (CategoryID.StartsWith("Heure."))
            {
                newfilter = new TimeFilter();
            }
            else if (CategoryID.StartsWith("Decimal."))
            {
                newfilter = new DecimalFilter();
            }
            else
            {
                newfilter = new Filter();
            }

            this.Add(CategoryID, newfilter);
            return newfilter;
        }




        /// <summary>
        /// Retourne vrai si filtré
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsFiltered(String categoryID, string id)
        {
            // A category without a filter filters nothing; otherwise any mode other than Inclusion
            // returned for the id counts as filtered.
            if (!this.ContainsKey(categoryID)) return false;

            if (this[categoryID][id] == Filter.FilterMode.Inclusion) return false;
            return true; // exclusion
        }




        /// <summary>
        /// Tous les éléments de cette catégory sont proscrits
        /// </summary>
        /// <param name="CategoryID"></param>
        public void ExcludeAll(string CategoryID)
        {
            if (!this.ContainsKey(CategoryID)) this.CreateFilter(CategoryID);
            this[CategoryID].ExcludeAll();
        }

        public void IncludeAll(string CategoryID)
        {
            if (!this.ContainsKey(CategoryID)) this.CreateFilter(CategoryID);
            this[CategoryID].IncludeAll();
        }



        /// <summary>
        /// Exporte les paramètres sous format XML
        /// </summary>
        /// <returns></returns>
        public string ToXML()
        {
            StringBuilder sb = new StringBuilder();

            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(sb);

            try
            {
                writer.WriteStartElement("filters");

                writer.WriteAttributeString("quarantine", Convert.ToString(this.QuarantineMethod));


                foreach (var pair in this)
                {
                    pair.Value.ToXML(pair.Key, writer);
                }
                writer.WriteEndElement();
            }
            finally
            {
                // Closing flushes buffered output into sb, so the string is read only after this;
                // the finally also closes the writer when a filter's ToXML throws.
                writer.Close();
            }
            return sb.ToString();
        }

        public void LoadFromXML(string XML)
        {
            this.Clear();
            QuarantineMethod = QuarantineState.No;

            if (XML == "")
                return;

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // A null resolver keeps LoadXml from fetching external resources referenced by the
            // input.
            doc.XmlResolver = null;
            doc.LoadXml(XML);


            // Only top-level nodes named "filters" are read; without one the collection stays
            // empty and quarantine stays at No.
            foreach (System.Xml.XmlNode child in doc.ChildNodes)
            {
                if (child.LocalName == "filters")
                {
                    foreach (System.Xml.XmlAttribute att in child.Attributes)
                    {
                        if (att.LocalName == "quarantine")
                        {
                            // The boolean forms "false" and "true" are matched case-insensitively;
                            // any other text goes to Enum.Parse, which is case-sensitive here, so
                            // "Only" gives Only while "only" throws.
                            if (att.InnerText.ToLower() == "false")//seulement cette permutation dans les version le 15/11/2017 encours
                            {
                                QuarantineMethod = QuarantineState.No;
                            }
                            else if (att.InnerText.ToLower() == "true")//seulement cette permutation dans les version le 15/11/2017 encours
                            {
                                QuarantineMethod = QuarantineState.Yes;
                            }
                            else
                            {
                                    QuarantineMethod = (QuarantineState)Enum.Parse(typeof(QuarantineState), att.InnerText);
                            }

                        }
                    }
                    foreach (System.Xml.XmlNode subchild in child)
                    {
                        // Each child element's local name becomes the category id and the new
                        // filter parses its own node; because the dictionary was cleared, a
                        // repeated element name makes Add throw.
                        Filter filt = this.CreateFilter(subchild.LocalName);
                        filt.LoadFromXML(subchild);
                    }
                }
            }
        }
    }
}
