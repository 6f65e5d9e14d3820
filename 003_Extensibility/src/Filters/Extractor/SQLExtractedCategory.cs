/*
 * Works out how a category's field is named inside generated SQL, and describes the tables of a
 * FROM clause. SQLExtractedCategory computes its qualified column name once, in the constructor,
 * from the field and the alias map, and sorts by localized title. TableFromQuery holds a
 * lower-cased table name, an alias and an order, rendered as "table AS alias".
 */
using System;
using System.Collections.Generic;


namespace Filters.Extractor
{
    public class SQLExtractedCategory : System.IComparable
    {
        public readonly TemplateObjet.ParamsControl.IParamsValues UserParams;
        public readonly ExtractCategory Category;
        public readonly string SQLQualifiedName = "";
        public readonly string MappedBySubQuery;


        public SQLExtractedCategory(
                TemplateObjet.ParamsControl.IParamsValues UserParams,
                ExtractCategory BaseCategory,
                Dictionary<string, string> SQLAlias,
                string QueryTable,
                ExtractFieldInfos Field)
        {
            this.UserParams = UserParams;
            this.Category = BaseCategory;

            string AliasTableSql;

            // With no alias map, or no entry for QueryTable, the table name itself is the
            // qualifier.
            if ((SQLAlias != null) && (SQLAlias.ContainsKey(QueryTable)))
                AliasTableSql = SQLAlias[QueryTable];
            else
                AliasTableSql = QueryTable;

            if (Field.ExField == "")
            {
                this.SQLQualifiedName = AliasTableSql + "." + Field.Field;
            }
            else
            {
                // Both the query table name and the "[table]." placeholder are rewritten to the
                // alias and the expression is wrapped in parentheses; for example "[table].a +
                // [table].b" with alias "t1" gives "(t1.a + t1.b)". Replace is case-sensitive.
                this.SQLQualifiedName = "(" + Field.ExField.Replace(QueryTable + ".", AliasTableSql + ".").Replace("[table].", AliasTableSql + ".") + ")";
            }

            MappedBySubQuery = Field.MappedBySubQuery;
        }

        public int CompareTo(object obj)
        {
            // Ordering compares localized titles through ToString, so it follows UserParams; obj
            // must not be null.
            return ToString().CompareTo(obj.ToString());
        }

        public override string ToString()
        {
            return (Category.ExtractInfos.GetLocalizedTitle(this.UserParams));
        }
    }



    public class TableFromQuery
    {
        /// <summary>
        /// Nom exact de la table
        /// </summary>
        public readonly string Table;

        /// <summary>
        /// Alias de la table
        /// </summary>
        public string Alias;

        /// <summary>
        /// Pour ordonner les tables, permet de générer une clause from toujours identique
        /// afin de pouvoir mettre les resultat en cache.
        /// </summary>
        public readonly int Order;

        internal TableFromQuery(string table, string alias, int order)
        {
            this.Table = table.ToLower();
            this.Alias = alias;
            this.Order = order;
        }

        public override string ToString()
        {
            return Table + " AS " + Alias;
        }

    }
}
