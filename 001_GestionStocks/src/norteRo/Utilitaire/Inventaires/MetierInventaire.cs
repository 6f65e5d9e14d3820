/*
 * Business logic of an inventory. LoadInvent reads the header and the first adjustment movement,
 * and the other methods build SQL text. That SQL goes through Envoie to the replicator, each
 * call's queries in one message of InstructionSQL, run in the order given. LoadCritmod reads one
 * model's sizes, barcodes, stores and quantities. AjustementAutomatique writes the adjustments and
 * rebuilds that model's lines in the inventory's stock movements. Sauvegarde, in the EnCloture
 * state, applies those movements to stock and closes the inventory. Barcode files enter and leave
 * the counted quantities through their integre flag, so they can be moved between inventories or
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LoadResources;
using RepCommon;
using RepGestionBase;
using static RepCommon.Constantes;

namespace norteRo.Utilitaire.Inventaires
{
    /// <summary>
    /// Inventaire : son entête (invent), ses magasins (invmagasin) avec le mouvement de stock de leurs ajustements,
    /// ses lignes par article (invnewarticle : stock à la date qsr, inventorié qsi, ajustement qsa, pamp, décote)
    /// et ses fichiers de codes barres (entinvbar, invcode) que MAJINVBAR intègre aux quantités inventoriées
    /// </summary>
    public class MetierInventaire
    {
        /// <summary>
        /// Type des mouvements de stock des ajustements d'inventaire
        /// </summary>
        public const int FlagTypeInventaire = 3;

        #region Saisies directes
        /// <summary>
        /// One per store; Datas is keyed by the size's position in the grid.
        /// </summary>
        public class SaisieDirecteEnteteInfos
        {
            public long? No_Magasin;
            public string Nom_Magasin;
            public Dictionary<int, SaisieDirecteInfos> Datas = new Dictionary<int, SaisieDirecteInfos>();
        }

        /// <summary>
        /// Quantités d'une taille dans un magasin : stock à la date de préparation (QSR) et recalculé (QSB), actuel,
        /// inventorié (QSI), ajustement (QSA) ; QSOI et QSOA sont les valeurs enregistrées
        /// </summary>
        public class SaisieDirecteInfos
        {
            /// <summary>
            /// Back-reference to the store header that holds this entry.
            /// </summary>
            public readonly SaisieDirecteEnteteInfos Entete;
            public string Code_barres = "";
            public long? No_Article;
            public long? No_Magasin;
            /// <summary>
            /// Position of the size, from 1, matching the keys of LibTailles and CodesBarres.
            /// </summary>
            public int PositionGrilleTaille;
            public int QSI, QSR, QSA, QSB, QSOI, QSOA, CurrentStock;

            public SaisieDirecteInfos(SaisieDirecteEnteteInfos Entete)
            {
                this.Entete = Entete;
            }
        }

        /// <summary>
        /// Saisies d'un modèle : ses tailles et leurs codes barres (par position dans la grille, à partir de 1) et ses magasins
        /// </summary>
        public class SaisiesDirectes
        {
            /// <summary>
            /// Keys are size positions 1 to n in grid order.
            /// </summary>
            public Dictionary<int, string> LibTailles = new Dictionary<int, string>();
            public Dictionary<int, string> CodesBarres = new Dictionary<int, string>();
            /// <summary>
            /// Store numbers in store-code order; Entetes holds the same stores keyed by number.
            /// </summary>
            public List<long> NoMagasins = new List<long>();
            public Dictionary<long, SaisieDirecteEnteteInfos> Entetes = new Dictionary<long, SaisieDirecteEnteteInfos>();
        }
        #endregion

        /// <summary>
        /// Null until LoadInvent fills it.
        /// </summary>
        private long? _NoInvent;
        private string _Libelle = "";
        private DateTime _Date;
        private InventaireStates _State;
        private long? _NoEntMvt;
        private string _XMLFilter = "";

        /// <summary>
        /// Filled only by LoadCompatibleInventaire.
        /// </summary>
        public Inventaire CompatibleInventaire;

        public long? GetInventNoInvent()
        {
            return _NoInvent;
        }

        public string GetInventLibelle()
        {
            return _Libelle;
        }

        public DateTime GetInventDate()
        {
            return _Date;
        }

        public InventaireStates GetInventState()
        {
            return _State;
        }

        public void SetInventState(InventaireStates State)
        {
            _State = State;
        }

        /// <summary>
        /// Premier mouvement de stock des ajustements (null tant que l'inventaire n'est pas ajusté)
        /// </summary>
        public long? GetInventNoEntMvt()
        {
            return _NoEntMvt;
        }

        #region SQL
        /// <summary>
        /// Stock de l'article (alias) à la fin du jour Date (expression SQL) : son stock moins les mouvements, réceptions et transferts
        /// validés après ce jour, plus les ventes faites après
        /// </summary>
        public static string StockALaDate(string Article, string Date)
        {
            // Operations dated strictly after Date are undone: validated, non-cancelled deliveries
            // and store movements signed by t_sens are subtracted, and validated sales are added
            // back. Example: stock 10, 4 received after the date, 3 sold after it gives 10 - 4 + 3
            // = 9.
            return string.Format("({0}.stock - COALESCE((SELECT SUM(d.qt_liv) FROM detmvt AS d JOIN ligmvt USING(no_ligmvt) JOIN entmvt AS e USING(no_entmvt) " +
                "WHERE d.no_article = {0}.no_article AND d.t_maj = 2 AND e.annulation = false AND e.date_ent > {1}), 0)" +
                " - COALESCE((SELECT SUM(d.qt_mvt * d.t_sens) FROM mvtdet AS d JOIN mvtlig USING(no_mvtlig) JOIN mvtmagasin AS e USING(no_mvtmagasin) " +
                "WHERE d.no_article = {0}.no_article AND d.t_maj = 2 AND e.annulation = false AND e.datevaleur > {1}), 0)" +
                " + COALESCE((SELECT SUM(d.qt_vte) FROM detvte AS d JOIN ligvte USING(no_ligvte) JOIN entvte AS e USING(no_entvte) " +
                "WHERE d.no_article = {0}.no_article AND d.maj = 2 AND e.date_vte > {1}), 0))", Article, Date);
        }

        /// <summary>
        /// Totaux des inventaires donnés (requête de leurs numéros) : quantités et valeurs en stock et inventoriées
        /// </summary>
        public static string SQLTotaux(string NoInvents)
        {
            // Sums every store row of each inventory, valuing each quantity at its pamp. An
            // inventory with no row is left unchanged, because the join needs a row in the
            // subquery.
            return "UPDATE invent AS i SET t_tqsr = s.qsr, t_tqsi = s.qsi, t_tpqsr = s.pqsr, t_tpqsi = s.pqsi FROM (SELECT im.no_invent, SUM(ia.qsr) AS qsr, SUM(ia.qsi) AS qsi, " +
                "SUM(ia.qsr * ia.pamp) AS pqsr, SUM(ia.qsi * ia.pamp) AS pqsi FROM invnewarticle AS ia JOIN invmagasin AS im USING(no_invmagasin) GROUP BY im.no_invent) AS s " +
                "WHERE i.no_invent = s.no_invent AND i.no_invent IN (" + NoInvents + ")";
        }

        /// <summary>
        /// Lignes résolues d'un fichier de codes barres : le code donne le modèle et la taille, le magasin du fichier l'article
        /// </summary>
        private static string FromFichier(string NoEntInvBar)
        {
            // A line counts only if its barcode is known, its code leads to a model and size with
            // an article in the file's store, and that store belongs to the inventory. Other lines
            // drop out of every query built on this text.
            return "invcode AS ic JOIN entinvbar AS eb USING(no_entinvbar) JOIN invent AS i ON (i.no_invent = eb.no_invent) " +
                "JOIN invmagasin AS im ON (im.no_invent = eb.no_invent AND im.no_magasin = eb.no_magasin) JOIN code AS co ON (co.code = ic.code_barres) " +
                "JOIN critcode AS cc ON (cc.no_code = co.no_code) JOIN article AS a ON (a.no_critmod = cc.no_critmod AND a.no_libtaille = cc.no_libtaille AND a.no_magasin = eb.no_magasin) " +
                "WHERE ic.no_entinvbar = " + Convert.ToInt64(NoEntInvBar);
        }

        /// <summary>
        /// Ajoute aux quantités inventoriées les lignes du fichier pas encore intégrées (l'article manquant est ajouté à l'inventaire)
        /// </summary>
        public static string[] SQLIntegreFichier(string NoEntInvBar)
        {
            string from = FromFichier(NoEntInvBar);
            // Order matters. Missing article rows are created first, with qsi 0 and the stock at
            // the date as qsr, so the addition can find them; the model is then listed. Quantities
            // are added before the lines are flagged, since the addition only takes unflagged
            // lines. Example: unflagged lines of 1 and 2 for one article raise its qsi by 3.
            return new[]
            {
                "INSERT INTO invnewarticle (no_invmagasin, no_article, qsr, qsi, pamp) SELECT DISTINCT im.no_invmagasin, a.no_article, " + StockALaDate("a", "i.date") +
                    ", 0, a.pamp FROM " + from + " AND ic.integre = 0 AND NOT EXISTS (SELECT 1 FROM invnewarticle AS e WHERE e.no_invmagasin = im.no_invmagasin AND e.no_article = a.no_article)",
                "INSERT INTO invnewcritmod (no_invent, no_critmod) SELECT DISTINCT i.no_invent, a.no_critmod FROM " + from +
                    " AND NOT EXISTS (SELECT 1 FROM invnewcritmod AS n WHERE n.no_invent = i.no_invent AND n.no_critmod = a.no_critmod)",
                "UPDATE invnewarticle AS ia SET qsi = ia.qsi + s.qte FROM (SELECT im.no_invmagasin, a.no_article, SUM(ic.qte) AS qte FROM " + from +
                    " AND ic.integre = 0 GROUP BY im.no_invmagasin, a.no_article) AS s WHERE ia.no_invmagasin = s.no_invmagasin AND ia.no_article = s.no_article",
                "UPDATE invcode SET integre = 1 WHERE no_invcode IN (SELECT ic.no_invcode FROM " + from + ")",
                SQLTotaux("SELECT no_invent FROM entinvbar WHERE no_entinvbar = " + Convert.ToInt64(NoEntInvBar))
            };
        }

        /// <summary>
        /// Retire des quantités inventoriées les lignes intégrées du fichier
        /// </summary>
        public static string[] SQLDesintegreFichier(string NoEntInvBar)
        {
            // Subtracts the flagged lines' sum from qsi, clears the flag on every line of the file
            // and recomputes the totals; article rows created during integration stay.
            return new[]
            {
                "UPDATE invnewarticle AS ia SET qsi = ia.qsi - s.qte FROM (SELECT im.no_invmagasin, a.no_article, SUM(ic.qte) AS qte FROM " + FromFichier(NoEntInvBar) +
                    " AND ic.integre = 1 GROUP BY im.no_invmagasin, a.no_article) AS s WHERE ia.no_invmagasin = s.no_invmagasin AND ia.no_article = s.no_article",
                "UPDATE invcode SET integre = 0 WHERE no_entinvbar = " + Convert.ToInt64(NoEntInvBar),
                SQLTotaux("SELECT no_invent FROM entinvbar WHERE no_entinvbar = " + Convert.ToInt64(NoEntInvBar))
            };
        }

        /// <summary>
        /// Envoie les requêtes au réplicateur, dans un seul message
        /// </summary>
        private static void Envoie(ContexteMetier c, IEnumerable<string> Requetes)
        {
            // All queries go in one message, run in the order given.
            c.SendToReplicateur(int.MaxValue, Requetes.Select(r => (RepGestionBase.Replication.Instruction)new InstructionSQL(r)), RepPriorities.User, JobTypes.Admin, null);
        }
        #endregion

        #region Chargement
        public static MetierInventaire LoadInvent(ContexteMetier c, string NoInvent)
        {
            MetierInventaire resu = null;
            // Convert.ToInt64 throws on a non-numeric number; a null filter is read as an empty
            // string.
            c.SQLReader("SELECT no_invent, libelle, date, state, COALESCE(xmlfilter, '') FROM invent WHERE no_invent = " + Convert.ToInt64(NoInvent), r =>
            {
                resu = new MetierInventaire
                {
                    _NoInvent = r.DataReader.GetInt64(0),
                    _Libelle = r.DataReader.GetString(1) ?? "",
                    _Date = r.DataReader.IsDBNull(2) ? DateTime.Today : r.DataReader.GetDateTime(2),
                    _State = (InventaireStates)r.DataReader.GetInt32(3),
                    _XMLFilter = r.DataReader.GetString(4)
                };
            });
            // No matching row means no object, reported as an exception.
            if (resu == null)
                throw new Exception(LoadPack.StringFormat("L'inventaire {0} n'existe pas", NoInvent));
            resu.LitNoEntMvt(c);
            return resu;
        }

        private void LitNoEntMvt(ContexteMetier c)
        {
            // Each store gets its own movement once adjusted; the lowest number is kept, and null
            // when no store has one.
            List<long> mouvements = c.SqlQueryListInt64("SELECT no_entmvt FROM invmagasin WHERE no_entmvt IS NOT NULL AND no_invent = " + _NoInvent);
            _NoEntMvt = mouvements.Count > 0 ? mouvements.Min() : (long?)null;
        }

        /// <summary>
        /// Réglages de la préparation de cet inventaire, pour la refaire en gardant les quantités saisies
        /// </summary>
        public void LoadCompatibleInventaire(ContexteMetier c)
        {
            // KeepQty is true and NoInvent is this inventory, so a new preparation with these
            // settings keeps the counted quantities.
            CompatibleInventaire = new Inventaire { NoInvent = _NoInvent.ToString(), Name = _Libelle, Date = _Date, XMLFilter = _XMLFilter, KeepQty = true };
        }

        /// <summary>
        /// Passe un inventaire de l'ancien format (lignes invarticle) au nouveau ; seul le serveur principal (TLR) le peut
        /// </summary>
        public bool ConversionInventaire(ContexteMetier c)
        {
            // Anywhere but the main server the method returns false without sending anything.
            if (!c.IsTLR)
                return false;
            string no = _NoInvent.ToString();
            // The Conversion state, progress 0 and timestamp go as a message of their own, sent
            // before the data queries.
            Envoie(c, new[] { "UPDATE invent SET state = " + (int)InventaireStates.Conversion + ", percentprepa = 0, date_derniere_prepa = '" +
                StringSQL.FormatSQLDateTime(DateTime.Now) + "' WHERE no_invent = " + no });
            // An inventory already in Conversion ends as Cloture ("in progress"); any other state
            // is kept.
            InventaireStates etat = _State == InventaireStates.Conversion ? InventaireStates.Cloture : _State;
            Envoie(c, new[]
            {
                "INSERT INTO invmagasin (no_invmagasin, no_invent, no_magasin) SELECT nextval('no_seq'), " + no + ", s.no_magasin FROM (SELECT DISTINCT a.no_magasin " +
                    "FROM invarticle AS ia JOIN article AS a USING(no_article) WHERE ia.no_invent = " + no + " AND NOT EXISTS (SELECT 1 FROM invmagasin AS im " +
                    "WHERE im.no_invent = " + no + " AND im.no_magasin = a.no_magasin)) AS s",
                "INSERT INTO invnewarticle (no_invmagasin, no_article, qsr, qsi, pamp) SELECT im.no_invmagasin, ia.no_article, ia.qsr, ia.qsi, ia.pamp FROM invarticle AS ia " +
                    "JOIN article AS a USING(no_article) JOIN invmagasin AS im ON (im.no_invent = ia.no_invent AND im.no_magasin = a.no_magasin) WHERE ia.no_invent = " + no,
                "INSERT INTO invnewcritmod (no_invent, no_critmod) SELECT DISTINCT " + no + ", a.no_critmod FROM invarticle AS ia JOIN article AS a USING(no_article) WHERE ia.no_invent = " + no,
                "DELETE FROM invarticle WHERE no_invent = " + no,
                SQLTotaux(no),
                "UPDATE invent SET newformat = true, state = " + (int)etat + ", percentprepa = 100 WHERE no_invent = " + no
            });
            // The local state is set to match what was sent.
            _State = etat;
            return true;
        }

        /// <summary>
        /// Saisies d'un modèle dans les magasins de l'inventaire ; avec LoadAjust, le stock à la date et le stock actuel
        /// </summary>
        public SaisiesDirectes LoadCritmod(ContexteMetier c, string NoCritmod, bool LoadAjust)
        {
            long critmod = Convert.ToInt64(NoCritmod);
            var resu = new SaisiesDirectes();
            var positions = new Dictionary<long, int>();
            c.SQLReader("SELECT lt.no_libtaille, lt.libelle FROM critmod AS cm JOIN modele AS m USING(no_modele) JOIN libtaille AS lt ON (lt.no_grille_taille = m.no_grille_taille) " +
                "WHERE cm.no_critmod = " + critmod + " AND lt.quarantaine = 0 ORDER BY lt.ordre, lt.no_libtaille", r =>
            {
                // Sizes not in quarantine are numbered from 1 in grid order, so S, M, L get 1, 2,
                // 3; LibTailles uses the new count, which is the same position.
                positions[r.DataReader.GetInt64(0)] = positions.Count + 1;
                resu.LibTailles[positions.Count] = r.DataReader.GetString(1);
            });
            // Rows come ordered by code type and then number, and only the first code of each size
            // is kept; codes for sizes outside the grid are ignored.
            c.SQLReader("SELECT cc.no_libtaille, co.code FROM critcode AS cc JOIN code AS co USING(no_code) WHERE cc.no_critmod = " + critmod + " ORDER BY co.type, co.no_code", r =>
            {
                int position;
                if (positions.TryGetValue(r.DataReader.GetInt64(0), out position) && !resu.CodesBarres.ContainsKey(position))
                    resu.CodesBarres[position] = r.DataReader.GetString(1).Trim();
            });
            // Every store of the inventory gets a header, even one without rows for this model.
            c.SQLReader("SELECT im.no_magasin, mag.nom FROM invmagasin AS im JOIN magasin AS mag USING(no_magasin) WHERE im.no_invent = " + _NoInvent + " ORDER BY mag.code_magasin", r =>
            {
                long magasin = r.DataReader.GetInt64(0);
                resu.NoMagasins.Add(magasin);
                resu.Entetes[magasin] = new SaisieDirecteEnteteInfos { No_Magasin = magasin, Nom_Magasin = r.DataReader.GetString(1) };
            });
            // Without LoadAjust the two stock columns read 0, so CurrentStock and QSB stay 0.
            c.SQLReader("SELECT im.no_magasin, a.no_article, a.no_libtaille, ia.qsr, ia.qsi, ia.qsa, " + (LoadAjust ? "a.stock, " + StockALaDate("a", "i.date") : "0, 0") +
                " FROM invnewarticle AS ia JOIN invmagasin AS im USING(no_invmagasin) JOIN invent AS i ON (i.no_invent = im.no_invent) JOIN article AS a USING(no_article) " +
                "WHERE im.no_invent = " + _NoInvent + " AND a.no_critmod = " + critmod, r =>
            {
                int position;
                SaisieDirecteEnteteInfos entete;
                // Rows whose size is not in the grid, such as quarantined sizes, or whose store
                // has no header are skipped.
                if (!positions.TryGetValue(r.DataReader.GetInt64(2), out position) || !resu.Entetes.TryGetValue(r.DataReader.GetInt64(0), out entete))
                    return;
                var infos = new SaisieDirecteInfos(entete)
                {
                    No_Article = r.DataReader.GetInt64(1),
                    No_Magasin = entete.No_Magasin,
                    PositionGrilleTaille = position,
                    QSR = r.DataReader.GetInt32(3),
                    QSI = r.DataReader.GetInt32(4),
                    QSA = r.DataReader.GetInt32(5),
                    CurrentStock = r.DataReader.GetInt32(6),
                    QSB = r.DataReader.GetInt32(7)
                };
                // QSOI and QSOA keep the loaded values so later edits can be compared with them.
                infos.QSOI = infos.QSI;
                infos.QSOA = infos.QSA;
                string code;
                if (resu.CodesBarres.TryGetValue(position, out code))
                    infos.Code_barres = code;
                // One entry per position; a second article at the same position replaces the
                // first.
                entete.Datas[position] = infos;
            });
            return resu;
        }
        #endregion

        #region Saisies
        /// <summary>
        /// Enregistre les ajustements des saisies d'un modèle et refait ses lignes dans le mouvement de stock de chaque magasin
        /// (créé au premier ajustement, validé à la clôture)
        /// </summary>
        public void AjustementAutomatique(ContexteMetier c, long NoCritmod, List<SaisieDirecteInfos> Saisies)
        {
            // The inventory date becomes a quoted SQL date literal.
            string no = _NoInvent.ToString(), date = "'" + StringSQL.FormatSQLDate(_Date) + "'";
            // Entries without an article are skipped; each other entry's qsa is written to its row
            // in this inventory's stores.
            var requetes = Saisies.Where(s => s.No_Article != null).Select(s => "UPDATE invnewarticle SET qsa = " + s.QSA + " WHERE no_article = " + s.No_Article +
                " AND no_invmagasin IN (SELECT no_invmagasin FROM invmagasin WHERE no_invent = " + no + ")").ToList();
            // Only stores without a movement get a header (code_ent set to the inventory number,
            // type FlagTypeInventaire, inventory date) and one line, and are then linked to it;
            // later calls reuse that movement.
            requetes.Add("WITH e AS (INSERT INTO entmvt (no_entmvt, code_ent, flag_type, no_magasin, date_ent) SELECT nextval('no_seq'), im.no_invent, " + FlagTypeInventaire +
                ", im.no_magasin, " + date + " FROM invmagasin AS im WHERE im.no_invent = " + no + " AND im.no_entmvt IS NULL RETURNING no_entmvt, no_magasin), " +
                "l AS (INSERT INTO ligmvt (no_ligmvt, no_entmvt) SELECT nextval('no_seq'), no_entmvt FROM e) " +
                "UPDATE invmagasin AS im SET no_entmvt = e.no_entmvt FROM e WHERE im.no_invent = " + no + " AND im.no_magasin = e.no_magasin");
            // Selects the movement lines of every store of this inventory.
            string lignes = "SELECT l.no_ligmvt FROM ligmvt AS l JOIN invmagasin AS im ON (im.no_entmvt = l.no_entmvt) WHERE im.no_invent = " + no;
            // The model's old details are deleted before being rebuilt from the current qsa, so a
            // repeated run replaces rather than adds.
            requetes.Add("DELETE FROM detmvt WHERE no_article IN (SELECT no_article FROM article WHERE no_critmod = " + NoCritmod + ") AND no_ligmvt IN (" + lignes + ")");
            // Only nonzero adjustments become details: a qsa of -3 gives a delivery of -3 at the
            // article's pamp.
            requetes.Add("INSERT INTO detmvt (no_detmvt, no_ligmvt, no_article, pa, qt_liv, t_flag_type, t_datevaleur) SELECT nextval('no_seq'), l.no_ligmvt, ia.no_article, ia.pamp, ia.qsa, " +
                FlagTypeInventaire + ", " + date + " FROM invnewarticle AS ia JOIN invmagasin AS im USING(no_invmagasin) JOIN ligmvt AS l ON (l.no_entmvt = im.no_entmvt) " +
                "JOIN article AS a ON (a.no_article = ia.no_article) WHERE im.no_invent = " + no + " AND a.no_critmod = " + NoCritmod + " AND ia.qsa <> 0");
            Envoie(c, requetes);
            // Rereads the first movement number so GetInventNoEntMvt follows the movements once
            // they exist.
            LitNoEntMvt(c);
        }

        /// <summary>
        /// Affecte la décote (en %) aux articles de l'inventaire que retient le filtre
        /// </summary>
        public void SaisieDecote(ContexteMetier c, string XMLFilter, decimal P100)
        {
            var filtre = new ExtractionWindow.FrontEndFilterComponent();
            filtre.FilterQuery("FROM article, critmod, modele");
            filtre.XMLFilter = XMLFilter;
            // The percentage becomes a fraction with a dot decimal: 15 gives 0.15. Only articles
            // of this inventory that the filter returns are changed.
            Envoie(c, new[] { "UPDATE invnewarticle SET decote = " + (P100 / 100).ToString(CultureInfo.InvariantCulture) + " WHERE no_invmagasin IN (SELECT no_invmagasin FROM invmagasin " +
                "WHERE no_invent = " + _NoInvent + ") AND no_article IN (" + filtre.GetSQL("article.no_article") + ")" });
        }

        /// <summary>
        /// Enregistre l'état de l'inventaire ; en clôture, valide les mouvements des ajustements (le stock prend les quantités ajustées)
        /// et l'inventaire est clôturé
        /// </summary>
        public void Sauvegarde(ContexteMetier c)
        {
            string no = _NoInvent.ToString();
            // The state is always written, whatever its value.
            var requetes = new List<string> { "UPDATE invent SET state = " + (int)_State + " WHERE no_invent = " + no };
            if (_State == InventaireStates.EnCloture)
            {
                string lignes = "SELECT l.no_ligmvt FROM ligmvt AS l JOIN invmagasin AS im ON (im.no_entmvt = l.no_entmvt) WHERE im.no_invent = " + no;
                // Stock takes each detail not yet applied (t_maj 0) before the details are flagged
                // 2, so running this twice cannot apply the same detail again.
                requetes.Add("UPDATE article AS a SET stock = a.stock + d.qt_liv, t_lastmodif = now() at time zone 'utc' FROM detmvt AS d WHERE d.no_article = a.no_article AND d.t_maj = 0 AND d.no_ligmvt IN (" + lignes + ")");
                requetes.Add("UPDATE detmvt SET t_maj = 2 WHERE t_maj = 0 AND no_ligmvt IN (" + lignes + ")");
                requetes.Add("UPDATE entmvt SET maj = 2 WHERE no_entmvt IN (SELECT no_entmvt FROM invmagasin WHERE no_invent = " + no + ")");
                requetes.Add("UPDATE invent SET state = " + (int)InventaireStates.Close + " WHERE no_invent = " + no);
            }
            Envoie(c, requetes);
            // The local state follows the Close sent above.
            if (_State == InventaireStates.EnCloture)
                _State = InventaireStates.Close;
        }

        /// <summary>
        /// Reprend dans l'inventaire des fichiers de codes barres d'autres inventaires
        /// </summary>
        public static void MoveEntInvBar(ContexteMetier c, long NoInvent, string[] NoEntInvBars)
        {
            // Per file, the quantities are first removed from the inventory the file belongs to,
            // then the file is moved, then integrated. The queries read entinvbar when they run,
            // so the removal hits the old inventory and the integration the new one.
            Envoie(c, NoEntInvBars.SelectMany(f => SQLDesintegreFichier(f).Concat(new[] { "UPDATE entinvbar SET no_invent = " + NoInvent + " WHERE no_entinvbar = " + Convert.ToInt64(f) })
                .Concat(SQLIntegreFichier(f))));
        }

        /// <summary>
        /// Retire de l'inventaire des fichiers de codes barres et leurs quantités
        /// </summary>
        public static void AnnuleEntInvBar(ContexteMetier c, long NoInvent, string[] NoEntInvBars)
        {
            // Per file, the quantities are removed first, then its lines and the file are deleted,
            // but only while it belongs to NoInvent.
            Envoie(c, NoEntInvBars.SelectMany(f => SQLDesintegreFichier(f).Concat(new[]
            {
                "DELETE FROM invcode WHERE no_entinvbar IN (SELECT no_entinvbar FROM entinvbar WHERE no_entinvbar = " + Convert.ToInt64(f) + " AND no_invent = " + NoInvent + ")",
                "DELETE FROM entinvbar WHERE no_entinvbar = " + Convert.ToInt64(f) + " AND no_invent = " + NoInvent
            })));
        }
        #endregion
    }
}
