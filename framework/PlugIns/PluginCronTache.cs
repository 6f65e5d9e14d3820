using System;
using IOLicence;
using PlugIns;

namespace RepPlugIns
{
    /// <summary>
    /// Tâche planifiée d'un plug-in : son titre, la classe de la tâche et le contrôle de ses paramètres ("Type, Assembly")
    /// </summary>
    public class PluginCronTache : PluginEntry
    {
        public string Titre { get; }
        public readonly Type TacheType;
        public readonly string ConfControlTypeName;

        public PluginCronTache(string titre, Type tacheType, string confControlTypeName, params CSTRights[] rights)
            : base(rights)
        {
            Titre = titre;
            TacheType = tacheType;
            ConfControlTypeName = confControlTypeName;
        }
    }
}
