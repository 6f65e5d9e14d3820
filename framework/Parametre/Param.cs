/*
 * Describes user settings as immutable data. ParamCategory places a category under a parent named
 * by a string, with an order, title and description. Param ties a setting to a category name and
 * gives its type, default value and location. The constructors copy their arguments unchanged into
 * readonly fields.
 */
namespace Parametre
{
    /// <summary>
    /// Catégorie de paramètres utilisateur, rangée dans sa catégorie parente
    /// </summary>
    public class ParamCategory
    {
        public readonly string Parent;
        public readonly string Name;
        public readonly int Ordre;
        public readonly string Title;
        public readonly string Description;

        public ParamCategory(string Parent, string Name, int Ordre, string Title, string Description)
        {
            this.Parent = Parent;
            this.Name = Name;
            this.Ordre = Ordre;
            this.Title = Title;
            this.Description = Description;
        }
    }

    /// <summary>
    /// Paramètre utilisateur déclaré par un plug-in : sa catégorie, son nom, son type et sa valeur par défaut
    /// </summary>
    public class Param
    {
        /// <summary>
        /// Refers to a category by name only; nothing here checks that the category exists.
        /// </summary>
        public readonly string Category;
        public readonly string Name;
        public readonly string Title;
        public readonly ParamType Type;
        /// <summary>
        /// Stored as object; nothing here checks it against Type.
        /// </summary>
        public readonly object DefaultValue;
        public readonly ParamLocation Location;
        public readonly string Description;

        public Param(string Category, string Name, string Title, ParamType Type, object DefaultValue, ParamLocation Location, string Description)
        {
            this.Category = Category;
            this.Name = Name;
            this.Title = Title;
            this.Type = Type;
            this.DefaultValue = DefaultValue;
            this.Location = Location;
            this.Description = Description;
        }
    }

    public enum ParamType
    {
        Boolean,
        LookupSiInternetSiteRef
    }

    public enum ParamLocation
    {
        Any
    }
}
