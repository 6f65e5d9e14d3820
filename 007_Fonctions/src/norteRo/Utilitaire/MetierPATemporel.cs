/*
 * Recomputes, article by article, the purchase prices on posted stock documents and the article's
 * weighted average cost (pamp) by replaying every posted line in value-date order. The two
 * ReCalCul overloads choose the articles, either by modification date or from a given list, and
 * pass them to _ReCalCul. _ReCalCul streams one union query and keeps a running stock quantity and
 * value; _DefMiseJour prices lines at that running average, and exits larger than the stock wait
 * in a pending list until _TraiementDetEnplus replays them after the next stock input. At each
 * article boundary, SendModification turns changed prices into replicated updates, logs them,
 * rewrites the pamp when it differs and resets the running state. Calcul repeats these passes
 * while transfer repricing is enabled, until a pass changes nothing or a penalty counter stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RepGestionBase;
using RepGestionSQL;
using RepCommon;
using RepGestionBase.Replication;
using TemplateObjet.API;
using ralrifen_Systeme.Parametre;
using norteRo.Metier.Preference;
using static norteRo.Metier.Mouvement.MetierMvt;
using static RepCommon.Constantes;
using static RepCommon.ProcedureFormatage;
using TemplateObjet.ParamsControl;
using LoadResources;

namespace norteRo.Utilitaire
{
    /// <summary>
    /// Has no fields. All per-run state lives in locals of _ReCalCul and is passed to the helpers
    /// by ref, so one instance can serve successive passes, as Calcul does.
    /// </summary>
    public class MetierPATemporel
    {
        /// <summary>
        /// Selects the articles touched since dateRef and recomputes them, returning the number of
        /// price changes sent. A null dateRef, or one before 1980-01-01, falls back to the exercise
        /// end date, so a call without a date scans everything modified since that date.
        /// </summary>
        public Int32 ReCalCul(ContexteMetier ContexteMetier, ParametrePATemporel ParametrePATemporel, DateTime? dateRef = null, int boucle = 1)
        {
            Int32 cptmodif = 0;
            // Nothing is recalculated unless the context reports IsTLR. The call then returns 0,
            // which makes Calcul stop after its first pass.
            if (!ContexteMetier.IsTLR)
                return cptmodif;

            // Opens the PA-Temp log scope. Every step and info message of the pass goes under it,
            // including those written later from _ReCalCul and SendModification.
            using (ContexteMetier.UseLog("PA-Temp", true))
            {
                // Shows the pass number as the current step; _ReCalCul later rewrites this step
                // with the progress percentage appended.
                ContexteMetier.Logs.DoStep($"Boucle : {boucle} ");

                // Exercise end date. Here it is the lower bound on value dates for selecting
                // articles; later it is the cutoff below which lines are left alone unless
                // modifFinExercice is set.
                DateTime dateexercice = MetierParametre.DateExercice(ContexteMetier);
                List<Int64> noaticles = new List<long>();
                //--------------------------------------------------------------------------------
                if (dateRef == null || dateRef < new DateTime(1980, 01, 01))
                {
                    dateRef = dateexercice;
                }

                ContexteMetier.Logs.Info("Date de référence {0:d}", dateRef);
                ContexteMetier.Logs.Info("Date de fin d'exercice de reférence {0:d}", dateexercice);
                //--------------------------------------------------------------------------------
                ContexteMetier.Logs.Info("Modifier les données antérieures à la date de fin d'exercice : {0}", ParametrePATemporel.modifFinExercice ? "oui" : "non");
                ContexteMetier.Logs.Info("Modifier les bons de transfert récepteur si c'est possible : {0}", ParametrePATemporel.reclaculTransfertFull ? "oui" : "non");
                // An article is picked when it has a stock movement with t_flag_type up to 127, a
                // store movement line or a sale line that was modified on or after dateRef and
                // whose value date is on or after the exercise end date. UNION removes duplicates,
                // so each article number appears once in the list.
                noaticles = ContexteMetier.SqlQueryListInt64($@"SELECT no_article FROM detmvt WHERE t_lastmodif >= '{StringSQL.FormatSQLDate(dateRef.Value)}' and t_datevaleur is not null and t_datevaleur >= '{StringSQL.FormatSQLDate(dateexercice)}' and t_flag_type <= 127" +
                    $" UNION SELECT no_article FROM mvtdet WHERE t_lastmodif >= '{StringSQL.FormatSQLDate(dateRef.Value)}' and t_datevaleur is not null and t_datevaleur >= '{StringSQL.FormatSQLDate(dateexercice)}'" +
                    $" UNION SELECT no_article FROM detvte WHERE t_lastmodif >= '{StringSQL.FormatSQLDate(dateRef.Value)}' and date_vte is not null and date_vte >= '{StringSQL.FormatSQLDate(dateexercice)}'");
                cptmodif = _ReCalCul(ContexteMetier, ParametrePATemporel, noaticles, dateexercice, boucle);
            }
                return cptmodif;

        }
        /// <summary>
        /// Same pass as the date overload, but for a caller-supplied article list with no date
        /// filter on which articles are taken. The list goes through unchanged, so an empty list
        /// makes _ReCalCul return 0.
        /// </summary>
        public Int32 ReCalCul(ContexteMetier ContexteMetier, ParametrePATemporel ParametrePATemporel, List<Int64> noaticles, int boucle = 1)
        {
            Int32 cptmodif = 0;
            if (!ContexteMetier.IsTLR)
                return cptmodif;

            using (ContexteMetier.UseLog("PA-Temp", true))
            {
                ContexteMetier.Logs.DoStep($"Boucle : {boucle} ");

                DateTime dateexercice = MetierParametre.DateExercice(ContexteMetier);
                //--------------------------------------------------------------------------------

                ContexteMetier.Logs.Info("Liste d'articles");
                ContexteMetier.Logs.Info("Date de fin d'exercice de reférence {0:d}", dateexercice);
                //--------------------------------------------------------------------------------
                ContexteMetier.Logs.Info("Modifier les données antérieures à la date de fin d'exercice : {0}", ParametrePATemporel.modifFinExercice ? "oui" : "non");
                ContexteMetier.Logs.Info("Modifier les bons de transfert récepteur si c'est possible : {0}", ParametrePATemporel.reclaculTransfertFull ? "oui" : "non");

                cptmodif = _ReCalCul(ContexteMetier, ParametrePATemporel, noaticles, dateexercice, boucle);
            }

            return cptmodif;
        }

        /// <summary>
        /// Core of a pass. It builds one query that returns, for each listed article, a
        /// consolidation row followed by all posted lines, each tagged with a numeric type, and
        /// reads it in order. The callback groups rows by article, folds them into running totals
        /// and collects the lines whose price must change; SendModification applies them per
        /// article. Invoiced transfers left unchanged, and changed lines on documents that are not
        /// closed, are gathered across all articles and logged once at the end. Returns the count
        /// of changes.
        /// </summary>
        public Int32 _ReCalCul(ContexteMetier ContexteMetier, ParametrePATemporel ParametrePATemporel, List<Int64> noaticles, DateTime dateexercice, int boucle = 1)
        {
            int cptmodif = 0;
            // An empty list returns before any query is built or run.
            if (noaticles.Count == 0)
                return cptmodif;
            // Every branch of the union selects the same 17 columns in the same order. Column
            // names come from the first branch, so the type 4 branch's last column, aliased
            // isavoir, is still read back as soustype.
            StringBuilder sql = new StringBuilder();
            //détail
            sql.Append("SELECT type, no, paht, qte, datevaleur, keytlr, no_magasin, no_article, pamp, isfacture, iscloture, no_mvtdetc, coef_pa, manuel ," +
                " politiqueprixcession, pcf, soustype ");
            sql.Append(" FROM (");
            // Type -1, one row per article, carries the article's current pa, stock, pamp and
            // pa_hc (as pcf). Its constant 1900-01-01 value date sorts it ahead of every real
            // line, so it seeds the article's state before any movement is replayed.
            sql.AppendFormat("SELECT -1 as type, 0 as no, d.pa as paht, d.stock as qte, '1900-01-01'::date as datevaleur, 0 as keytlr," +
                " d.no_magasin, d.no_article, d.pamp as pamp, false as isfacture, false as iscloture, 0 as no_mvtdetc , 0 as coef_pa, 0 as manuel, 0 as politiqueprixcession, pa_hc as pcf," +
                $" 0 as soustype\r\nFROM article as d \r\nWHERE d.no_article IN({StringSQL.GenerationIN(noaticles)})");
            sql.Append(" UNION ALL ");
            // Type 0 covers posted stock movements with t_flag_type up to 127 on non-cancelled
            // headers; they feed the running average at their own price. iscloture is true when
            // the header's maj is 2.
            sql.AppendFormat("SELECT 0 as type, no_detmvt as no, d.pa as paht, d.qt_liv as qte, e.date_ent as datevaleur," +
                " e.keytlr as keytlr, e.no_magasin, d.no_article, 0 as pamp, false as isfacture, e.maj = 2 as iscloture, 0 as no_mvtdetc , 0 as coef_pa, 0 as manuel, 0 as politiqueprixcession, pa_hc as pcf," +
                " 0 as soustype\r\nFROM detmvt as d " +
                "\r\nLEFT JOIN ligmvt AS l USING(no_ligmvt)" +
                "\r\nLEFT JOIN entmvt As e USING(no_entmvt)" +
                "\r\nWHERE d.t_flag_type <= 127 and d.t_maj = 2 and e.annulation = false and d.no_article IN({0})", StringSQL.GenerationIN(noaticles));
            sql.Append(" UNION ALL ");
            // Type 1 covers posted lines with t_flag_type from 128 to 255, except 133 and 134.
            // They are handled as receipts whose pa is revalued at the running average, and pcf is
            // set to 0 for them.
            sql.AppendFormat("SELECT 1 as type, no_detmvt as no, d.pa as paht, d.qt_liv as qte, e.date_ent as datevaleur," +
                " e.keytlr as keytlr, e.no_magasin, d.no_article, 0 as pamp, false as isfacture, e.maj = 2 as iscloture, 0 as no_mvtdetc , 0 as coef_pa, 0 as manuel, 0 as politiqueprixcession," +
                " 0 as pcf, 0 as soustype " +
                " \r\nFROM detmvt as d " +
                "\r\nLEFT JOIN ligmvt AS l USING(no_ligmvt)" +
                "\r\nLEFT JOIN entmvt As e USING(no_entmvt)" +
                "\r\nWHERE d.t_flag_type > 127 and d.t_flag_type < 256" +
                " and d.t_maj = 2 and e.annulation = false and NOT(t_flag_type >= 133 and t_flag_type <= 134) and d.no_article IN({0})", StringSQL.GenerationIN(noaticles));
            sql.Append(" UNION ALL ");
            // Type 2 covers posted lines with t_flag_type 133 or 134. The callback treats them
            // either as revalued receipts or as plain stock inputs, depending on recalculRF.
            sql.Append("SELECT 2 as type, no_detmvt as no, d.pa as paht, d.qt_liv as qte, e.date_ent as datevaleur, e.keytlr as keytlr, e.no_magasin, d.no_article, 0 as pamp, false as isfacture, e.maj = 2 as iscloture, 0 as no_mvtdetc , 0 as coef_pa, 0 as manuel, 0 as politiqueprixcession, 0 as pcf, 0 as soustype");
            sql.Append("\r\nFROM detmvt as d " +
                "\r\nLEFT JOIN ligmvt AS l USING(no_ligmvt)" +
                "\r\nLEFT JOIN entmvt As e USING(no_entmvt)" +
                $"\r\nWHERE d.t_flag_type >= 133 and d.t_flag_type <= 134 and d.t_maj = 2 and e.annulation = false and d.no_article IN({StringSQL.GenerationIN(noaticles)})");
            sql.Append(" UNION ALL ");
            // Type 5 covers posted sale lines, with pamp as the price and the sale date as the
            // value date. The callback negates qt_vte, so a sale becomes an exit and a negative
            // sale quantity becomes an entry.
            sql.AppendFormat("SELECT 5 as type, no_detvte as no, pamp as paht, d.qt_vte as qte, e.date_vte as datevaleur, l.keytlr as keytlr, e.no_magasin, d.no_article, 0 as pamp, false as isfacture, false as iscloture, 0 as no_mvtdetc , 0 as coef_pa, 0 as manuel, 0 as politiqueprixcession," +
                " 0 as pcf, 0 as soustype" +
                "\r\nFROM detvte as d " +
                "\r\nLEFT JOIN ligvte AS l USING(no_ligvte)" +
                "\r\nLEFT JOIN entvte As e USING(no_entvte) " +
                $"\r\nWHERE d.maj = 2 and d.no_article IN({StringSQL.GenerationIN(noaticles)})");
            sql.Append(" UNION ALL ");
            // Type 4 covers outgoing transfer lines (t_typeent 64 or sous-type EmissionRet), with
            // the quantity signed by t_sens. The query joins the mvtmagasin of the same mvtent in
            // the linked store (typeent 128 or sous-type ReceptionRet), then the line there with
            // the same critmod and size label, giving no_mvtdetc, the counterpart line (0 when
            // none). isfacture is true when a non-cancelled invoice is linked to the store
            // movement. Headers whose soustype has all low 16 bits set are excluded.
            sql.AppendFormat("SELECT 4 as type, d.no_mvtdet as no, d.paht as paht, d.qt_mvt * d.t_sens as qte, e.datevaleur as datevaleur," +
                " e.keytlr as keytlr, e.no_magasin, d.no_article, 0 as pamp, (SELECT count(*) FROM mvtmagasinfacture as mf LEFT JOIN facture as f USING(no_facture) WHERE mf.no_mvtmagasin = e.no_mvtmagasin and t_annulation = false) != 0 as isfacture," +
                " e.maj = 2 as iscloture, coalesce(d2.no_mvtdet, 0) as no_mvtdetc, e.coef_pa, d.manuel, me.politiqueprixcession, 0 as pcf, " +
                " d.t_soustype as isavoir" +
                "\r\nFROM mvtdet as d " +
                "\r\nLEFT JOIN article as a USING(no_article)" +
                "\r\nLEFT JOIN mvtlig AS l USING(no_mvtlig)" +
                "\r\nLEFT JOIN mvtmagasin As e USING(no_mvtmagasin) " +
                "\r\nLEFT JOIN mvtent as me USING(no_mvtent)" +
                "\r\nLEFT JOIN mvtmagasin as mm2 ON(mm2.no_mvtent = e.no_mvtent and mm2.no_magasin = e.no_magasinlien and mm2.no_magasinlien = e.no_magasin and (mm2.typeent = {2} or mm2.soustype = {4}))" +
                "\r\nLEFT JOIN mvtlig as l2 ON(l2.no_mvtmagasin = mm2.no_mvtmagasin and l2.no_critmod = l.no_critmod)" +
                "\r\nLEFT JOIN article as a2 ON(a2.no_libtaille = a.no_libtaille and a2.no_magasin = mm2.no_magasin and a2.no_critmod = l2.no_critmod)" +
                "\r\nLEFT JOIN mvtdet as d2 ON(d2.no_mvtlig = l2.no_mvtlig and d2.no_article = a2.no_article)" +
                "\r\nWHERE d.t_maj = 2" +
                " and e.annulation = false and (e.soustype & 65535) != 65535 and (d.t_typeent = {1} or d.t_soustype = {3}) and d.no_article IN({0})",
                StringSQL.GenerationIN(noaticles),
                64, 128, (int)TypeUniversalMvt.EmissionRet, (int)TypeUniversalMvt.ReceptionRet);
            sql.Append(" UNION ALL ");
            // Type 3 covers incoming transfer lines (t_typeent 128) with their signed quantity and
            // paht. Like type 0, they feed the running average at their own price.
            sql.AppendFormat("SELECT 3 as type, no_mvtdet as no, d.paht as paht, d.qt_mvt * d.t_sens as qte, e.datevaleur as datevaleur," +
                " e.keytlr as keytlr, e.no_magasin, d.no_article, 0 as pamp, false as isfacture, e.maj = 2 as iscloture, 0 as no_mvtdetc , 0 as coef_pa, 0 as manuel " +
                ", 0 as politiqueprixcession, 0 as pcf, 0 as soustype" +
                "\r\nFROM mvtdet as d " +
                "\r\nLEFT JOIN mvtlig AS l USING(no_mvtlig)" +
                "\r\nLEFT JOIN mvtmagasin As e USING(no_mvtmagasin) " +
                "\r\nWHERE d.t_maj = 2" +
                " and d.t_typeent = {1} and e.annulation = false and (e.soustype & 65535) != 65535 and d.no_article IN({0})",
                StringSQL.GenerationIN(noaticles), 128);
            sql.Append(" UNION ALL ");
            // Type 6 covers lines with t_typeent 192. They carry the same invoice, closing,
            // coefficient, entry-mode and transfer-policy columns as type 4, but no counterpart
            // line.
            sql.Append("SELECT 6 as type, no_mvtdet as no, d.paht as paht, d.qt_mvt * d.t_sens as qte, e.datevaleur as datevaleur, e.keytlr as keytlr, e.no_magasin, d.no_article, 0 as pamp, (SELECT count(*) FROM mvtmagasinfacture as mf LEFT JOIN facture as f USING(no_facture) WHERE mf.no_mvtmagasin = e.no_mvtmagasin and t_annulation = false) != 0 as isfacture, e.maj = 2 as iscloture, 0 as no_mvtdetc, e.coef_pa, d.manuel, me.politiqueprixcession, 0 as pcf, 0 as soustype  ");
            sql.Append("\r\nFROM mvtdet as d " +
                "\r\nLEFT JOIN mvtlig AS l USING(no_mvtlig)" +
                "\r\nLEFT JOIN mvtmagasin As e USING(no_mvtmagasin) " +
                "\r\nLEFT JOIN mvtent as me USING(no_mvtent)" +
                "\r\nWHERE d.t_maj = 2" +
                $" and e.annulation = false and (e.soustype & 65535) != 65535 and d.t_typeent = 192 and d.no_article IN({StringSQL.GenerationIN(noaticles)})");
            // Rows arrive grouped by article and, inside an article, by value date. On the same
            // date the type number decides the order, so stock movements (0) are replayed before
            // receipts (1), transfers and sales; keytlr and the line number then keep the order
            // stable.
            sql.Append(") as liste ORDER BY no_article, datevaleur, type, keytlr, no");

            // Article and store of the group being read. They stay null until the first row, so
            // the first SendModification call returns at once.
            Int64? no_article = null;
            Int64? no_magasin = null;
            // Running stock quantity and stock value of the current article. They are passed by
            // ref so that _DefMiseJour and SendModification can update and reset them.
            int qtetotal = 0;
            decimal valeurtotal = 0;
            // Last non-zero purchase price seen. It prices an entry when the running stock is zero
            // or negative, and becomes the pamp when no positive average exists.
            decimal dernierpa = 0;
            decimal pampold = 0;
            // detmodif collects lines that received a recomputed price. detenplus holds exits that
            // exceeded the running stock, in arrival order, until enough stock comes in.
            List<Infos> detmodif = new List<Infos>();
            List<Infos> detenplus = new List<Infos>();
            // Taken from the consolidation row and then from each type 0 movement; it is copied
            // into every Infos built after it.
            decimal pcf = 0;
            int stock = 0;

            // Filled by SendModification over all articles of the pass: invoiced transfer lines
            // left unchanged, and changed transfer or receipt lines whose document is not closed.
            List<Int64> fac = new List<Int64>();
            List<Int64> nonClotureTra = new List<Int64>();
            List<Int64> nonClotureRecep = new List<Int64>();

            Int64 cptarticles = 0;
            decimal progression = 0;
            // The query is read on a separate connection, so the nested queries and replicator
            // sends that SendModification makes on ContexteMetier from inside the callback do not
            // use the connection that holds the open reader.
            using (ContexteMetier cmtemp = ContexteMetier.GetNewConnexion())
            {
                cmtemp.SQLReader(sql.ToString(), data =>
                {
                    // qte and type are read first because rows with zero quantity are dropped
                    // before they can start a new article group. The type -1 row is never dropped,
                    // so its consolidation values are always loaded.
                    int _qte = data.DataReader.GetInt32(data.DataReader.GetOrdinal("qte"));
                    int _type = data.DataReader.GetInt32(data.DataReader.GetOrdinal("type"));
                    if (_qte == 0 && _type != -1) // Gestion des articles qui n'ont jamais eu de mouvements mais avec un pamp différent, il faut lancer le TLR pour fixer leur prix.
                        return;

                    Int64 _no_article = data.DataReader.GetInt64(data.DataReader.GetOrdinal("no_article"));
                    // A new article number closes the previous group: its results are sent, then
                    // the group variables switch to this article. This depends on the ORDER BY
                    // keeping each article's rows together.
                    if (_no_article != no_article)
                    {
                        cptarticles++;
                        // Example: the 3rd of 8 articles gives 3/8*1000 = 375, shown as the
                        // percentage of 0.375. The step is only rewritten when the truncated value
                        // moves, so a long list does not log on every article.
                        if (progression != Math.Truncate((decimal)cptarticles / noaticles.Count * 1000M))
                        {
                            progression = Math.Truncate((decimal)cptarticles / noaticles.Count * 1000M);
                            ContexteMetier.Logs.DoStep($"Boucle : {boucle} -> {(progression / 1000):p} ");
                        }
                        cptmodif += SendModification(ContexteMetier, no_article, no_magasin, detenplus, detmodif, ref qtetotal, ref valeurtotal, ref dernierpa,
                            pampold, ParametrePATemporel, dateexercice, stock, fac, nonClotureTra, nonClotureRecep);

                        no_article = _no_article;
                        // The store comes from the article's first row, the type -1 row, and
                        // routes the replicated line updates.
                        no_magasin = data.DataReader.GetInt64(data.DataReader.GetOrdinal("no_magasin"));
                    }

                    decimal paht = data.DataReader.GetDecimal(data.DataReader.GetOrdinal("paht"));
                    Int64 no = data.DataReader.GetInt64(data.DataReader.GetOrdinal("no"));

                    switch (_type)
                    {
                        // Seeds the group from the article itself. qtetotal and valeurtotal are
                        // not seeded; they start at zero, so the stock is rebuilt only from the
                        // replayed lines.
                        case -1: // Consolidation
                            dernierpa = paht;
                            pampold = data.DataReader.GetDecimal(data.DataReader.GetOrdinal("pamp"));
                            pcf = data.DataReader.GetDecimal(data.DataReader.GetOrdinal("pcf"));
                            stock = _qte;
                            break;
                        case 0: // Mouvement
                        case 3: // Transfert Récepteur
                            // Type 0 and 3 lines move the running average by adding their quantity
                            // at their own price. Example: 10 units at 5 added to 10 units worth
                            // 60 give 20 units worth 110, an average of 5.5.
                            qtetotal += _qte;
                            valeurtotal += _qte * paht;
                            // Type 2 also arrives here through goto case 0 when recalculRF is off.
                            // It then only adds to the totals, without updating dernierpa or
                            // replaying pending exits.
                            if (_type != 2)
                            {
                                bool _iscloture = data.DataReader.GetBoolean(data.DataReader.GetOrdinal("iscloture"));
                                DateTime _datevaleur = data.DataReader.GetDateTime(data.DataReader.GetOrdinal("datevaleur"));
                                if (_type == 0)
                                    pcf = data.DataReader.GetDecimal(data.DataReader.GetOrdinal("pcf"));
                                // A zero price keeps the last known purchase price.
                                if (paht != 0)
                                    dernierpa = paht;
                                // A stock input may now cover exits waiting in detenplus, so they
                                // are replayed in order at the new average. Each replay takes the
                                // pending line's own quantity, price and flags, with this line's
                                // date as its pricing date.
                                _TraiementDetEnplus(ContexteMetier, detenplus, detmodif, ref qtetotal, ref valeurtotal, ref dernierpa,
                                    0,
                                    false,
                                    _iscloture,
                                    1,
                                    SaisiePrix.Auto,
                                    PolitiquePrixCession.Aucune,
                                    pcf,
                                    _datevaleur,
                                    TypeUniversalMvt.Aucun);
                            }
                            break;
                        case 2: // Transfert Récepteur regénératif
                            // With recalculRF set, these transfer receptions are repriced like
                            // receipts; otherwise they count as stock inputs at their own price.
                            if (ParametrePATemporel.recalculRF)
                                goto case 1;
                            goto case 0;
                        case 1: // Bon de réception
                        case 4: // Bon de transfert émetteur
                        case 6: // Bon de transfert réceptionné
                            // This path is shared by receipts, transfers (4 and 6), sales (5,
                            // negated) and type 2 with recalculRF. Here the line's price is
                            // recomputed from the running average rather than added into it.
                            decimal newpa = 0;
                            DateTime datevaleur = data.DataReader.GetDateTime(data.DataReader.GetOrdinal("datevaleur"));
                            Int64 no_mvtdetc = data.DataReader.GetInt64(data.DataReader.GetOrdinal("no_mvtdetc"));
                            bool isfacturation = data.DataReader.GetBoolean(data.DataReader.GetOrdinal("isfacture"));
                            bool iscloture = data.DataReader.GetBoolean(data.DataReader.GetOrdinal("iscloture"));
                            TypeUniversalMvt soustype = (TypeUniversalMvt)data.DataReader.GetInt32(data.DataReader.GetOrdinal("soustype"));
                            decimal coef_pa = data.DataReader.GetDecimal(data.DataReader.GetOrdinal("coef_pa"));
                            SaisiePrix ps = (SaisiePrix)data.DataReader.GetInt32(data.DataReader.GetOrdinal("manuel"));
                            var politiqueprixcession = (PolitiquePrixCession)data.DataReader.GetInt32(data.DataReader.GetOrdinal("politiqueprixcession"));

                            // _DefMiseJour values the line at the running average and appends it
                            // to detmodif, or returns null for an exit larger than the current
                            // stock. The value date is passed twice: once as the pricing date and
                            // once as the origin date used for the exercise cutoff.
                            Infos det = _DefMiseJour(ContexteMetier, detmodif, _qte, paht, no, _type, ref qtetotal, ref valeurtotal, ref dernierpa, ref newpa, no_mvtdetc,
                                    isfacturation, iscloture, coef_pa, ps, politiqueprixcession, pcf, datevaleur, datevaleur, soustype );
                            // The exit is parked with NewPA 0, since newpa is only set on success,
                            // and with its own paht as the old price. If it is never covered,
                            // SendModification gives it dernierpa.
                            if (det == null)
                            {
                                detenplus.Add(new Infos(newpa, paht, no, _type, _qte, no_mvtdetc,
                                    isfacturation, iscloture, coef_pa, ps, politiqueprixcession, pcf, datevaleur, datevaleur, soustype));
                            }
                            else if (_qte > 0)
                            {
                                // Only an entry can free stock, so pending exits are retried only
                                // then.
                                _TraiementDetEnplus(ContexteMetier, detenplus, detmodif, ref qtetotal, ref valeurtotal, ref dernierpa,
                                    no_mvtdetc,
                                    isfacturation,
                                    iscloture,
                                    coef_pa,
                                    ps,
                                    politiqueprixcession,
                                    pcf,
                                    datevaleur,
                                    soustype);
                            }
                            break;
                        case 5: // Vente Retour
                            // A sale (positive qt_vte) becomes an exit. A negative sale quantity,
                            // a customer return, becomes an entry valued at the running average.
                            _qte = -_qte;
                            goto case 1;
                    }
                });
            }

            // Sends the last article, which has no following row to trigger it.
            cptmodif += SendModification(ContexteMetier, no_article, no_magasin, detenplus, detmodif, ref qtetotal, ref valeurtotal, ref dernierpa,
                            pampold, ParametrePATemporel, dateexercice, stock, fac, nonClotureTra, nonClotureRecep);

            // Lists the invoiced transfer lines whose price was left unchanged, showing document
            // code, collection and movement sub-type.
            if (fac.Count > 0)
            {
                string chaine = "Il n'est pas possible de changer les bons déjà facturés : ";
                ContexteMetier.SQLReader($@"SELECT distinct e.code_ent, col.libelle, e.soustype, e.datevaleur
FROM mvtdet as d
LEFT JOIN mvtlig as l USING(no_mvtlig)
LEFT JOIN mvtmagasin as e USING(no_mvtmagasin)
LEFT JOIN collection as col on(col.no_collection = e.no_collection)
WHERE d.no_mvtdet IN({ StringSQL.GenerationIN(fac)})
ORDER BY e.datevaleur, e.code_ent
",
                    data =>
                    {
                        chaine += $"{PCode(null, null, data.DataReader.GetInt64(0))} {data.DataReader.GetString(1).ToUpper()} [{((TypeUniversalMvt)data.DataReader.GetInt32(2)).ToString()}], ";
                    });
                // Drops the trailing comma and space after the last item.
                ContexteMetier.Logs.Info(chaine.Substring(0, chaine.Length - 2));
            }

            // Same report for changed transfer lines whose store movement is not closed (maj other
            // than 2).
            if (nonClotureTra.Count > 0)
            {
                string chaine = "Modification sur des transferts non clôturé : ";

                ContexteMetier.SQLReader($@"SELECT distinct e.code_ent, col.libelle, e.soustype, e.datevaleur
FROM mvtdet as d
LEFT JOIN mvtlig as l USING(no_mvtlig)
LEFT JOIN mvtmagasin as e USING(no_mvtmagasin)
LEFT JOIN collection as col on(col.no_collection = e.no_collection)
WHERE d.no_mvtdet IN({ StringSQL.GenerationIN(nonClotureTra)})
ORDER BY e.datevaleur, e.code_ent
",
                    data =>
                    {
                        chaine += $"{PCode(null, null, data.DataReader.GetInt64(0))} {data.DataReader.GetString(1).ToUpper()} [{((TypeUniversalMvt)data.DataReader.GetInt32(2)).ToString()}], ";
                    });
                ContexteMetier.Logs.Info(chaine.Substring(0, chaine.Length - 2));
            }

            // Same report for receipt lines from detmvt, with the header's flag_type shown as
            // TypeMvt.
            if (nonClotureRecep.Count > 0)
            {
                string chaine = "Modification sur des bons de réception non clôturé : ";

                ContexteMetier.SQLReader($@"SELECT distinct e.code_ent, col.libelle, e.flag_type, e.date_ent
FROM detmvt as d
LEFT JOIN ligmvt as l USING(no_ligmvt)
LEFT JOIN entmvt as e USING(no_entmvt)
LEFT JOIN collection as col on(col.no_collection = e.no_collection)
WHERE d.no_detmvt IN({ StringSQL.GenerationIN(nonClotureRecep)})
ORDER BY e.date_ent, e.code_ent
",
                    data =>
                    {
                        chaine += $"{PCode(null, null, data.DataReader.GetInt64(0))} {data.DataReader.GetString(1).ToUpper()} [{((TypeMvt)data.DataReader.GetInt32(2)).ToString()}], ";
                    });
                ContexteMetier.Logs.Info(chaine.Substring(0, chaine.Length - 2));
            }

            return cptmodif;
        }
        /// <summary>
        /// Closes one article group. It applies the changes gathered in detmodif and detenplus,
        /// sends them to the replicator, logs each changed kind of document and writes the pamp
        /// when it differs. It then resets the running totals and both lists for the next article
        /// and returns the number of changes counted. fac and the two non-closed lists are only
        /// appended to, so they keep growing across articles.
        /// </summary>
        private Int32 SendModification(ContexteMetier ContexteMetier, Int64? no_article, Int64? no_magasin, List<Infos> detenplus, List<Infos> detmodif, ref int qtetotal, ref decimal valeurtotal, ref decimal dernierpa,
            decimal pampold, ParametrePATemporel ParametrePATemporel, DateTime dateexercice, int stock, List<Int64> fac, List<Int64> nonClotureTra, List<Int64> nonClotureRecep)
        {
            // The pamp is the running average when both quantity and value are positive, otherwise
            // the last purchase price. Example: 20 units worth 110 give 5.5000; a stock of zero or
            // below yields dernierpa.
            decimal pamp = Math.Round(qtetotal > 0 && valeurtotal > 0 ? Math.Abs(valeurtotal / qtetotal) : dernierpa, 4);
            Int32 cptmodif = 0;
            // True on the first call of a pass, before any article has been read.
            if (no_article == null)
                return cptmodif;
            foreach (var d in detenplus)
            {
                // Exits never covered by stock still have NewPA 0 from _ReCalCul, so they take the
                // last purchase price.
                if (d.NewPA <= 0) // fixer des prix non cohérent
                    d.NewPA = dernierpa;
            }

            // From here on, pending exits are handled like any other changed line.
            detmodif.AddRange(detenplus);

            List<Int64> lstmodifdetrec = new List<Int64>();
            List<Int64> lstmodifdetem = new List<Int64>();
            List<Int64> lstmodifdetvte = new List<Int64>();

            if (no_article != null && detmodif.Count > 0)
            {
                Instructions ins = new Instructions();
                foreach (Infos det in detmodif)
                {
                    // The test uses the line's own value date, not the later date at which a
                    // pending exit was priced.
                    if (!ParametrePATemporel.modifFinExercice
                            && det.DateValeurOrigine.Date <= dateexercice.Date) // Données antérieures à la date de l'exercice et autorisation de modifier désactivée
                        continue;
                    // An unchanged price sends nothing and is not counted.
                    if (det.NewPA == det.OldPA)
                        continue;

                    cptmodif++;

                    // Only types 1, 2, 4, 5 and 6 reach this list, because type 0 and 3 lines only
                    // feed the totals and never get an Infos.
                    switch (det.Type)
                    {
                        case 1: // Bon de réception
                        case 2: // Transfert Récepteur regénératif
                            // Receipt lines take the new price in detmvt.pa. Open receipts are
                            // also listed for the end-of-pass report.
                            ins.Add(new InsUpdateMagic("detmvt", new Field[] { new Field("pa", det.NewPA) }, det.No));
                            lstmodifdetrec.Add(det.No);
                            if (!det.IsCloture)
                                nonClotureRecep.Add(det.No);
                            break;
                        case 5: // Vente Retour
                            // Sale lines carry their cost in detvte.pamp.
                            ins.Add(new InsUpdateMagic("detvte", new Field[] { new Field("pamp", det.NewPA) }, det.No));
                            lstmodifdetvte.Add(det.No);
                            break;
                        case 4: // Bon de transfert émetteur
                        case 6: // Bon de transfert réceptionné
                            // Full mode also rewrites pcf and the selling price and follows the
                            // link to the counterpart line; otherwise only paht changes.
                            if (ParametrePATemporel.reclaculTransfertFull) // Données ou l'on a demandé de remodifier les Bons de transferts réceptionné
                            {
                                // An invoiced transfer is left untouched: the change counted above
                                // is taken back, and the line is listed in fac instead.
                                if (!det.IsFacturation)
                                {
                                    if (!det.IsCloture)
                                        nonClotureTra.Add(det.No);
                                    // Without the FixePc flag in the entry mode, pcf and the
                                    // receiving-side prices are recomputed too; with it, only paht
                                    // changes.
                                    if ((det.Ps & SaisiePrix.FixePc) != SaisiePrix.FixePc)
                                    {
                                        // A zero pcf takes the last purchase price.
                                        if (det.Pcf == 0)
                                            det.Pcf = dernierpa;
                                        // Counts a second change for the same line, so a line on
                                        // this branch adds 2 to the total that Calcul compares
                                        // between passes.
                                        cptmodif++;
                                        switch (det.SousType)
                                        {
                                            // Outgoing return: only pcf and paht of the line
                                            // itself are rewritten.
                                            case TypeUniversalMvt.EmissionRet:
                                                ins.Add(new InsUpdateMagic("mvtdet", new Field[] { new Field("pcf", det.Pcf), new Field("paht", det.NewPA) },
                                                    det.No));
                                                break;
                                            case TypeUniversalMvt.ReceptionRet:
                                                ins.Add(new InsUpdateMagic("mvtdet", new Field[] { new Field("pcf", det.Pcf), new Field("paht", det.NewPA) },
                                                    det.No));
                                                // Incoming return: the counterpart line, when
                                                // present, gets the new price as its selling price
                                                // pvht.
                                                if (det.No_MvtDetC != 0)
                                                ins.Add(new InsUpdateMagic("mvtdet", new Field[] { new Field("pvht", det.NewPA) },
                                                    det.No_MvtDetC));
                                                break;
                                            default:
                                                // The selling price is NewPA times the transfer
                                                // coefficient, rounded to TailleDecimal. Example:
                                                // NewPA 12.5 and coefficient 1.2 with 2 decimals
                                                // give 15.00, written as pvht here and as paht on
                                                // the counterpart line.
                                                ins.Add(new InsUpdateMagic("mvtdet", new Field[] { new Field("pcf", det.Pcf), new Field("paht", det.NewPA), new Field("pvht", Math.Round(det.NewPA * det.CoefPa, ContexteMetier.UserParams.LocalComportement.TailleDecimal)) },
                                                    det.No));
                                                if (det.No_MvtDetC != 0)
                                                ins.Add(new InsUpdateMagic("mvtdet", new Field[] { new Field("pcf", det.Pcf), new Field("paht", Math.Round(det.NewPA * det.CoefPa, ContexteMetier.UserParams.LocalComportement.TailleDecimal)) },
                                                    det.No_MvtDetC));
                                                break;
                                        }

                                        // Adds the counterpart line to the transfer log list
                                        // alongside the line itself.
                                        lstmodifdetem.Add(det.No_MvtDetC);
                                    }
                                    else
                                    {
                                        ins.Add(new InsUpdateMagic("mvtdet", new Field[] { new Field("paht", det.NewPA) }, det.No));
                                    }
                                    lstmodifdetem.Add(det.No);
                                }
                                else
                                {
                                    cptmodif--;
                                    fac.Add(det.No);
                                }
                            }
                            else
                            {
                                // Without full mode, a transfer only gets its paht changed,
                                // whatever its invoicing or closing state.
                                ins.Add(new InsUpdateMagic("mvtdet", new Field[] { new Field("paht", det.NewPA) }, det.No));
                                lstmodifdetem.Add(det.No);
                            }
                            break;
                    }
                }
                if (ins.Count != 0)
                {
                    // All line updates of the article go out in one replicator send, routed to the
                    // article's store.
                    ContexteMetier.SendToReplicateur(100, ins, RepPriorities.Normal, JobTypes.Calcul, new string[] { no_magasin.ToString() });
                    if (lstmodifdetrec.Count > 0)
                    {
                        string chaine = "";
                        // Logs the changed receipts. The first row writes the article header
                        // (model code, levels, size label), and each row appends the document
                        // code, collection, store, movement type and date.
                        ContexteMetier.SQLReader($@"SELECT distinct code_modele, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, e.code_ent, col.libelle, ma.code_magasin, e.flag_type, e.date_ent
FROM modele as m 
LEFT JOIN critmod as c USING(no_modele)
LEFT JOIN niveau1 as n1 USING(no_niveau1)
LEFT JOIN niveau2 as n2 USING(no_niveau2)
LEFT JOIN niveau3 as n3 USING(no_niveau3)
LEFT JOIN niveau4 as n4 USING(no_niveau4)
LEFT JOIN article as a USING(no_critmod)
LEFT JOIN magasin as ma USING(no_magasin)
LEFT JOIN libtaille as lt USING(no_libtaille)
LEFT JOIN detmvt as d USING(no_article)
LEFT JOIN ligmvt as l USING(no_ligmvt)
LEFT JOIN entmvt as e USING(no_entmvt)
LEFT JOIN collection as col on(col.no_collection = e.no_collection)
WHERE d.no_detmvt IN({StringSQL.GenerationIN(lstmodifdetrec)})
ORDER BY e.date_ent, e.code_ent
",
                        data =>
                        {
                            int cpt = 0;
                            if (chaine == "")
                            {
                                chaine =
                                    $"{TemplateObjet.API.FormatString.SansChaineVide(data.DataReader.GetString(cpt++).ToUpper(),
                                        data.DataReader.GetString(cpt++),
                                        data.DataReader.GetString(cpt++),
                                        data.DataReader.GetString(cpt++),
                                        data.DataReader.GetString(cpt++))}-{data.DataReader.GetString(cpt++).ToUpper()} : ";
                            }
                            // Moves the reader to the document columns whether or not the header
                            // was just written.
                            cpt = 6;
                            chaine += string.Format("[{3}] {0} {1} {4:d} (mag : {2}), ",
                                PCode(null, null, data.DataReader.GetInt64(cpt++)),
                                data.DataReader.GetString(cpt++).ToUpper(),
                                data.DataReader.GetInt32(cpt++),
                                (TypeMvt)data.DataReader.GetInt32(cpt++),
                                data.DataReader.GetDateTime(cpt++));
                        });
                        ContexteMetier.Logs.Info(chaine.Substring(0, chaine.Length - 2));
                    }
                    if (lstmodifdetem.Count > 0)
                    {
                        string chaine = "";
                        ContexteMetier.SQLReader($@"SELECT distinct code_modele, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, e.code_ent, col.libelle, ma.code_magasin, e.soustype, e.datevaleur, ml.code_magasin as maglien, e.typeent
FROM modele as m 
LEFT JOIN critmod as c USING(no_modele)
LEFT JOIN niveau1 as n1 USING(no_niveau1)
LEFT JOIN niveau2 as n2 USING(no_niveau2)
LEFT JOIN niveau3 as n3 USING(no_niveau3)
LEFT JOIN niveau4 as n4 USING(no_niveau4)
LEFT JOIN article as a USING(no_critmod)
LEFT JOIN magasin as ma USING(no_magasin)
LEFT JOIN libtaille as lt USING(no_libtaille)
LEFT JOIN mvtdet as d USING(no_article)
LEFT JOIN mvtlig as l USING(no_mvtlig)
LEFT JOIN mvtmagasin as e USING(no_mvtmagasin)
LEFT JOIN magasin as ml ON(ml.no_magasin = e.no_magasinlien)
LEFT JOIN collection as col on(col.no_collection = e.no_collection)
WHERE d.no_mvtdet IN({StringSQL.GenerationIN(lstmodifdetem)})
ORDER BY e.datevaleur, e.code_ent
",
                        data =>
                        {
                            int cpt = 0;
                            if (chaine == "")
                            {
                                chaine =
                                    $"{TemplateObjet.API.FormatString.SansChaineVide(data.DataReader.GetString(cpt++).ToUpper(),
                                        data.DataReader.GetString(cpt++),
                                        data.DataReader.GetString(cpt++),
                                        data.DataReader.GetString(cpt++),
                                        data.DataReader.GetString(cpt++))}-{data.DataReader.GetString(cpt++).ToUpper()} : ";
                            }
                            cpt = 6;
                            string l = "";
                            // When a linked store exists, incoming transfers (typeent 128) show it
                            // after '<-' and every other type after '->'.
                            if (!data.DataReader.IsDBNull(data.DataReader.GetOrdinal("maglien")))
                            {
                                if (data.DataReader.GetInt32(data.DataReader.GetOrdinal("typeent")) == 128)
                                {
                                    l = " <- " + data.DataReader.GetString(data.DataReader.GetOrdinal("maglien"));
                                }
                                else
                                {
                                    l = " -> " + data.DataReader.GetString(data.DataReader.GetOrdinal("maglien"));
                                }
                            }
                            chaine += string.Format("{3} {0} {1} {4:d} (mag : {2}{5}), ",
                                PCode(null, null, data.DataReader.GetInt64(cpt++)),
                                data.DataReader.GetString(cpt++).ToUpper(),
                                data.DataReader.GetInt32(cpt++),
                                (TypeUniversalMvt)data.DataReader.GetInt32(cpt++),
                                data.DataReader.GetDateTime(cpt++),
                                l);
                        });
                        ContexteMetier.Logs.Info(chaine.Substring(0, chaine.Length - 2));
                    }
                    if (lstmodifdetvte.Count > 0)
                    {
                        string chaine = "";
                        ContexteMetier.SQLReader($@"SELECT distinct code_modele, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, l.no_ligvte, e.date_vte, ma.code_magasin, e.caisse
FROM modele as m 
LEFT JOIN critmod as c USING(no_modele)
LEFT JOIN niveau1 as n1 USING(no_niveau1)
LEFT JOIN niveau2 as n2 USING(no_niveau2)
LEFT JOIN niveau3 as n3 USING(no_niveau3)
LEFT JOIN niveau4 as n4 USING(no_niveau4)
LEFT JOIN article as a USING(no_critmod)
LEFT JOIN magasin as ma USING(no_magasin)
LEFT JOIN libtaille as lt USING(no_libtaille)
LEFT JOIN detvte as d USING(no_article)
LEFT JOIN ligvte as l USING(no_ligvte)
LEFT JOIN entvte as e USING(no_entvte)
WHERE d.no_detvte IN({StringSQL.GenerationIN(lstmodifdetvte)})
ORDER BY e.date_vte, e.caisse
",
                        data =>
                        {
                            int cpt = 0;
                            if (chaine == "")
                            {
                                chaine =
                                    $"{TemplateObjet.API.FormatString.SansChaineVide(data.DataReader.GetString(cpt++).ToUpper(),
                                        data.DataReader.GetString(cpt++),
                                        data.DataReader.GetString(cpt++),
                                        data.DataReader.GetString(cpt++),
                                        data.DataReader.GetString(cpt++))}-{data.DataReader.GetString(cpt++).ToUpper()} : ";
                            }
                            cpt = 6;
                            // Sales are identified by their line number, formatted through
                            // PFormatNF525DocumentTicket, with the sale date, store and till.
                            chaine +=
                                $"[Vente] {PFormatNF525DocumentTicket(null, null, data.DataReader.GetInt64(cpt++))} {data.DataReader.GetDateTime(cpt++):d} (mag : {data.DataReader.GetInt32(cpt++)} caisse {data.DataReader.GetInt32(cpt++)}), ";
                        });
                        ContexteMetier.Logs.Info(chaine.Substring(0, chaine.Length - 2));
                    }
                }
            }

            decimal pampactuel = pampold;
            if (no_article != null)
            {
                // Compares against the pamp stored on the article now, not the value captured from
                // the type -1 row.
                pampactuel = (decimal)ContexteMetier.SQLReader($"SELECT pamp FROM article WHERE no_article = {no_article}");
            }
            // The pamp is only written, and logged with its old and new values, when the
            // recomputed value differs.
            if (no_article != null && pampactuel != pamp)
            {
                Fields fs = new Fields();
                if (pampactuel != pamp)
                {
                    fs.Add(new Field("pamp", pamp));
                    // Sent as a job of its own, without the store routing used for the line
                    // updates.
                    ContexteMetier.SendToReplicateur(
                        new InsUpdateMagic("article", fs.ToArray(), no_article.Value),
                        RepPriorities.Normal, JobTypes.Calcul, null, false);

                    string chaine = "";
                    ContexteMetier.SQLReader($@"SELECT distinct code_modele, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, code_magasin
FROM modele as m 
LEFT JOIN critmod as c USING(no_modele)
LEFT JOIN niveau1 as n1 USING(no_niveau1)
LEFT JOIN niveau2 as n2 USING(no_niveau2)
LEFT JOIN niveau3 as n3 USING(no_niveau3)
LEFT JOIN niveau4 as n4 USING(no_niveau4)
LEFT JOIN article as a USING(no_critmod)
LEFT JOIN magasin as ma USING(no_magasin)
LEFT JOIN libtaille as lt USING(no_libtaille)
WHERE a.no_article IN({no_article})
",
                     data =>
                     {
                         int cpt = 0;
                         if (chaine == "")
                         {
                             chaine =
                                 $"{TemplateObjet.API.FormatString.SansChaineVide(data.DataReader.GetString(cpt++).ToUpper(),
                                     data.DataReader.GetString(cpt++),
                                     data.DataReader.GetString(cpt++),
                                     data.DataReader.GetString(cpt++),
                                     data.DataReader.GetString(cpt++))}-{data.DataReader.GetString(cpt++).ToUpper()} : ";
                         }
                         cpt = 6;
                         chaine +=
                             $"PAMP Fixé à {pamp:0.0000} (mag : {data.DataReader.GetInt32(cpt++)}) à la place de {pampactuel:0.0000}";
                     });
                    ContexteMetier.Logs.Info(chaine);
                }
            }

            // Resets the by-ref running state and empties both lists so the next article starts
            // from zero. pcf, stock and pampold are not reset here; the next type -1 row
            // overwrites them.
            qtetotal = 0;
            valeurtotal = 0;
            dernierpa = 0;
            detmodif.Clear();
            detenplus.Clear();
            return cptmodif;
        }
        /// <summary>
        /// Prices one line at the running average. An entry, or an exit no larger than the stock,
        /// gets newpas, moves the totals, is appended to detmodif and is returned. An exit larger
        /// than the stock, or a zero quantity, changes nothing and returns null. While the stock is
        /// positive, entries priced here are added at the current average and so leave it
        /// unchanged.
        /// </summary>
        private Infos _DefMiseJour(ContexteMetier ContexteMetier, List<Infos> detmodif, int qte, decimal paht, Int64 no, Int32 type, ref int qtetotal, ref decimal valeurtotal, ref decimal dernierpa, ref decimal newpas, Int64 no_mvtdetc, bool isfacturation, bool isCloture, decimal coef_pa, SaisiePrix ps, PolitiquePrixCession politiqueprixcession, decimal pcf, DateTime datevaleur, DateTime dateValeurOrigin, TypeUniversalMvt sousType)
        {
            // Example: with 6 in stock, an exit of 4 passes, while an exit of 8 returns null.
            if ((qte < 0 && Math.Abs(qte) <= qtetotal)
                || (qte > 0)) // Entrée
            {
                // With no positive stock there is no average, so the entry takes the last purchase
                // price and the stock value restarts from zero.
                if (qte > 0 && qtetotal <= 0)
                {
                    newpas = dernierpa;
                    valeurtotal = 0;
                }
                else
                {
                    // Otherwise the line takes the running average, rounded to the user's decimal
                    // count. qtetotal is positive on this path, so the division never meets zero.
                    newpas = Math.Abs(Math.Round(valeurtotal / qtetotal, ContexteMetier.UserParams.LocalComportement.TailleDecimal));
                }
                qtetotal += qte;
                // Example: 10 units worth 100 and an exit of 4 give newpas 10, leaving 6 units
                // worth 60.
                valeurtotal += newpas * qte; // Vente retour Valeur diminue
                // Clears any rounding residue once the stock is emptied.
                if (qtetotal == 0)
                    valeurtotal = 0;
                var infos = new Infos(newpas, paht, no, type, qte, no_mvtdetc, isfacturation, isCloture, coef_pa, ps, politiqueprixcession, pcf, datevaleur, dateValeurOrigin, sousType);
                detmodif.Add(infos);
                return infos;
            }
            return null;
        }
        /// <summary>
        /// Replays parked exits after a stock input, oldest first, each through _DefMiseJour with
        /// its own quantity, old price and flags and the current line's date as its pricing date.
        /// It stops at the first exit still not covered, so later exits never overtake an earlier
        /// one. Covered exits are removed after the loop, because the list cannot change while it
        /// is being enumerated.
        /// </summary>
        private void _TraiementDetEnplus(ContexteMetier ContexteMetier, List<Infos> detenplus, List<Infos> detmodif, ref int qtetotal, ref decimal valeurtotal, ref decimal dernierpa, Int64 no_mvtdetc, bool isfacturation, bool IsCloture, decimal coef_pa, SaisiePrix ps, PolitiquePrixCession politiqueprixcession, decimal pcf, DateTime dateValeur, TypeUniversalMvt sousType)
        {
            if (detenplus.Count == 0)
                return;
            List<Infos> lstsupp = new List<Infos>();
            foreach (Infos det in detenplus)
            {
                decimal dump = 0;
                // The price ends up in the new Infos added to detmodif, so the by-ref result is
                // discarded.
                Infos det2 = _DefMiseJour(ContexteMetier, detmodif, det.Qte, det.OldPA, det.No, det.Type, ref qtetotal, ref valeurtotal, ref dernierpa, ref dump, det.No_MvtDetC, det.IsFacturation, det.IsCloture, det.CoefPa, det.Ps, det.PolitiquePrixCession, det.Pcf, dateValeur, det.DateValeur, det.SousType);
                if (det2 == null)
                    break;
                lstsupp.Add(det);
            }
            foreach (Infos det in lstsupp)
                detenplus.Remove(det);
        }
        /// <summary>
        /// One priced line: its recomputed and previous price, source line number and union type,
        /// signed quantity and counterpart line. It also holds the invoice, closing, coefficient,
        /// entry-mode, transfer-policy, pcf and sub-type values that SendModification needs to
        /// build its updates.
        /// </summary>
        internal class Infos
        {
            public decimal NewPA = 0;
            public decimal CoefPa = 1;
            public decimal OldPA = 0;
            public Int64 No = 0;
            public Int32 Type = 0;
            public Int32 Qte = 0;
            public Int64 No_MvtDetC = 0;
            public bool IsFacturation = false;
            public SaisiePrix Ps = 0;
            public PolitiquePrixCession PolitiquePrixCession;
            /// <summary>
            /// DateValeur is the date at which the line was priced, later than its own date for a
            /// replayed pending exit. DateValeurOrigine is the line's own value date and decides
            /// the exercise cutoff.
            /// </summary>
            public DateTime DateValeur = DateTime.MinValue;
            public DateTime DateValeurOrigine = DateTime.MinValue;
            public bool IsCloture = false;
            public TypeUniversalMvt SousType;
            public decimal Pcf = 0;
            public Infos( decimal NewPA, decimal OldPA, Int64 No, Int32 Type, Int32 Qte, Int64 no_mvtdetc, bool isfacturation, bool isCloture, decimal coef_pa, SaisiePrix ps, PolitiquePrixCession politiqueprixcession, decimal pcf, DateTime dateValeur, DateTime dateValeurOrigine, TypeUniversalMvt sousType)
            {
                this.NewPA = NewPA;
                this.OldPA = OldPA;
                this.No = No;
                this.Type = Type;
                this.Qte = Qte;
                this.No_MvtDetC = no_mvtdetc;
                this.IsFacturation = isfacturation;
                this.IsCloture = isCloture;
                this.CoefPa = coef_pa;
                this.Ps = ps;
                this.PolitiquePrixCession = politiqueprixcession;
                this.Pcf = pcf;
                this.DateValeur = dateValeur;
                this.DateValeurOrigine = dateValeurOrigine;
                this.SousType = sousType;
            }

        }

        /// <summary>
        /// Runs passes of ReCalCul until one makes no change. Articles come from dateref when it is
        /// given, otherwise from noArticles; with neither, modifform stays 0 and the loop ends in
        /// the first pass. With reclaculTransfertFull off only one pass runs. With it on, transfer
        /// updates rewrite counterpart lines of other articles, so passes repeat, bounded by a
        /// penalty counter.
        /// </summary>
        public static void Calcul(ContexteMetier ctx, ParametrePATemporel ParametrePATemporel, DateTime? dateref = null, List<Int64> noArticles = null)
        {
            MetierPATemporel mcalculpatemp = new MetierPATemporel();
            int modifprec = 0;
            int modifform = 0;
            int penalite = 0;
            int boucle = 0;
            do
            {
                ctx.Logs.Info(LoadPack.StringFormat("Boucle {0}", ++boucle));
                // dateref takes precedence when both selectors are given.
                if (dateref != null)
                {
                    modifform = mcalculpatemp.ReCalCul(ctx, ParametrePATemporel, dateref, boucle);
                }
                else if (noArticles != null)
                {
                    modifform = mcalculpatemp.ReCalCul(ctx, ParametrePATemporel, noArticles, boucle);
                }

                // A pass with no change ends the loop.
                if (modifform == 0)
                    break;
                // A pass that changes at least as many lines as the previous one adds 3; a smaller
                // count takes 1 off, never going below 0. The first pass always adds 3, because
                // modifprec starts at 0.
                if (modifprec <= modifform)
                {
                    penalite += 3;
                }
                else
                {
                    if (penalite > 0)
                        penalite--;
                }
                ctx.Logs.Info(LoadPack.StringFormat("{0} modification(s) effectuée(s) (Pénalité de sortie {1})", modifform, penalite));
                modifprec = modifform;
                // Example: five passes of 10 changes each reach 3, 6, 9, 12 and 15, stopping on
                // the fifth; a falling count such as 10 then 8 leaves the penalty at 2.
                if (penalite >= 15)
                {
                    ctx.Logs.Warning(LoadPack.StringFormat("Bouclage infini détecté"));
                    break;
                }
            }
            while (ParametrePATemporel.reclaculTransfertFull);

            ctx.Logs.Info(LoadPack.StringFormat("Traitement des calculs du PA terminé"));
        }
    }
}
