using Newtonsoft.Json;

namespace TemplateObjet.API
{
    /// <summary>
    /// Objet lu et écrit en JSON (les champs et propriétés publics, sous leur nom)
    /// </summary>
    public static class SerializableJSON<T>
    {
        /// <summary>
        /// Objet lu ; un texte vide donne null
        /// </summary>
        public static T LoadFromJSON(string json)
        {
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJSON(T objet)
        {
            return JsonConvert.SerializeObject(objet);
        }
    }
}
