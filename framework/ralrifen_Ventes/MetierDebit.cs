/*
 * Builds one sale of a sales day in memory: the ligvte fields in a dictionary, detail lines and
 * payments, with article, card and voucher numbers looked up as they are added. Sauvegarde draws
 * row numbers from no_seq for rows that have none, resolves payment types to their numbers, and
 * sends the sale, details, payments and voucher returns as one replication message. Numbers drawn
 * are kept on the objects, so saving again updates the same rows. The NF525 print traces are sent
 * at once, apart from Sauvegarde, to the row of the current sale number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GestionVte.Bons;
using ralrifen_Clients;
using RepGestionBase;
using RepGestionBase.Replication;
using TemplateObjet.API;
using static RepCommon.Constantes;

namespace ralrifen_Ventes
{
    public enum TAction
    {
        aRien
    }

    /// <summary>
    /// Vente (ligvte) d'une journée : ses détails (detvte) et ses règlements (regvte)
    /// </summary>
    public class MetierDebit
    {
        public class DetVte
        {
            /// <summary>
            /// Sent as taxe1; 1 unless changed.
            /// </summary>
            public decimal Taxe1 = 1;
            /// <summary>
            /// Total price, set to quantity times price when the detail is added and not recomputed
            /// if Qte or PV change later.
            /// </summary>
            public decimal PVT;
            internal long? NoSousFamille;
            internal long? NoArticle;
            public string Code;
            public int Qte;
            internal decimal PV;
            public string Libelle;
            public bool Defectueux;
            public bool IsMessageDefectueux;
            /// <summary>
            /// Row number drawn at the first save and reused by later ones.
            /// </summary>
            internal long? NoDetVte;
        }

        public class ModReg
        {
            public string TransacId;
            public decimal Rg;
            /// <summary>
            /// 0 for payments given by type; replaced at save by the number looked up from TypeReg.
            /// </summary>
            internal long NoReglement;
            internal decimal? Devise;
            internal long? NoBon;
            internal string CodeBon;
            public string TypeReg;
            internal long? NoRegVte;

            public void SetDevise(decimal otherCurrencyAmount, decimal amount)
            {
                // Rg is replaced by the amount, and the foreign-currency amount is kept beside it.
                Devise = otherCurrencyAmount;
                Rg = amount;
            }
        }

        /// <summary>
        /// Null until the first save, unless the sale was loaded.
        /// </summary>
        private long? _NoLigVte;
        private readonly MetierJourneeVente _JourneeVente;
        private readonly Dictionary<string, object> _LigVte = new Dictionary<string, object>();
        private readonly List<DetVte> _DetVtes = new List<DetVte>();
        private readonly List<ModReg> _ModRegs = new List<ModReg>();

        public MetierCarteClient MetierCarteClient { get; private set; }

        public MetierJourneeVente MetierJourneeVente
        {
            get { return _JourneeVente; }
        }

        internal MetierDebit(MetierJourneeVente journeeVente, long noVendeur)
        {
            _JourneeVente = journeeVente;
            // The seller is the only field set on a new sale.
            _LigVte["no_vendeur"] = noVendeur;
        }

        private MetierDebit(long noLigVte)
        {
            // Only the number is known here: no day and no fields.
            _NoLigVte = noLigVte;
        }

        /// <summary>
        /// Ventes enregistrées qui portent ce tag
        /// </summary>
        public static List<MetierDebit> LoadTag(ContexteMetier ctx, string tag, bool details, bool reglements)
        {
            // Each sale returned holds only its number.
            return ctx.SqlQueryListInt64(string.Format("SELECT no_ligvte FROM ligvte WHERE tag = '{0}'", FormatString.SqlEscape(tag))).Select(no => new MetierDebit(no)).ToList();
        }

        /// <summary>
        /// Vente enregistrée de ce numéro, avec sa journée ; null si elle n'existe pas
        /// </summary>
        public static MetierDebit Load(ContexteMetier ctx, long? noLigVte)
        {
            MetierDebit debit = null;
            // No matching row leaves the result null; a null number is queried as 0. The day comes
            // from AutoCreateVente with the header date, shop and register, and the seller is set
            // to 0.
            ctx.SQLReader(string.Format("SELECT e.date_vte, e.no_magasin, e.caisse FROM ligvte AS l JOIN entvte AS e ON (e.no_entvte = l.no_entvte) WHERE l.no_ligvte = {0}", noLigVte ?? 0),
                r => debit = new MetierDebit(MetierJourneeVente.AutoCreateVente(ctx, r.DataReader.GetDateTime(0), r.DataReader.GetInt64(1), r.DataReader.GetInt16(2), false), 0) { _NoLigVte = noLigVte });
            return debit;
        }

        public void SetLigVteLibelle(string libelle) { _LigVte["libelle"] = libelle; }
        public void SetLigVteTag(string tag) { _LigVte["tag"] = tag; }
        public void SetVenteInternet(bool internet) { _LigVte["internet"] = internet; }
        public void SetNomLogiciel(string nomLogiciel) { _LigVte["nom_logiciel"] = nomLogiciel; }

        /// <summary>
        /// Rattache la vente au membre et à sa dernière carte de client, s'il en a une
        /// </summary>
        public void AddCarte(ContexteMetier ctx, string noCarte, long? noMembre)
        {
            _LigVte["no_membre"] = noMembre;
            // Most recently emitted non-quarantined card of the member, or null when it has none;
            // no_membre is stored even when null.
            _LigVte["no_carteclient"] = ctx.SqlQueryListInt64(string.Format("SELECT no_carteclient FROM carteclient WHERE no_membre = {0} AND quarantaine = 0 ORDER BY date_emit DESC", noMembre ?? 0))
                .Cast<long?>().FirstOrDefault();
            MetierCarteClient = MetierCarteClient.LoadFromMembre(ctx, noMembre);
        }

        public bool IsMembre()
        {
            // A key present with a null value does not count as a member.
            return _LigVte.TryGetValue("no_membre", out object no) && no != null;
        }

        /// <summary>
        /// Vente faite hors de la caisse (Internet)
        /// </summary>
        public bool GetLigVteExterieur()
        {
            // Unset means false.
            return _LigVte.TryGetValue("internet", out object internet) && (bool)internet;
        }

        public long? GetLigVteNoLigVte()
        {
            return _NoLigVte;
        }

        public IEnumerable<DetVte> GetDetVtes()
        {
            return _DetVtes;
        }

        public IEnumerable<ModReg> GetModRegs()
        {
            return _ModRegs;
        }

        /// <summary>
        /// Le tiroir-caisse s'ouvre pour un règlement en espèces ou par chèque
        /// </summary>
        public bool IsOpenTiroir()
        {
            // Types set by AddModReg are upper-cased, so "es" counts too; payments added by number
            // alone have no type and never open the drawer.
            return _ModRegs.Any(m => m.TypeReg == "ES" || m.TypeReg == "CH");
        }

        /// <summary>
        /// Trace NF525 : ticket imprimé à la demande du client
        /// </summary>
        public void ImpressionDemandeClient(ContexteMetier ctx, bool demande)
        {
            // Updates only this column of the sale row, at once and apart from Sauvegarde.
            ctx.SendToReplicateur(new InsUpdateMagic("ligvte", new[] { new Field("impression_demande", demande) }, _NoLigVte), RepPriorities.Normal, JobTypes.Admin);
        }

        /// <summary>
        /// Trace NF525 : ticket envoyé par e-mail
        /// </summary>
        public void ImpressionEmail(ContexteMetier ctx, bool email)
        {
            ctx.SendToReplicateur(new InsUpdateMagic("ligvte", new[] { new Field("impression_email", email) }, _NoLigVte), RepPriorities.Normal, JobTypes.Admin);
        }

        /// <summary>
        /// Bons émis par la vente
        /// </summary>
        public IEnumerable<MetierBon> GetBonDebit(ContexteMetier ctx)
        {
            var bons = new List<MetierBon>();
            // Non-quarantined vouchers whose no_ligvte is this sale; a null sale number is queried
            // as 0.
            ctx.SQLReader(string.Format("SELECT c.code, b.montant FROM bon AS b JOIN code AS c ON (c.no_code = b.no_code) WHERE b.no_ligvte = {0} AND b.quarantaine = 0", _NoLigVte ?? 0),
                r => bons.Add(new MetierBon(r.DataReader.GetString(0), r.DataReader.GetDecimal(1))));
            return bons;
        }

        /// <summary>
        /// Bons repris en règlement de la vente
        /// </summary>
        public IEnumerable<MetierBon> GetBonRetour()
        {
            // Each voucher amount is the payment amount Rg.
            return _ModRegs.Where(m => m.NoBon != null).Select(m => new MetierBon(m.CodeBon, m.Rg));
        }

        public bool IsCarte()
        {
            return _LigVte.TryGetValue("no_carteclient", out object no) && no != null;
        }

        /// <summary>
        /// Détail sur une famille (sous_famille) sans article
        /// </summary>
        public DetVte AddDetail(ContexteMetier ctx, long noSousFamille, int qty, decimal price)
        {
            // Example: 3 at 2.50 gives PVT 7.50.
            return AddDetail(new DetVte { NoSousFamille = noSousFamille, Qte = qty, PV = price, PVT = qty * price });
        }

        /// <summary>
        /// Détail de l'article du magasin qui porte ce code (référence ou EAN) ; un code inconnu reste sur le détail sans article
        /// </summary>
        public DetVte AddDetail(ContexteMetier ctx, string code, TAction action, int qty, decimal price)
        {
            // The code is trimmed on both sides and looked up among articles of the day's shop;
            // the first match is taken, but Code and Libelle keep the code as given.
            var articles = ctx.SqlQueryListInt64(string.Format(@"SELECT a.no_article FROM code AS c JOIN critcode AS cc ON (cc.no_code = c.no_code)
                JOIN article AS a ON (a.no_critmod = cc.no_critmod AND a.no_libtaille = cc.no_libtaille) WHERE TRIM(c.code) = '{0}' AND a.no_magasin = {1}",
                FormatString.SqlEscape(code.Trim()), _JourneeVente.NoMagasin));
            return AddDetail(new DetVte { Code = code, Libelle = code, NoArticle = articles.Cast<long?>().FirstOrDefault(), Qte = qty, PV = price, PVT = qty * price });
        }

        private DetVte AddDetail(DetVte det)
        {
            _DetVtes.Add(det);
            return det;
        }

        public ModReg AddModReg(long noReglement, decimal amount)
        {
            var mod = new ModReg { NoReglement = noReglement, Rg = amount };
            _ModRegs.Add(mod);
            return mod;
        }

        /// <summary>
        /// Règlement du type donné (type_reg, sans casse)
        /// </summary>
        public ModReg AddModReg(string typeReg, decimal amount, string transacId, decimal? devise, long? noBon)
        {
            // Starts with payment number 0, resolved from the type at save.
            var mod = AddModReg(0, amount);
            mod.TypeReg = typeReg.ToUpper();
            mod.TransacId = transacId;
            mod.Devise = devise;
            mod.NoBon = noBon;
            return mod;
        }

        /// <summary>
        /// Règlement par le bon d'achat qui porte ce code (type de règlement RB), ou null si le bon est inconnu ou déjà repris, dans la base ou dans cette vente
        /// </summary>
        public ModReg AddBonModReg(ContexteMetier ctx, string code)
        {
            ModReg mod = null;
            // Only vouchers neither quarantined nor returned; the subquery supplies the RB payment
            // number. Each matching row not already in this sale adds a payment and the last one
            // added is returned.
            ctx.SQLReader(string.Format(@"SELECT b.no_bon, b.montant, (SELECT no_reglement FROM reglement WHERE type_reg = 'RB') FROM bon AS b JOIN code AS c ON (c.no_code = b.no_code)
                WHERE TRIM(c.code) = '{0}' AND b.quarantaine = 0 AND b.date_retour IS NULL", FormatString.SqlEscape(code.Trim())), r =>
            {
                // A voucher already taken in this sale is skipped, so scanning its code again
                // returns null.
                if (_ModRegs.Any(m => m.NoBon == r.DataReader.GetInt64(0)))
                    return;
                mod = AddModReg(r.DataReader.GetInt64(2), r.DataReader.GetDecimal(1));
                mod.NoBon = r.DataReader.GetInt64(0);
                mod.CodeBon = code;
                mod.TypeReg = "RB";
            });
            return mod;
        }

        /// <summary>
        /// Enregistre la vente, ses détails, ses règlements et la reprise des bons en un message
        /// </summary>
        public void Sauvegarde(ContexteMetier ctx, bool replication)
        {
            Func<long> nouveauNo = () => ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')");
            // The sale number is drawn once and kept for later saves.
            _NoLigVte = _NoLigVte ?? nouveauNo();
            // The sale is attached to its day's header on every save.
            _LigVte["no_entvte"] = _JourneeVente.NoEntVte;
            // Every field set in the dictionary is sent, including no_entvte.
            var instructions = new List<Instruction> { new InsUpdateMagic("ligvte", _LigVte.Select(c => new Field(c.Key, c.Value)).ToArray(), _NoLigVte) };
            // Each detail sends both qte and qt_vte as Qte and the day's date; its number is drawn
            // inside the expression only when it has none.
            foreach (var det in _DetVtes)
                instructions.Add(new InsUpdateMagic("detvte", new[] { new Field("no_ligvte", _NoLigVte), new Field("no_sous_famille", det.NoSousFamille), new Field("no_article", det.NoArticle),
                    new Field("date_vte", _JourneeVente.GetEntVteDateVte()), new Field("code", det.Code), new Field("qte", det.Qte), new Field("qt_vte", det.Qte), new Field("pv", det.PV), new Field("taxe1", det.Taxe1), new Field("pvt", det.PVT),
                    new Field("libelle", det.Libelle) }, det.NoDetVte = det.NoDetVte ?? nouveauNo()));
            foreach (var mod in _ModRegs)
            {
                // Typed payments, including RB vouchers, have their payment number looked up again
                // on every save.
                if (mod.TypeReg != null)
                    mod.NoReglement = ctx.SqlQueryScalar<long>(string.Format("SELECT no_reglement FROM reglement WHERE type_reg = '{0}'", FormatString.SqlEscape(mod.TypeReg)));
                instructions.Add(new InsUpdateMagic("regvte", new[] { new Field("no_ligvte", _NoLigVte), new Field("no_reglement", mod.NoReglement), new Field("rg", mod.Rg),
                    new Field("transac_id", mod.TransacId), new Field("devise", mod.Devise), new Field("no_bon", mod.NoBon) }, mod.NoRegVte = mod.NoRegVte ?? nouveauNo()));
                // A voucher used as payment is marked returned once, dated with the sales day.
                if (mod.NoBon != null)
                    instructions.Add(new InsUpdateMagic("bon", new[] { new Field("n_retour", 1), new Field("date_retour", _JourneeVente.GetEntVteDateVte()) }, mod.NoBon));
            }
            // The whole sale is sent as one message.
            ctx.SendToReplicateur(int.MaxValue, instructions, RepPriorities.Normal, JobTypes.Admin, null);
        }
    }
}
