/*
 * Builds a SELECT from its properties and fills the list with it. Column 0 is the row reference,
 * then come each column's ChampSQL expressions, then the SqlAddColSelect values, which are stored
 * as CustomData. The WHERE clause joins SqlAddWhere, the current filter, the link condition and a
 * quarantine test. GROUP BY is added only with ActiveGroupeBy and an aggregate. Rows are ordered
 * by the second selected expression when there is any column expression, else by the reference.
 * Selecting a row in a list with BLien and SQLLien reloads the linked list filtered on that
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Listes;
using Npgsql;
using RepCommon;

namespace Browse
{
    /// <summary>
    /// Liste d'une requête SQL : SELECT de la référence, des ChampSQL des colonnes puis des SqlAddColSelect (données
    /// associées à chaque ligne) FROM SqlAddTable WHERE SqlAddWhere ; groupée quand ActiveGroupeBy et qu'un champ est un agrégat.
    /// BLien est une liste liée, filtrée par SQLLien sur la référence choisie ; les lignes en quarantaine de la table de la référence sont écartées
    /// </summary>
    public class Browse : ListeAvecBouton
    {
        public event EventBrowse ApresConstructionListe;

        public string SqlAddTable { get; set; } = "";
        public string SqlAddColSelect { get; set; } = "";
        public string SqlAddWhere { get; set; } = "";
        public string SqlChampDeReference { get; set; } = "";
        public string SQLLien { get; set; } = "";
        public Browse BLien { get; set; }
        public bool ActiveGroupeBy { get; set; }
        public bool ActiveFocus { get; set; }
        public int SqlLimite { get; set; }
        public bool AutorisationDeModification { get; set; }
        public bool SupportLocalization { get; set; }
        public string GuidBrowse { get; set; }
        public object LinkedTabForms { get; set; }
        public string[] OrderDefault { get; } = new string[2];
        public BrowseFiltre CurrentFilter { get; } = new BrowseFiltre();

        /// <summary>
        /// Set only by the parent list's selection handler. "" means no link filter.
        /// </summary>
        private string _ConditionLien = "";

        /// <summary>
        /// Matches an aggregate call by its name followed by "(", after a word boundary: "sum(qte)"
        /// matches, while "discount(" does not.
        /// </summary>
        private static readonly Regex _Agregat = new Regex(@"\b(sum|count|avg|min|max|array_accum|array_agg|string_agg|bool_and|bool_or|every)\s*\(", RegexOptions.IgnoreCase);

        public Browse()
        {
            SelectedIndexChanged += delegate
            {
                if (BLien != null && SQLLien != "" && SelectValide())
                {
                    // For example, SQLLien "l.no_client" with reference 7 gives "l.no_client =
                    // '7'".
                    BLien._ConditionLien = SQLLien + " = '" + StringSQL.AddSlash(Convert.ToString(ChampDeReference)) + "'";
                    BLien.GeneListe();
                }
            };
        }

        public object ChampDeReference
        {
            get { return GetChampDeReference(Selected); }
        }

        public object GetChampDeReference(int Ligne)
        {
            // Returns null for an out-of-range row, such as Selected -1.
            return Ligne >= 0 && Ligne < Items.Count ? Items[Ligne].Reference : null;
        }

        public int IndexReference(string Reference)
        {
            // Compared as strings, so reference 12 matches "12". The first matching row wins.
            for (int i = 0; i < Items.Count; i++)
                if (Convert.ToString(Items[i].Reference) == Reference)
                    return i;
            return -1;
        }

        public object GetCustomData(int Colonne)
        {
            return GetCustomData(Selected, Colonne);
        }

        public object GetCustomData(int Ligne, int Colonne)
        {
            return GetCustomData(Items[Ligne], Colonne);
        }

        public object GetCustomData(BListViewItem Item, int Colonne)
        {
            // Colonne indexes the SqlAddColSelect expressions in their written order.
            return Item.CustomData[Colonne];
        }

        public void SetCustomData(BListViewItemCollection Items, int Colonne, int Ligne, object Valeur)
        {
            Items[Ligne].CustomData[Colonne] = Valeur;
        }

        public void UpdateForFilter()
        {
            GeneListe();
        }

        public override void GeneListe()
        {
            GeneListe(null);
        }

        /// <summary>
        /// La liste se remplit à son premier affichage si rien ne l'a encore remplie
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // _Generee stops a list that was already filled from being read a second time.
            if (!_Generee && !DesignMode)
                GeneListe();
        }

        private bool _Generee;

        /// <summary>
        /// Relit la liste puis choisit la ligne de la référence donnée (sinon celle qui l'était, sinon la première)
        /// </summary>
        public void GeneListe(object Reference)
        {
            // Captured before Items is cleared, so the previous selection can be restored
            // afterwards.
            string choix = Convert.ToString(Reference ?? ChampDeReference);
            _Generee = true;
            var nbChamps = new List<int>();
            // "NULL" keeps the reference at position 0 so that the offsets of the later fields
            // stay fixed.
            var champs = new List<string> { SqlChampDeReference == "" ? "NULL" : SqlChampDeReference };
            foreach (BColumnHeader colonne in Columns)
            {
                // A column that is not a BrowseColumnHeader yields no expressions, so its count is
                // 0 and its cell is left unset.
                List<string> expressions = Expressions((colonne as BrowseColumnHeader)?.ChampSQL);
                nbChamps.Add(expressions.Count);
                champs.AddRange(expressions);
            }
            List<string> associees = Expressions(SqlAddColSelect);
            champs.AddRange(associees);
            string sql = "SELECT " + string.Join(", ", champs) + " FROM " + SqlAddTable;
            // Blank conditions are dropped and each remaining one is put in parentheses, so an OR
            // inside one cannot spread into the others.
            var conditions = new[] { SqlAddWhere, CurrentFilter.Condition, _ConditionLien, ConditionQuarantaine() }.Where(c => !string.IsNullOrWhiteSpace(c)).ToList();
            if (conditions.Count > 0)
                sql += " WHERE (" + string.Join(") AND (", conditions) + ")";
            // Groups by the position of every non-aggregate field. For [no_magasin, code_magasin,
            // sum(qte)] this gives "GROUP BY 1, 2".
            if (ActiveGroupeBy && champs.Any(c => _Agregat.IsMatch(c)))
                sql += " GROUP BY " + string.Join(", ", Enumerable.Range(1, champs.Count).Where(i => !_Agregat.IsMatch(champs[i - 1])));
            // More fields than the reference plus the associated ones means at least one column
            // expression exists, so order by 2. With no columns and two associated fields the
            // count is 3, equal to 2 + 1, so the order is by 1.
            sql += " ORDER BY " + (champs.Count > associees.Count + 1 ? "2" : "1");

            BeginUpdate();
            try
            {
                Items.Clear();
                // Without a database the list stays empty, but ApresConstructionListe is still
                // raised.
                if (LienSGBDM.SGBDM.Replicateur != null)
                    using (var cnx = new NpgsqlConnection(LienSGBDM.SGBDM.Replicateur.ConnectionString))
                    {
                        cnx.Open();
                        using (var reader = new NpgsqlCommand(sql, cnx).ExecuteReader())
                            while (reader.Read())
                            {
                                var ligne = new BListViewItem(Columns.Count) { Reference = Valeur(reader, 0) };
                                int champ = 1;
                                for (int c = 0; c < nbChamps.Count; c++)
                                {
                                    // One expression gives a scalar, several give an array, and
                                    // none leave the cell unset. In every case the offset advances
                                    // by the count.
                                    if (nbChamps[c] == 1)
                                        ligne.data[c].donnee = Valeur(reader, champ);
                                    else if (nbChamps[c] > 1)
                                        ligne.data[c].donnee = Enumerable.Range(champ, nbChamps[c]).Select(i => Valeur(reader, i)).ToArray();
                                    champ += nbChamps[c];
                                }
                                // The associated values are read after the last column expression.
                                ligne.CustomData = Enumerable.Range(champ, associees.Count).Select(i => Valeur(reader, i)).ToArray();
                                Items.Add(ligne);
                            }
                    }
                ApresConstructionListe?.Invoke(this, new EventBrowseArgs { Items = Items });
            }
            finally
            {
                EndUpdate();
            }
            int index = IndexReference(choix);
            // The row with the saved reference is selected, otherwise the first row, otherwise -1
            // for an empty list.
            Selected = index >= 0 ? index : Items.Count > 0 ? 0 : -1;
            if (ActiveFocus)
                Focus();
        }

        private static readonly Dictionary<string, bool> _TablesQuarantaine = new Dictionary<string, bool>();

        /// <summary>
        /// Les lignes mises en quarantaine sont écartées quand la référence est la clé d'une table de la liste qui a la colonne quarantaine
        /// </summary>
        private string ConditionQuarantaine()
        {
            // "m.no_magasin" gives table magasin with alias m. "no_vendeur" gives table vendeur,
            // and the alias is also vendeur.
            Match reference = Regex.Match(SqlChampDeReference, @"^(?:(\w+)\.)?no_(\w+)$");
            if (!reference.Success || LienSGBDM.SGBDM.Replicateur == null)
                return null;
            string table = reference.Groups[2].Value, alias = reference.Groups[1].Success ? reference.Groups[1].Value : table;
            // SqlAddTable must name the table on its own, or followed by its alias with an
            // optional AS, as in "magasin m"; otherwise no condition is added.
            if (!Regex.IsMatch(SqlAddTable, @"(^|[\s,(])" + table + (alias == table ? @"($|[\s,)])" : @"\s+(AS\s+)?" + alias + @"($|[\s,)])"), RegexOptions.IgnoreCase))
                return null;
            bool quarantaine;
            // Whether the table has a quarantaine column is cached per table name for all
            // instances under a lock. Only the first call for a table queries information_schema.
            lock (_TablesQuarantaine)
                if (!_TablesQuarantaine.TryGetValue(table, out quarantaine))
                    using (var cnx = new NpgsqlConnection(LienSGBDM.SGBDM.Replicateur.ConnectionString))
                    {
                        cnx.Open();
                        var cmd = new NpgsqlCommand("SELECT count(*) FROM information_schema.columns WHERE table_name = @t AND column_name = 'quarantaine'", cnx);
                        cmd.Parameters.AddWithValue("t", table);
                        _TablesQuarantaine[table] = quarantaine = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    }
            // For example "m.quarantaine = 0".
            return quarantaine ? alias + ".quarantaine = 0" : null;
        }

        private static object Valeur(NpgsqlDataReader Reader, int Index)
        {
            // A database null becomes null.
            return Reader.IsDBNull(Index) ? null : Reader.GetValue(Index);
        }

        /// <summary>
        /// Expressions d'une liste SQL séparées par des virgules hors parenthèses et textes
        /// </summary>
        private static List<string> Expressions(string Liste)
        {
            var resu = new List<string>();
            if (string.IsNullOrWhiteSpace(Liste))
                return resu;
            int niveau = 0, debut = 0;
            bool texte = false;
            for (int i = 0; i < Liste.Length; i++)
            {
                char c = Liste[i];
                // Quotes switch text mode on and off, and a doubled quote switches it twice. For
                // "a, coalesce(b, 'x,y'), c" the result is ["a", "coalesce(b, 'x,y')", "c"].
                if (c == '\'')
                    texte = !texte;
                else if (!texte && c == '(')
                    niveau++;
                else if (!texte && c == ')')
                    niveau--;
                else if (!texte && niveau == 0 && c == ',')
                {
                    resu.Add(Liste.Substring(debut, i - debut).Trim());
                    debut = i + 1;
                }
            }
            // The last segment is always added, so "a," gives "a" and "".
            resu.Add(Liste.Substring(debut).Trim());
            return resu;
        }
    }

    /// <summary>
    /// Filtre courant d'une liste : une condition SQL ajoutée à sa requête
    /// </summary>
    public class BrowseFiltre
    {
        /// <summary>
        /// "" means no filter, and Browse drops blank conditions.
        /// </summary>
        public string Condition = "";

        public void ResetFilter()
        {
            Condition = "";
        }
    }
}
