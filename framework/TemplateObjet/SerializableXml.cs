/*
 * Base class for types that write themselves to XML and read themselves back. ToXml serializes
 * this instance as T without an XML declaration, so the instance must be a T. LoadFromXML builds a
 * new T from text. LoadFromXMLWithError logs a failure and returns default(T) instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using logger;

namespace TemplateObjet
{
    /// <summary>
    /// Objet enregistré et relu en XML (XmlSerializer)
    /// </summary>
    public class SerializableXml<T>
    {
        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, this);
            }
            return sb.ToString();
        }

        public static T LoadFromXML(string XML)
        {
            using (StringReader reader = new StringReader(XML))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Relit l'objet ; un XML illisible est journalisé et donne null
        /// </summary>
        public static T LoadFromXMLWithError(string XML)
        {
            try
            {
                return LoadFromXML(XML);
            }
            catch (InvalidOperationException e)
            {
                ULog.ThreadLog.Error(e);
                return default(T);
            }
        }
    }
}
