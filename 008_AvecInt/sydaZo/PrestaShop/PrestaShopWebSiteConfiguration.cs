/*
 * Loads and holds the settings one PrestaShop web site needs: reference store, seller, till code,
 * card type, country and currency, the three tax-bearing sous-famille entries (RFS) and the sets
 * of stores. The database constructor runs its queries in a fixed order. It reads the si_site row
 * first, because its store and seller numbers feed the store and seller queries, and the store's
 * country feeds the tax-rate subquery of the RFS query. Each step throws if its row is missing.
 * The URL/key constructor runs no query and keeps the default codes. GetNoReglementFor maps
 * PrestaShop payment module names to payment numbers, and caches that table after its first call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using sydaZo.Parametrage;
using RepCommon;
using RepGestionBase;
using RepGestionSQL;
using TemplateObjet;
using TemplateObjet.API;

namespace sydaZo.PrestaShop
{
    public class PrestaShopWebSiteConfiguration
    {
        public readonly long NoSite;
        public readonly string CodedNoSite;
        /// <summary>
        /// Reference store number. It is read from si_site and drives the magasin, société and
        /// default-stock queries.
        /// </summary>
        private long _NoMagasinRef = 0;

        private ulong _NoPaysMagRef;
        private string _PaysMagRefISOCode;

        private ulong _NoMonnaieRef;

        private long _NoVendeur;
        private long _NoTypeCarte;

        private HashSet<long> _NosMagasinSociete;
        private HashSet<long> _NosMagasinStock;

        internal PrestaShopXmlConfig _SpecificConfig = new PrestaShopXmlConfig();

        internal string _PrestaShopSupplierID;
        internal string _PrestaShopRecuperationSupplierID;

        /// <summary>
        /// These three defaults stay in effect for a configuration built from a URL and key, since
        /// that constructor runs no query.
        /// </summary>
        private int _CodeMagasinRef = 1;
        private int _CodeVendeur = 1;
        private int _CodeCaisse = 99;

        /// <summary>
        /// Pairs a sous-famille number with a tax multiplier stored as 1 plus the current rate, so
        /// a rate of 0.2 gives 1.2.
        /// </summary>
        public class RFS
        {
            public long No { get; private set; }
            public decimal TauxTaxe { get; private set; }

            internal RFS(long no, decimal taxe)
            {
                this.No = no;
                this.TauxTaxe = taxe;
            }
        }

        public RFS RFS_Emballage { get; private set;  }
        public RFS RFS_FraisDePort { get; private set; }
        public RFS RFS_Divers { get; private set; }

        public PrestaShopXmlConfig Config { get { return _SpecificConfig; } }

        public long NoMagasinRef { get { return _NoMagasinRef; } }
        public long NoVendeur { get { return _NoVendeur; } }

        public ulong NoPaysMagRef { get { return _NoPaysMagRef; } }
        public string PaysMagRefISOCode { get { return _PaysMagRefISOCode; } }

        public ulong NoMonnaieRef { get { return _NoMonnaieRef; } }

        public string PrestaShopSupplierID { get { return _PrestaShopSupplierID; } }
        public string PrestaShopRecuperationSupplierID { get { return _PrestaShopRecuperationSupplierID; } }

        public IEnumerable<long> NosMagasinStock  { get { return _NosMagasinStock; } }
        public IEnumerable<long> NosMagasinSociete { get { return _NosMagasinSociete; } }

        public int CodeMagasinRef { get { return _CodeMagasinRef; } }
        public int CodeVendeur { get { return _CodeVendeur; } }
        public int CodeCaisse { get { return _CodeCaisse; } }

        public long NoTypeCarte { get { return _NoTypeCarte; } }

        public PrestaShopWebSiteConfiguration(string URL, string Key)
        {
            _SpecificConfig.URL = URL;
            _SpecificConfig.APIKey = Key;

            this.NoSite = 0;
            // NoSite is 0 here, so the coded form is "0.0".
            CodedNoSite = ComputeCodedIdSite(NoSite);

            _NoMagasinRef = 0;
        }

        private string ComputeCodedIdSite(long idSite)
        {
            // Formats the low 14 bits, then the remaining high bits, separated by a dot. Example:
            // 20000 & 16383 = 3616 and 20000 >> 14 = 1, giving "3616.1".
            return String.Format("{0}.{1}", idSite & 0b11111111111111, idSite >> 14);
        }

        public PrestaShopWebSiteConfiguration(ContexteMetier ctx, long id_site)
        {
            if (id_site == 0)
                throw new LoadResources.LException("Impossible de charger la configuration : aucun numéro de site fourni");

            this.NoSite = id_site;
            CodedNoSite = ComputeCodedIdSite(NoSite);

            // Defaults to All in case the si_site query reads no row, though that case throws
            // before the value is used.
            StockMethod sMethod = StockMethod.All;

            Boolean found = false;

            ctx.SQLReader(String.Format(@"SELECT s.no_si_site, s.params, s.no_vendeur, s.no_magasin, s.caisse, s.no_typecarte,
                                                s.stock_method, 1
                                                FROM si_site AS s WHERE s.no_si_site = {0}", NoSite), delegate(SQLReaderResult result)
                {
                    found = true;
                    _NoVendeur       = result.DataReader.GetInt64(2);
                    _NoMagasinRef    = result.DataReader.GetInt64(3);
                    _CodeCaisse      = result.DataReader.GetInt32(4);
                    _NoTypeCarte     = result.DataReader.GetInt64(5);
                    sMethod          = (StockMethod)result.DataReader.GetInt32(6);
                    // The last selected column is the constant 1, so this flag is true for each
                    // row read. An empty or null params column then yields a default
                    // configuration.
                    bool hasXmlConfig = result.DataReader.GetInt32(7) == 1;

                    if (hasXmlConfig)
                    {
                        var xml = result.DataReader.GetString(1);
                        if (xml == "" || xml == null)
                            _SpecificConfig = new PrestaShopXmlConfig();
                        else
                            _SpecificConfig = SerializableXml<PrestaShopXmlConfig>.LoadFromXMLWithError(xml);
                    }
                });

            if (!found)
                throw new FileNotFoundException("La configuration du site {0} n'a pas été trouvée !".StringFormat(this.NoSite));

            // Reached when deserialising the params XML leaves no configuration.
            if (_SpecificConfig == null)
                throw new LoadResources.LException("Le site {0} n'est pas un site PrestaShop !", this.NoSite);

            found = false;

            ctx.SQLReader($"SELECT m.code_magasin, m.no_pays, m.no_monnaies, p.iso_3166a2 FROM magasin AS m LEFT JOIN pays AS p ON (p.no_pays = m.no_pays) WHERE m.no_magasin = {_NoMagasinRef}", delegate (SQLReaderResult result)
            {
                _CodeMagasinRef = result.DataReader.GetInt32(0);
                // no_pays and no_monnaies are read as strings and converted to ulong. A
                // non-numeric value makes Convert throw.
                _NoPaysMagRef = Convert.ToUInt64(result.DataReader.GetString(1));
                _NoMonnaieRef = Convert.ToUInt64(result.DataReader.GetString(2));
                _PaysMagRefISOCode = result.DataReader.GetString(3);
                found = true;
            });

            if (found == false)
                throw new LoadResources.LException("Le magasin {0} n'a pas été trouvé !", _NoMagasinRef);

            found = false;

            ctx.SQLReader($"SELECT v.code_vendeur FROM vendeur AS v WHERE v.no_vendeur = {_NoVendeur}", delegate (SQLReaderResult result)
            {
                _CodeVendeur = result.DataReader.GetInt32(0);
                found = true;
            });

            if (found == false)
                throw new LoadResources.LException("Le vendeur {0} n'a pas été trouvé !", _NoVendeur);


            List<String> codes = new List<string>();

            // Only non-empty codes go into the IN list. An RFS whose code is missing is therefore
            // never found, and the matching check below throws.
            foreach (string code in new string[] { _SpecificConfig.CodeRFSDivers, _SpecificConfig.CodeRFSFraisDePort, _SpecificConfig.CodeRFSFraisEmballage })
                if (code != null && code != "")
                    codes.Add(code);

            // The subquery picks the rate whose validity period contains the current time, for the
            // reference store's country and the sous-famille's tax group. It keeps only
            // non-quarantined rates and taxes of order 1.
            ctx.SQLReader($@"SELECT rfs.code_rfs, rfs.no_sous_famille, 
            (SELECT tt.taux FROM tauxtaxe AS tt LEFT JOIN taxe AS t ON (t.no_taxe = tt.no_taxe AND t.ordre = 1 AND t.quarantaine = 0) WHERE tt.quarantaine = 0 AND NOW() >= tt.date_debut AND NOW() < tt.date_fin AND t.no_pays = {_NoPaysMagRef} AND t.no_groupe_taxe = rfs.no_groupe_taxe)
                FROM sous_famille AS rfs WHERE rfs.code_rfs IN ({StringSQL.GenerationINCote(codes)})", delegate (SQLReaderResult result)
            {
                RFS newRFS = new RFS(result.DataReader.GetInt64(1), (1 + result.DataReader.GetDecimal(2)));
                string code = result.DataReader.GetString(0);

                // The three tests are independent, so one row can fill several RFS properties when
                // the configuration repeats the same code.
                if (code == _SpecificConfig.CodeRFSDivers)
                    RFS_Divers = newRFS;

                if (code == _SpecificConfig.CodeRFSFraisDePort)
                    RFS_FraisDePort = newRFS;

                if (code == _SpecificConfig.CodeRFSFraisEmballage)
                    RFS_Emballage = newRFS;
            });


            if (RFS_Divers == null)
                throw new Exception("N'a pas pu trouver la RFS {0} pour l'équilibrage !".StringFormat(_SpecificConfig.CodeRFSDivers ?? "?"));

            if (RFS_FraisDePort == null)
                throw new Exception("N'a pas pu trouver la RFS {0} pour les frais de port !".StringFormat(_SpecificConfig.CodeRFSFraisDePort ?? "?"));

            if (RFS_Emballage == null)
                throw new Exception("N'a pas pu trouver la RFS {0} pour les frais d'emballage !".StringFormat(_SpecificConfig.CodeRFSFraisEmballage ?? "?"));

            // Collects every store of the same société as the reference store, including the
            // reference store itself.
            this._NosMagasinSociete = new HashSet<long>(ctx.SqlQueryList<long>($"SELECT no_magasin FROM magasin WHERE no_societe = (SELECT no_societe FROM magasin WHERE no_magasin = {_NoMagasinRef})", 0));

            this._NosMagasinStock = new HashSet<long>();

            string sql_mag_stock     = null;

            switch (sMethod)
            {
                case StockMethod.All:
                    sql_mag_stock = "SELECT no_magasin FROM magasin WHERE quarantaine = 0";
                    break;

                case StockMethod.OnlyNotPublished:
                    // Keeps non-quarantined stores that have no si_magasin row for this site, or
                    // whose row for this site has published = 0.
                    sql_mag_stock = $"SELECT m.no_magasin FROM magasin AS m LEFT JOIN si_magasin AS s ON (s.no_magasin = m.no_magasin AND s.no_si_site = {NoSite}) WHERE m.quarantaine = 0 AND ((s.no_si_magasin IS NULL) OR (s.published = 0))";
                    break;

                case StockMethod.OnlyPublished:
                    sql_mag_stock = $"SELECT s.no_magasin FROM si_magasin AS s LEFT JOIN magasin AS m ON (m.no_magasin = s.no_magasin) WHERE s.no_si_site = {NoSite} AND s.published > 0 AND m.quarantaine = 0";
                    break;

                // Leaves the stock store set empty.
                case StockMethod.DoNotHandle:
                    sql_mag_stock = null;
                    break;

                default:
                    // Any enum value not listed above falls back to the reference store alone.
                    _NosMagasinStock.Add(_NoMagasinRef);
                    break;
            }

            if (sql_mag_stock != null)
                ctx.SQLReader(sql_mag_stock, delegate (SQLReaderResult result)
                {
                    _NosMagasinStock.Add(result.DataReader.GetInt64(0));
                });
        }

        public void Init(ContexteMetier ctx)
        {
            // A configuration built from a URL and key has no stock set until this call, which
            // gives it an empty one.
            if (_NosMagasinStock == null)
                _NosMagasinStock = new HashSet<long>();

            _Inited = true;
        }

        private bool _Inited = false;
        public bool Inited => _Inited;

        private Dictionary<string, KeyValuePair<string, long>> _PaymentsPrestaModuleNoReg = null;

        public long GetNoReglementFor(ContexteMetier ctx, string prestaShopModule)
        {
            var dic = _PaymentsPrestaModuleNoReg;
            
            if (dic == null)
            {
                dic = new Dictionary<string, KeyValuePair<string, long>>();

                // The built-in pairs come first and the configured PaymentsEquv string is appended
                // after them. Because entries are assigned by key, a configured entry with the
                // same lower-cased name replaces the built-in one. Each resolved value keeps the
                // type_reg code together with its no_reglement. The lookup is given 0 as its
                // fallback, which is why a Value of 0 is reported below as a payment mode that
                // does not exist.
                var tab = ("detaxe=DE;remise_caisse=RE;voucher=RB;*=RG;" + _SpecificConfig.PaymentsEquv).Split(';');

                foreach (var s in tab)
                {
                    var ts = s.Trim().Split('=');

                    // Segments without exactly one "=" are skipped, so the trailing empty segment
                    // left by a final ";" is ignored.
                    if (ts.Length == 2)
                    {
                        dic[ts[0].Trim().ToLower()] = new KeyValuePair<string, long>(ts[1], ctx.SqlQueryScalar<long>($"SELECT no_reglement FROM reglement WHERE type_reg = '{FormatString.SqlEscape(ts[1])}'", 0));
                    }
                }

                // Built once, on first use. Later changes to PaymentsEquv are not seen by this
                // instance.
                _PaymentsPrestaModuleNoReg = dic;
            }


            // The module name is matched after trimming and lower-casing. An unknown name falls
            // back to the "*" entry, which maps to RG unless the configuration overrides it.
            string module = dic.ContainsKey(prestaShopModule.Trim().ToLower()) ? prestaShopModule.Trim().ToLower() : "*";

            if (dic.ContainsKey(module))
            {
                if (dic[module].Value == 0)
                    throw new Exception("Mode de règlement Prestashop '{0}' est résolu en mode de règlement {1} sous Polaris qui n'existe pas : veuillez le corriger dans la section équivalence des modes de règlements de la configuration du site Internet !".StringFormat(prestaShopModule, dic[module].Key));

                return dic[module].Value;
            }

            throw new Exception("Mode de règlement Prestashop '{0}' inconnu : veuillez le renseigner dans la section équivalence des modes de règlements de la configuration du site Internet !".StringFormat(prestaShopModule));

        }

    }
}
