using System;
using IOLicence;

namespace PlugIns
{
    /// <summary>
    /// Point d'entrée d'un plug-in, réservé aux utilisateurs qui ont ses droits
    /// </summary>
    public abstract class PluginEntry
    {
        public readonly CSTRights[] Rights;

        public Plugin Plugin { get; internal set; }

        protected PluginEntry(CSTRights[] rights)
        {
            Rights = rights ?? new CSTRights[0];
        }
    }

    /// <summary>
    /// Entrée de menu ouvrant une fenêtre ; le chemin sépare les menus par '|' ("&amp;Stock|&amp;Inventaires")
    /// </summary>
    public class VFormPluginEntry : PluginEntry
    {
        public readonly string Nom;
        public readonly string MenuPath;
        public readonly string Description;
        public readonly Type FormType;

        public VFormPluginEntry(string nom, string menuPath, string description, Type formType, params CSTRights[] rights)
            : base(rights)
        {
            Nom = nom;
            MenuPath = menuPath;
            Description = description;
            FormType = formType;
        }
    }

    /// <summary>
    /// Séparateur ajouté à la fin du menu désigné par le chemin
    /// </summary>
    public class PluginMenuSeparator : PluginEntry
    {
        public readonly string MenuPath;

        public PluginMenuSeparator(string menuPath, params CSTRights[] rights)
            : base(rights)
        {
            MenuPath = menuPath;
        }
    }

    /// <summary>
    /// Onglet ajouté dans le conteneur d'une fenêtre hôte (désignée par le nom de son type)
    /// </summary>
    public class PluginWindowsAddonTab : PluginEntry
    {
        public readonly string HostName;
        public readonly string ContainerName;
        public readonly string Titre;
        public readonly string Icone;
        public readonly Type TabType;

        public PluginWindowsAddonTab(string hostName, string containerName, string titre, Type tabType, params CSTRights[] rights)
            : this(hostName, containerName, titre, "", tabType, rights)
        {
        }

        public PluginWindowsAddonTab(string hostName, string containerName, string titre, string icone, Type tabType, params CSTRights[] rights)
            : base(rights)
        {
            HostName = hostName;
            ContainerName = containerName;
            Titre = titre;
            Icone = icone;
            TabType = tabType;
        }
    }

    /// <summary>
    /// Action de la liste de sélection des modèles, exécutée par un IPluggable
    /// </summary>
    public class PluginSelectModele : PluginEntry
    {
        public readonly string Titre;
        public readonly Type PluggableType;

        public PluginSelectModele(string titre, Type pluggableType, params CSTRights[] rights)
            : base(rights)
        {
            Titre = titre;
            PluggableType = pluggableType;
        }
    }

    /// <summary>
    /// Action d'un plug-in démarrée depuis une fenêtre de l'application
    /// </summary>
    public interface IPluggable
    {
        event EventHandler EvPlugIn;

        void RunPlug(PluginEntry Options, object Param);
    }
}
