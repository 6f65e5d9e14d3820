using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using LoadResources;

namespace TemplateObjet.SerializableRessouces
{
    /// <summary>
    /// Ressource XML rangée sous son nom
    /// </summary>
    public interface IRessourceXML
    {
        string Name { get; }
    }

    public interface ILecteurXML
    {
        string MessageErr { get; }
    }

    /// <summary>
    /// Catalogue des ressources XML d'un type, lues dans les ressources incorporées d'un assembly
    /// </summary>
    public class LecteurXML<T> : Dictionary<string, T>, ILecteurXML where T : IRessourceXML
    {
        public string MessageErr { get; private set; } = "";

        public event EventHandler EvDoublon;

        public Dictionary<string, T> DicDonnee
        {
            get { return this; }
        }

        protected virtual void AddOK(T Donnee)
        {
        }

        /// <summary>
        /// Ajoute chaque ressource XML de l'assembly dont le nom contient le préfixe (une donnée par ressource)
        /// </summary>
        public void AddAssembly(Assembly assembly, string prefixe)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            foreach (string nom in assembly.GetManifestResourceNames())
            {
                if (!nom.Contains(prefixe) || !nom.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    continue;
                using (Stream stream = assembly.GetManifestResourceStream(nom))
                {
                    Ajouter((T)serializer.Deserialize(stream));
                }
            }
        }

        private void Ajouter(T donnee)
        {
            if (ContainsKey(donnee.Name))
            {
                MessageErr = LoadPack.StringFormat("La ressource {0} est en double", donnee.Name);
                EvDoublon?.Invoke(this, EventArgs.Empty);
                return;
            }
            Add(donnee.Name, donnee);
            AddOK(donnee);
        }
    }
}
