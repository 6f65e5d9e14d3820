using TemplateObjet.ParamsControl;

namespace Filters.Extractor
{
    /// <summary>
    /// Catégorie de filtre ou d'extraction
    /// </summary>
    public class ExtractCategory
    {
        public ExtractCategoryInfos ExtractInfos = new ExtractCategoryInfos();
    }

    public class ExtractCategoryInfos
    {
        /// <summary>
        /// Title is the key passed to LoadPack.Translate. It is empty until set.
        /// </summary>
        public string Title = "";

        public string GetLocalizedTitle(IParamsValues UserParams)
        {
            return LoadResources.LoadPack.Translate(Title);
        }
    }

    /// <summary>
    /// Champ SQL d'une catégorie : une colonne de la table, ou une expression (ExField) sur la table
    /// </summary>
    public class ExtractFieldInfos
    {
        public string Field = "";
        public string ExField = "";
        /// <summary>
        /// ExField holds an expression on the table as an alternative to the plain column in Field.
        /// </summary>
        public string MappedBySubQuery;
    }
}
