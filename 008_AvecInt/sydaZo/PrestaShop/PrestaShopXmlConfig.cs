using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using RepGestionBase;
using TemplateObjet;
using TemplateObjet.API;

namespace sydaZo.PrestaShop
{
    /// <summary>
    /// Site settings stored as XML in si_site.params. Element names come from the XmlElement
    /// attributes, so renaming them breaks stored configurations.
    /// </summary>
    public class PrestaShopXmlConfig : SerializableXml<PrestaShopXmlConfig>
    {
        /// <summary>
        /// Default payment mapping, used when payments_equiv is absent. A configured value replaces
        /// it entirely, so cheque must then be listed again.
        /// </summary>
        private string _PrestaShopPayments = "chèque=CH;";
        private string _PrestaTaxes = "";

        /// <summary>
        /// critère de fiche pour l'anniversaire
        /// </summary>
        private int _AnnivCritNo = 1;

        /// <summary>
        /// L'URL de PrestaShop
        /// </summary>
        private string _URL = "";

        /// <summary>
        /// La clé API de PrestaShop
        /// </summary>
        private string _APIKey = "";

        /// <summary>
        /// Toutes les options
        /// </summary>
        private PrestaShopSyncOptions _Options = PrestaShopSyncOptions.PAHT | PrestaShopSyncOptions.SyncPromos | PrestaShopSyncOptions.ConcatenateLevelsInName;

        // spécifique à l'équilibrage

        /// <summary>
        /// Le code de la Représentation Fiscale divers
        /// </summary>
        private string _CodeRFSDivers;

        /// <summary>
        /// Le code de la Représentation Fiscale des frais de port
        /// </summary>
        private string _CodeRFSFraisDePort;

        /// <summary>
        /// Le code de la Représentation Fiscale des frais d'emballage
        /// </summary>
        private string _CodeRFSFraisEmballage;

        /// <summary>
        /// URL of the preprod (if any)
        /// </summary>
        private string _PreprodURL;

        /// <summary>
        /// What's the order-barrier (in month) to export new order from the site.
        /// </summary>
        [XmlElement("order-barrier")]
        public int OrderBarrier { get; set; } = 6;

        /// <summary>
        /// Le modèle de définition d'un produit
        /// </summary>
        internal int[] _ModeleDefinition;

        /// <summary>
        /// Equivalences taxes sous Polaris vers groupe_taxe sous PrestaShop (clé : NoTaxe sous Polaris, valeur : id_tax_rules_group sous PrestaShop).
        /// </summary>
        private Dictionary<long, string> _TaxesPresta;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. Elements missing from the XML
        /// keep the field defaults.
        /// </summary>
        public PrestaShopXmlConfig()
        {

        }
        /// <summary>
        /// L'URL de PrestaShop
        /// </summary>
        [XmlElement("url")]
        public string URL
        {
            get { return _URL; }
            set
            {
                _URL = value;
                if (!_URL.StartsWith("http://") && !_URL.StartsWith("https://"))
                    _URL = "http://" + _URL;
                if (!_URL.EndsWith("/"))
                    _URL += "/";
            }
        }

        /// <summary>
        /// La clé API de PrestaShop
        /// </summary>
        [XmlElement("api_key")]
        public string APIKey
        {
            get { return _APIKey; }
            set { _APIKey = value; }
        }

        /// <summary>
        /// URL of the preprod (if any)
        /// </summary>
        [XmlElement("preprod-url")]
        public string PreprodURL
        {
            get { return _PreprodURL; }
            set
            {
                _PreprodURL = value;
                // Same normalisation as URL, except that null is kept and means no preprod URL.
                if (_PreprodURL != null)
                {
                    if (!_PreprodURL.StartsWith("http://") && !_PreprodURL.StartsWith("https://"))
                        _PreprodURL = "http://" + _PreprodURL;
                    if (!_PreprodURL.EndsWith("/"))
                        _PreprodURL += "/";
                }
            }
        }

        /// <summary>
        /// Specify whether or not we should use the preprod instead of the live site.
        /// </summary>
        [XmlElement("use-preprod")]
        public bool UsePreprod { get; set; }

        /// <summary>
        /// Toutes les options
        /// </summary>
        [XmlElement("catalog_options")]
        public PrestaShopSyncOptions Options
        {
            // Defaults to PAHT | SyncPromos | ConcatenateLevelsInName when catalog_options is
            // absent.
            get { return _Options; }
            set { _Options = value; }
        }

        /// <summary>
        /// Le code de la Représentation Fiscale divers
        /// </summary>
        [XmlElement("code_rfs_divers")]
        public string CodeRFSDivers
        {
            get { return _CodeRFSDivers; }
            set { _CodeRFSDivers = value; }
        }

        /// <summary>
        /// Le code de la Représentation Fiscale des frais de port
        /// </summary>
        [XmlElement("code_rfs_port")]
        public string CodeRFSFraisDePort
        {
            get { return _CodeRFSFraisDePort; }
            set { _CodeRFSFraisDePort = value; }
        }

        /// <summary>
        /// Le code de la Représentation Fiscale des frais d'emballage
        /// </summary>
        [XmlElement("code_rfs_emballage")]
        public string CodeRFSFraisEmballage
        {
            get { return _CodeRFSFraisEmballage; }
            set { _CodeRFSFraisEmballage = value; }
        }

        /// <summary>
        /// Définition des modes de règlements autorisés (RG liste paiement, RC caisse, DE détaxe, RE remise, RB bon cadeau, CB CB)
        /// module paiement prestashop = type de règlement polaris
        /// </summary>
        [XmlElement("payments_equiv")]
        public string PaymentsEquv
        {
            // Format is "module=type_reg;" pairs. GetNoReglementFor reads them after its built-in
            // entries.
            get { return _PrestaShopPayments; }
            set { _PrestaShopPayments = value; }
        }

        /// <summary>
        /// Equivalences taxes sous Polaris vers groupe_taxe sous PrestaShop (clé : NoTaxe sous Polaris, valeur : id_tax_rules_group sous PrestaShop).
        /// </summary>
        [XmlElement("taxes_equiv")]
        public string TaxesEquv
        {
            get { return _PrestaTaxes; }
            // Clears the parsed cache so the next GetGroupeTaxeOnPrestaShop call re-reads the new
            // text.
            set { _PrestaTaxes = value; _TaxesPresta = null; }
        }

        /// <summary>
        /// On first call, parses TaxesEquv as "no_taxe=id_tax_rules_group" pairs separated by ';'
        /// and caches the result, so "7=2;9=4" maps 7 to "2" and 9 to "4". A repeated key keeps the
        /// last value, and parts without exactly one '=' are skipped. A non-numeric key throws on
        /// this first lookup, not when the XML is loaded.
        /// </summary>
        public string GetGroupeTaxeOnPrestaShop(long no_taxe, bool returnNullIfNotFound = false)
        {
            var dic = _TaxesPresta;


            if (dic == null)
            {
                dic = new Dictionary<long, string>();

                var tab = TaxesEquv.Split(';');

                foreach(var s in tab)
                {
                    var ts = s.Trim().ToLower().Split('=');

                    if (ts.Length == 2)
                    {
                        var key = Convert.ToInt64(ts[0].Trim());
                        if (dic.ContainsKey(key))
                            dic[key] = ts[1].Trim();
                        else
                            dic.Add(key, ts[1].Trim());
                    }
                }

                _TaxesPresta = dic;
            }

            // An empty TaxesEquv gives an empty map, so every tax lands here.
            if (!dic.ContainsKey(no_taxe))
            {
                if (returnNullIfNotFound)
                    return null;

                throw new Exception(String.Format("Le groupe de taxes n°{0} n'a pas d'équivalent sur PrestaShop (avez-vous bien associé toutes les taxes ?)", no_taxe));
            }

            return dic[no_taxe];
        }

        /// <summary>
        /// critère de fiche pour l'anniversaire
        /// </summary>
        [XmlElement("birthday_crit_no")]
        public int CritAnniv
        {
            get { return _AnnivCritNo; }
            set { _AnnivCritNo = value; }
        }

        /// <summary>
        /// Le modèle de définition d'un produit
        /// </summary>
        [XmlElement("product_composition")]
        public int[] ProductDefinition
        {
            // Null when product_composition is absent from the XML.
            get { return _ModeleDefinition; }
            set { _ModeleDefinition = value; }
        }
    }
}
