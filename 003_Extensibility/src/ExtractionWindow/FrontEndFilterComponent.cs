/*
 * Defines the fixed set of filter categories and a filter component built on a FROM clause.
 * FilterQuery parses the tables and aliases. Categories then offers only the categories whose
 * table appears in the clause. GetSQL builds a SELECT that joins those tables, applies each
 * category's raw filter and adds the quarantine conditions. Before FilterQuery there are no
 * tables, no categories, and GetSQL yields "SELECT x FROM  WHERE true".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Filters.Extractor;

namespace ExtractionWindow
{
    /// <summary>
    /// Catégorie de filtre sur une colonne d'une table ; Elements liste ses éléments (numéro, libellé), null pour une plage ("Date.", "Decimal.")
    /// </summary>
    public class CategorieFiltre
    {
        public readonly string Id;
        public readonly string Table;
        /// <summary>
        /// Holds the category's title. ToString returns it localized for the current user, which is
        /// what the category list shows.
        /// </summary>
        public readonly ExtractCategory Category = new ExtractCategory();
        public readonly ExtractFieldInfos Field;
        public readonly string Elements;

        private CategorieFiltre(string Id, string Titre, string Table, string Field, string Elements)
        {
            this.Id = Id;
            this.Table = Table;
            Category.ExtractInfos.Title = Titre;
            this.Field = new ExtractFieldInfos { Field = Field };
            this.Elements = Elements;
        }

        public override string ToString()
        {
            return Category.ExtractInfos.GetLocalizedTitle(Parametre.CurrentUser.Params);
        }

        /// <summary>
        /// Id is the key of the category's filter in the component. Table must match a table of the
        /// FROM clause, case-sensitively, for the category to be offered. Elements returns the key
        /// in its first column and the label in its second. A null Elements marks a range, whose Id
        /// prefix chooses dates or decimals.
        /// </summary>
        public static readonly CategorieFiltre[] Toutes =
        {
            new CategorieFiltre("Magasin", "Magasins", "article", "no_magasin", "SELECT no_magasin, code_magasin || ' - ' || nom FROM magasin WHERE quarantaine = 0 ORDER BY code_magasin"),
            new CategorieFiltre("Modele", "Modèles", "modele", "no_modele", "SELECT no_modele, code_modele || ' ' || COALESCE(libelle, '') FROM modele WHERE quarantaine = 0 ORDER BY code_modele"),
            new CategorieFiltre("Marque", "Marques", "modele", "no_marque", "SELECT no_marque, nom FROM marque WHERE quarantaine = 0 ORDER BY nom"),
            new CategorieFiltre("Collection", "Collections", "critmod", "no_collection", "SELECT no_collection, libelle FROM collection WHERE quarantaine = 0 ORDER BY libelle"),
            new CategorieFiltre("Saison", "Saisons", "critmod", "no_saison", "SELECT no_saison, libelle FROM saison WHERE quarantaine = 0 ORDER BY libelle"),
            new CategorieFiltre("Invent", "Inventaires", "invent", "no_invent", "SELECT no_invent, libelle FROM invent WHERE quarantaine = 0 ORDER BY date DESC"),
            new CategorieFiltre("Date.premiere_date_liv", "Date de première livraison", "critmod", "premiere_date_liv", null),
            new CategorieFiltre("Decimal.pva", "Prix de vente", "article", "pva", null)
        };
    }

    /// <summary>
    /// Filtre d'extraction sur les tables d'une requête ("FROM article, critmod, modele") : ses catégories
    /// et la requête SQL des lignes qu'il retient (toujours avec un WHERE)
    /// </summary>
    public class FrontEndFilterComponent : Filters.FilterComponent
    {
        /// <summary>
        /// Each entry holds table A, table B and a condition in which {0} is A's alias and {1} is
        /// B's. It is added only when both tables are present. Example: "FROM article a, critmod c"
        /// gives "a.no_critmod = c.no_critmod".
        /// </summary>
        private static readonly string[][] _Jointures =
        {
            new[] { "article", "critmod", "{0}.no_critmod = {1}.no_critmod" },
            new[] { "critmod", "modele", "{0}.no_modele = {1}.no_modele" }
        };

        private readonly List<TableFromQuery> _Tables = new List<TableFromQuery>();

        public string Name_OwnedFilter { get; set; } = "";

        public string No_OwnedFilter { get; set; } = "";

        public FrontEndFilterComponent()
        {
        }

        public FrontEndFilterComponent(IContainer Container)
            : base(Container)
        {
        }

        public void FilterQuery(string From)
        {
            _Tables.Clear();
            string tables = From.Trim();
            if (tables.StartsWith("FROM ", StringComparison.OrdinalIgnoreCase))
                tables = tables.Substring(5);
            foreach (string table in tables.Split(','))
            {
                string[] mots = table.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (mots.Length > 0)
                    _Tables.Add(new TableFromQuery(mots[0], mots[mots.Length - 1].ToLower() == mots[0].ToLower() ? mots[0].ToLower() : mots[mots.Length - 1], _Tables.Count));
            }
            Invalidate();
        }

        /// <summary>
        /// Catégories qui portent sur les tables de la requête
        /// </summary>
        public IEnumerable<CategorieFiltre> Categories
        {
            get { return CategorieFiltre.Toutes.Where(c => _Tables.Any(t => t.Table == c.Table)); }
        }

        /// <summary>
        /// Requête "SELECT Champs FROM ... WHERE ..." des lignes retenues : les jointures des tables, le filtre de chaque catégorie
        /// et les données en quarantaine
        /// </summary>
        public string GetSQL(string Champs)
        {
            // A table listed twice makes ToDictionary throw ArgumentException.
            var alias = _Tables.ToDictionary(t => t.Table, t => t.Alias);
            var conditions = new List<string>();
            foreach (string[] jointure in _Jointures)
                if (alias.ContainsKey(jointure[0]) && alias.ContainsKey(jointure[1]))
                    conditions.Add(string.Format(jointure[2], alias[jointure[0]], alias[jointure[1]]));
            foreach (CategorieFiltre categorie in Categories)
            {
                // Only categories that have a filter add a condition. The filter writes it against
                // the field qualified with the alias of its table.
                Filter filtre = GetRawFilter(categorie.Id);
                if (filtre != null)
                {
                    var condition = new StringBuilder();
                    filtre.CalculFiltreSQL(new SQLExtractedCategory(Parametre.CurrentUser.Params, categorie.Category, alias, categorie.Table, categorie.Field).SQLQualifiedName, condition);
                    conditions.Add(condition.ToString());
                }
            }
            // Yes adds nothing. Only requires quarantaine <> 0 on every table, and any other state
            // requires quarantaine = 0 on every table.
            if (IncludeQuarantineDatas != Filters.Extractor.Filters.QuarantineState.Yes)
                foreach (TableFromQuery table in _Tables)
                    conditions.Add(table.Alias + ".quarantaine " + (IncludeQuarantineDatas == Filters.Extractor.Filters.QuarantineState.Only ? "<> 0" : "= 0"));
            // Tables are written in their FROM order. "true" keeps the WHERE valid when there is
            // no condition.
            return "SELECT " + Champs + " FROM " + string.Join(", ", _Tables.OrderBy(t => t.Order)) + " WHERE " + (conditions.Count > 0 ? string.Join(" AND ", conditions) : "true");
        }
    }
}
