/*
 * Column type for Browse whose ChampSQL holds one or more SQL expressions, together with the
 * AutoFormat.ForceFormat presets. For amount types ForceFormat adds the currency flag and appends
 * a symbol expression to an existing ChampSQL. For the other types it sets a casing flag and, only
 * when ChampSQL is still empty, fills it with the preset field prefixed by the alias.
 */
using Listes;
using RepCommon;

namespace Browse
{
    /// <summary>
    /// Colonne d'une liste SQL : ChampSQL donne ses expressions (plusieurs, séparées par des virgules, pour un procStyle)
    /// </summary>
    public class BrowseColumnHeader : BColumnHeader
    {
        public string ChampSQL { get; set; } = "";
        public bool AutoGt { get; set; }
        public int ImageIndex { get; set; }
        public string InfoToolTip { get; set; }
    }

    public enum FormatHeaderType
    {
        Devise_W,
        MonnaieCode,
        MagCode,
        ArticleCode,
        ModeleRef,
        ModeleLib,
        CritereLib,
        CollectionLib,
        MarqueName,
        ProductRfs,
        ProductSaison,
        ProductCategorie1,
        ProductCategorie2,
        ProductCategorie3,
        ProductCategorie4
    }

    /// <summary>
    /// Présentations types des colonnes : le champ d'une table (par son alias) et sa casse,
    /// ou pour un montant le symbole de sa monnaie ajouté à ses champs
    /// </summary>
    public static class AutoFormat
    {
        public static void ForceFormat(BColumnHeader Colonne, FormatHeaderType Type, params string[] Alias)
        {
            var colonne = Colonne as BrowseColumnHeader;
            // Only the first alias is used. No alias, or "", gives no prefix.
            string alias = Alias.Length > 0 && Alias[0] != "" ? Alias[0] + "." : "";
            string champ = null;
            switch (Type)
            {
                // Appends alias.symbole as a second expression, so Browse stores the cell as an
                // array. Nothing is appended to an empty ChampSQL.
                case FormatHeaderType.Devise_W:
                    Colonne.FormatChamp |= ColumnCasing.Devise;
                    if (colonne != null && colonne.ChampSQL != "")
                        colonne.ChampSQL += ", " + alias + "symbole";
                    return;
                case FormatHeaderType.MonnaieCode:
                    Colonne.FormatChamp |= ColumnCasing.Devise;
                    if (colonne != null && colonne.ChampSQL != "")
                        colonne.ChampSQL += ", (SELECT symbole FROM monnaies WHERE monnaies.no_monnaies = " + alias + "no_monnaies)";
                    return;
                case FormatHeaderType.MagCode: champ = "code_magasin"; break;
                case FormatHeaderType.ModeleRef: champ = "code_modele"; break;
                case FormatHeaderType.ModeleLib: champ = "mod_libelle"; break;
                case FormatHeaderType.CritereLib: champ = "crit_libelle"; break;
                case FormatHeaderType.CollectionLib: champ = "col_libelle"; break;
                case FormatHeaderType.MarqueName: champ = "marque_nom"; break;
                case FormatHeaderType.ProductRfs: champ = "code_rfs"; break;
                case FormatHeaderType.ProductSaison: champ = "saison"; break;
                case FormatHeaderType.ProductCategorie1: champ = "categorie1"; break;
                case FormatHeaderType.ProductCategorie2: champ = "categorie2"; break;
                case FormatHeaderType.ProductCategorie3: champ = "categorie3"; break;
                case FormatHeaderType.ProductCategorie4: champ = "categorie4"; break;
            }
            // Code types get UpperCase and the others get First. ArticleCode gets the casing, but
            // since no case sets its field, its ChampSQL is left unchanged.
            Colonne.FormatChamp |= Type == FormatHeaderType.MagCode || Type == FormatHeaderType.ArticleCode || Type == FormatHeaderType.ModeleRef || Type == FormatHeaderType.ProductRfs
                ? ColumnCasing.UpperCase : ColumnCasing.First;
            // An existing ChampSQL is kept. MagCode with alias "m" on an empty column gives
            // "m.code_magasin".
            if (colonne != null && colonne.ChampSQL == "" && champ != null)
                colonne.ChampSQL = alias + champ;
        }
    }
}
