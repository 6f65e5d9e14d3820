/*
 * Prepares an inventory for the stores and articles selected by its saved filter. It does this
 * either as one inventory per store or as a single inventory covering every selected store. Run
 * resolves the store list and calls Prepare once per inventory to build. Prepare first upserts the
 * header in the Preparation state and aligns the invmagasin rows with the store list. It then
 * fills qsr and pamp store by store, committing after each store. Finally it rebuilds the critmod
 * list and the totals, and sets the state to Cloture at 100 %.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LoadResources;
using Npgsql;
using ralrifen_Systeme.Utilitaire;
using RepCommon;
using RepGestionBase;

namespace norteRo.Utilitaire.Inventaires
{
    /// <summary>
    /// Préparation d'inventaire, exécutée par le réplicateur : pour la date, les magasins et le filtre de l'inventaire, elle écrit
    /// le stock informatique (qsr) et le coût (pamp) de chaque article retenu, les totaux et l'avancement
    /// </summary>
    public class TacheCronPrepInv : CronTacheWithArgs<Inventaire>
    {
        public override string LogName => "PrepInv";

        protected override void Run(ContexteReplicateur ctx, CronTacheRunOutArgs OutArgs)
        {
            Inventaire inventaire = _Configuration;
            var filtre = new ExtractionWindow.FrontEndFilterComponent();
            // The FROM clause fixes the tables the filter joins, so that the Filtre.GetSQL call in
            // Prepare selects from article, critmod and modele.
            filtre.FilterQuery("FROM article, critmod, modele");
            filtre.XMLFilter = inventaire.XMLFilter;
            // A null store filter adds no condition, so every store not in quarantine is kept.
            Filters.Extractor.Filter filtreMagasins = filtre.GetRawFilter("Magasin");
            var magasins = new List<KeyValuePair<long, string>>();
            // Stores are sorted by code_magasin. The first one in the array also supplies
            // no_monnaies when Prepare inserts a new header.
            ctx.SQLReader("SELECT no_magasin, nom FROM magasin WHERE quarantaine = 0" + (filtreMagasins == null ? "" : " AND " + filtreMagasins.CalculFiltreSQL("no_magasin")) +
                " ORDER BY code_magasin", r => magasins.Add(new KeyValuePair<long, string>(r.DataReader.GetInt64(0), r.DataReader.GetString(1))));
            // Throwing here stops the task before any header is written.
            if (magasins.Count == 0)
                throw new Exception(LoadPack.Translate("Aucun magasin à inventorier"));

            // Per-store mode applies only when no inventory number is set. With an existing
            // number, one inventory covers all stores. For example, three stores give three
            // inventories named "Name - store name".
            if (inventaire.UnInvParMagasin && inventaire.NoInvent == "")
                foreach (var magasin in magasins)
                {
                    // The shared filter is narrowed to the current store. Each Prepare then saves
                    // an XMLFilter and selects articles for that store only, and the next pass
                    // overwrites the narrowing.
                    filtre.ExcludeAll("Magasin");
                    filtre.Include("Magasin", magasin.Key.ToString());
                    Prepare(ctx, inventaire, null, inventaire.Name + " - " + magasin.Value, new[] { magasin.Key }, filtre);
                }
            else
                Prepare(ctx, inventaire, inventaire.NoInvent == "" ? (long?)null : Convert.ToInt64(inventaire.NoInvent), inventaire.Name, magasins.Select(m => m.Key).ToArray(), filtre);
            OutArgs.Message = LoadPack.StringFormat("Inventaire « {0} » préparé", inventaire.Name);
        }

        /// <summary>
        /// Runs every statement in one transaction. If a statement throws, Commit is skipped and
        /// disposing the transaction rolls back the earlier statements.
        /// </summary>
        private static void Execute(NpgsqlConnection cnx, params string[] Requetes)
        {
            using (var tr = cnx.BeginTransaction())
            {
                foreach (string requete in Requetes)
                    new NpgsqlCommand(requete, cnx, tr).ExecuteNonQuery();
                tr.Commit();
            }
        }

        private static void Prepare(ContexteReplicateur ctx, Inventaire Inventaire, long? NoInvent, string Libelle, long[] Magasins, ExtractionWindow.FrontEndFilterComponent Filtre)
        {
            using (var cnx = ctx.OpenConnexion())
            {
                // Without a given number, the inventory takes the next no_seq value, the same
                // sequence that numbers the invmagasin rows.
                long no = NoInvent ?? (long)new NpgsqlCommand("SELECT nextval('no_seq')", cnx).ExecuteScalar();
                // The date is a quoted SQL literal, spliced into the stock-at-date expression.
                // mags is the IN list of store numbers.
                string date = "'" + StringSQL.FormatSQLDate(Inventaire.Date) + "'", mags = StringSQL.GenerationIN(Magasins);
                // On conflict, newformat and no_monnaies keep their stored values. Progress is
                // reset to 0 and the state goes back to Preparation. If the first store has no
                // no_monnaies, COALESCE falls back to the constant.
                var entete = new NpgsqlCommand("INSERT INTO invent (no_invent, libelle, date, state, percentprepa, date_derniere_prepa, newformat, xmlfilter, no_monnaies) " +
                    "VALUES (@no, @libelle, @date, @state, 0, @prepa, true, @filtre, COALESCE((SELECT no_monnaies FROM magasin WHERE no_magasin = @mag), 16384)) " +
                    "ON CONFLICT (no_invent) DO UPDATE SET libelle = @libelle, date = @date, state = @state, percentprepa = 0, date_derniere_prepa = @prepa, xmlfilter = @filtre", cnx);
                entete.Parameters.AddWithValue("no", no);
                entete.Parameters.AddWithValue("libelle", Libelle);
                // Only the day part of the inventory date is stored.
                entete.Parameters.AddWithValue("date", Inventaire.Date.Date);
                entete.Parameters.AddWithValue("state", (int)InventaireStates.Preparation);
                entete.Parameters.AddWithValue("prepa", StringSQL.FormatSQLDateTime(DateTime.Now));
                entete.Parameters.AddWithValue("filtre", Filtre.XMLFilter);
                entete.Parameters.AddWithValue("mag", Magasins[0]);
                // The header upsert and the store alignment commit together, or neither does.
                using (var tr = cnx.BeginTransaction())
                {
                    entete.Transaction = tr;
                    entete.ExecuteNonQuery();
                    // Article rows are deleted before their invmagasin rows. With KeepQty false,
                    // every article row of the inventory is deleted and later reinserted with qsi
                    // 0. With KeepQty true, only the rows of removed stores go. Stores missing
                    // from invmagasin are then added.
                    foreach (string requete in new[]
                    {
                        "DELETE FROM invnewarticle WHERE no_invmagasin IN (SELECT no_invmagasin FROM invmagasin WHERE no_invent = " + no +
                            (Inventaire.KeepQty ? " AND no_magasin NOT IN (" + mags + "))" : ")"),
                        "DELETE FROM invmagasin WHERE no_invent = " + no + " AND no_magasin NOT IN (" + mags + ")",
                        "INSERT INTO invmagasin (no_invmagasin, no_invent, no_magasin) SELECT nextval('no_seq'), " + no + ", m.no_magasin FROM magasin AS m WHERE m.no_magasin IN (" + mags +
                            ") AND NOT EXISTS (SELECT 1 FROM invmagasin AS im WHERE im.no_invent = " + no + " AND im.no_magasin = m.no_magasin)"
                    })
                        new NpgsqlCommand(requete, cnx, tr).ExecuteNonQuery();
                    tr.Commit();
                }
                ctx.Logs.Info("Préparation de l'inventaire {0} ({1}) au {2:d}", no, Libelle, Inventaire.Date);

                for (int i = 0; i < Magasins.Length; i++)
                {
                    // The cancel check runs before each store. Stores already processed stay
                    // committed, and the header stays in the Preparation state.
                    ctx.ProgressTraitment.CancelCheck();
                    string invmagasin = "(SELECT no_invmagasin FROM invmagasin WHERE no_invent = " + no + " AND no_magasin = " + Magasins[i] + ")";
                    // The UPDATE refreshes qsr and pamp on rows kept from a previous run. The
                    // INSERT adds the filtered articles of this store that are not yet present,
                    // with qsi 0. Progress is 100*(i+1)/(n+1) in integer arithmetic: with 3 stores
                    // this gives 25, 50, 75, leaving 100 to the final step.
                    Execute(cnx,
                        "UPDATE invnewarticle AS ia SET qsr = " + MetierInventaire.StockALaDate("a", date) + ", pamp = a.pamp FROM article AS a WHERE a.no_article = ia.no_article AND ia.no_invmagasin = " + invmagasin,
                        "INSERT INTO invnewarticle (no_invmagasin, no_article, qsr, qsi, pamp) " + Filtre.GetSQL(invmagasin + ", article.no_article, " + MetierInventaire.StockALaDate("article", date) + ", 0, article.pamp") +
                            " AND article.no_magasin = " + Magasins[i] + " AND NOT EXISTS (SELECT 1 FROM invnewarticle AS e WHERE e.no_invmagasin = " + invmagasin + " AND e.no_article = article.no_article)",
                        "UPDATE invent SET percentprepa = " + (100 * (i + 1) / (Magasins.Length + 1)) + " WHERE no_invent = " + no);
                }

                // The critmod list is rebuilt from the distinct critmod of the inventory's
                // articles, before the totals are computed and the inventory is marked Cloture at
                // 100 %.
                Execute(cnx,
                    "DELETE FROM invnewcritmod WHERE no_invent = " + no,
                    "INSERT INTO invnewcritmod (no_invent, no_critmod) SELECT DISTINCT " + no + ", a.no_critmod FROM invnewarticle AS ia JOIN invmagasin AS im USING(no_invmagasin) " +
                        "JOIN article AS a USING(no_article) WHERE im.no_invent = " + no,
                    MetierInventaire.SQLTotaux(no.ToString()),
                    "UPDATE invent SET state = " + (int)InventaireStates.Cloture + ", percentprepa = 100, date_derniere_prepa = '" + StringSQL.FormatSQLDateTime(DateTime.Now) +
                        "' WHERE no_invent = " + no);
            }
        }
    }
}
