/*
 * Edits one row of the si_site table as a PrestaShop site record. ReceiptSQLData takes the row's
 * column values, fills the controls and deserializes the XML options column into _CurrentCfg.
 * PushConfigToUI then copies that config into the checkboxes and the two mapping lists. On save,
 * InstructionAdd or InstructionUpdate first calls Collect, which reads the controls back into
 * _CurrentCfg before ToXml serializes it into the options argument. When the container is shown,
 * or the URL or API key changes, ReloadPrestaShopCache runs a background Traitment that fills
 * _CurrentCache with local tax groups and the remote site's tax rule groups, and the tax list
 * renders from that cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VegaControl;
using VegaControl.Templates;
using AvTextBox;
using TemplateRecord;
using AvForm;
using RepCommon;
using DesignProgress;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using sydaZo.PrestaShop;
using RepGestionBase;
using LoadResources;
using sydaZo.PrestaShop.LinkApi;
using RepGestionSQL;
using TemplateObjet;
using TemplateObjet.API;
using LienSGBDM;
using IOLicence;
using Parametre;

namespace iCatalog.ManageWebsites
{
    [Obsolete]
    public class WebsitePrestaShop : RecordSQLObject
    {
        private IContainer components;
        private VGroupBox vGroupBoxWebsite;
        private LienSGBDM.UIs.SchemaTextBox vTextBoxNomSite;
        private VLabel vLabelNomSite;
        private VPanel vPanelInfos;
        private VLabel vLabelDomainName;
        private VTextBox vTextBoxDomainName;
        private VComboBox vComboBoxPresentationStock;
        private VLabel vLabelMethod;
        private VLabel vLabelMagRef;
        private AvRechFile avRechFileVendeur;
        private AvRechFile avRechFileMagRef;
        private VLabel vLabelVendeur;
        private VTabControl vTabControl1;
        private VTabPage vTabPage1;
        private VLabel vLabel2;
        private AvRechFile avRechFileTCarte;
        private VLabel vLabelAPIKey;
        private VTextBox vTextBoxAPIKey;
        private VNumericUpDown vNumericUpDownCaisse;
        private VLabel vLabel3;
        private VGroupBox vGroupBox1;
        private VegaControl.Templates.VExplainations vLabelProgress;
        private VLabel vLabel9;
        private AvRechFile avRechFileRFSEquilibrage;
        private VLabel vLabel8;
        private AvRechFile avRechFileRFSEmballage;
        private VLabel vLabel7;
        private AvRechFile avRechFileRFSPort;
        private VCheckBox vCheckBoxSyncPA;
        private VTabPage vTabPage4;
        private VegaControl.Templates.VExplainations vExplainations1;
        private VLabel vLabel14;
        private Listes.BListView blistViewTVA;
        private Listes.BColumnHeader bColumnHeader1;
        private Listes.BColumnHeader bColumnHeader2;
        private VLabel vLabel15;
        private Listes.BListView blistViewRegls;
        private Listes.BColumnHeader bColumnHeader3;
        private Listes.BColumnHeader bColumnHeader4;
        private VegaControl.Templates.VExplainations vExplainations2;
        private VCheckBox vCheckBoxDoNotSyncPrice;
        private VCheckBox vCheckBoxDoNotSyncStock;
        private VTabPage vTabPage5;
        private VGroupBox vGroupBoxDenominateur;
        private VLabel vLabel20;
        private VCheckBox vCheckBoxDMNiveau4;
        private VCheckBox vCheckBoxDMNiveau3;
        private VCheckBox vCheckBoxDMNiveau2;
        private VCheckBox vCheckBoxDMNiveau1;
        private VCheckBox vCheckBoxConcatenateLevelsInName;
        private VCheckBox vCheckBoxPreprod;
        private VTextBox vTextBoxURLpreprod;
        private VLabel vLabel1;
        private Regex _RegExDomain = new Regex(@"^([\w\-\.]+)$");
        /// <summary>
        /// Holds the URL and key of the latest reload request plus the tax lists fetched for them.
        /// ReloadPrestaShopCache replaces it with a new instance on every call, and completion
        /// handlers compare against it to drop results that belong to an older request.
        /// </summary>
        private CurrentPrestaCache _CurrentCache = new CurrentPrestaCache();
        /// <summary>
        /// Working copy of the site's options. ReceiptSQLData replaces it, Collect writes every
        /// control into it, and the RFS and preprod handlers update single fields of it directly
        /// between saves.
        /// </summary>
        private PrestaShopXmlConfig _CurrentCfg = new PrestaShopXmlConfig();
        /// <summary>
        /// Cell editor for the second column of the TVA list; the constructor replaces this
        /// instance before registering it, and ReloadPrestaShopCache sets its combo values to the
        /// remote tax names.
        /// </summary>
        private AvRControlComboBoxMap prestaTaxesList = new AvRControlComboBoxMap();

        /// <summary>
        /// Snapshot tied to one URL and key pair: PolarisTaxes lists local tax groups as number and
        /// label, Taxes maps remote tax rule group ids to their names.
        /// </summary>
        private class CurrentPrestaCache
        {
            public string URL;
            public string KEY;
            public System.Version Version = new System.Version("1.4");
            public List<LibKey> PolarisTaxes = new List<LibKey>();

            public Dictionary<string, string> Taxes = new Dictionary<string, string>();

            /// <summary>
            /// Pairs a local tax group number with its label; ToString returns the label, so the
            /// object shows its label wherever it is turned into text.
            /// </summary>
            public class LibKey
            {
                public string no;
                public string libelle;

                public LibKey(string no, string lib)
                {
                    this.no = no;
                    libelle = lib;
                }

                public override string ToString()
                {
                    return libelle;
                }
            }
        }

        /// <summary>
        /// WebSite PRESTASHOP.
        /// </summary>
        public WebsitePrestaShop()
        {
            InitializeComponent();

            // In the designer only the controls are built; user parameters, cache loading and
            // column renderers are skipped.
            if (DesignMode) return;

            // The designer texts "Niveau 1" to "Niveau 4" are replaced by the level names
            // configured for the current user.
            vCheckBoxDMNiveau1.Text = Parametre.CurrentUser.Params.LocalComportement.Niveau1;
            vCheckBoxDMNiveau2.Text = Parametre.CurrentUser.Params.LocalComportement.Niveau2;
            vCheckBoxDMNiveau3.Text = Parametre.CurrentUser.Params.LocalComportement.Niveau3;
            vCheckBoxDMNiveau4.Text = Parametre.CurrentUser.Params.LocalComportement.Niveau4;

            // This flag is set on the initial config only; ReceiptSQLData later swaps _CurrentCfg
            // for a deserialized or freshly created object.
            _CurrentCfg.Options |= PrestaShopSyncOptions.NewInternetCustomerCreateNewAdress;
            vComboBoxPresentationStock.SelectedIndex = 0;

            // By the time the container is shown, ReceiptSQLData may have set the URL and key, so
            // the remote tax lookup can run with them.
            ContainerShown += delegate
            {
                // Read cache
                ReloadPrestaShopCache();
            };

            // Mise en place de la liaison colonne TVA Presta <-> TVA Pola
            prestaTaxesList = new AvRControlComboBoxMap();
            // Any input editors already registered on the TVA list are dropped so the combo map is
            // the one used for its editable column.
            blistViewTVA.ControlSaisies.Clear();
            blistViewTVA.ControlSaisies.Add(prestaTaxesList);

            // Row cells built by PushConfigToUI hold a LibKey in data[0]; anything else renders as
            // an empty string.
            bColumnHeader1.procStyle = delegate(TemplateObjet.ParamsControl.IParamsValues userParams, RepCommon.IDonneeTransform opt, object[] data)
            {
                CurrentPrestaCache.LibKey key = data[0] as CurrentPrestaCache.LibKey;
                if (key == null) return "";
                return key.libelle;
            };


            // Renders the remote tax group id stored in the row. For example, with Taxes holding
            // an entry for "3", id "3" shows that name, id "7" shows "? 7", and a row with no id
            // shows the translated "Aucun". An id can be unknown simply because the cache has not
            // finished loading.
            bColumnHeader2.procStyle = delegate(TemplateObjet.ParamsControl.IParamsValues userParams, RepCommon.IDonneeTransform IDonneeTransform, object[] data)
            {
                string NoTaxe = null;
                if (data.Length > 0) NoTaxe = data[0] as string;
                if (NoTaxe != null)
                {
                    Dictionary<string, string> taxes = _CurrentCache.Taxes;
                    if (taxes.ContainsKey(NoTaxe))
                    {
                        return taxes[NoTaxe];
                    }
                    else
                        return "? " + NoTaxe;
                }
                return LoadPack.Translate("Aucun");
            };

            // mise a jour de l'UI avec les données connues
            PushConfigToUI();
        }

        protected override string GetSQLTableName()
        {
            return "si_site";
        }

        protected override string GetTitleOnCreate()
        {
            return LoadPack.Translate("Création d'un site Internet");
        }

        protected override string GetTitleOnUpdate()
        {
            return LoadPack.Translate("Mise à jour d'un site Internet");
        }

        /// <summary>
        /// On a new record a background job counts non-quarantined si_site rows with site_type 2
        /// and compares the count to the licence's InternetSitesNb option. At or above the limit it
        /// posts a close of the form and throws an LException carrying the message for the user.
        /// PushConfigToUI follows the BeginExecute call directly and shows the default config.
        /// </summary>
        protected override void OnOpeningCreation()
        {
            base.OnOpeningCreation();
            Form frm = FindForm();
            new Traitment().OnDo(delegate(Traitment tt, ProgressStats pg)
            {
                ContexteFrontEnd cProgress = new ContexteFrontEnd(tt);

                if (Convert.ToInt32(cProgress.SQLReader(string.Format("SELECT COUNT(*) FROM si_site WHERE site_type = {0} and quarantaine = 0", 2))) >= cProgress.IOLicence.GetOptionNb(IOLicenceOptions.InternetSitesNb))
                {
                    // The close is posted through BeginInvoke instead of being called directly
                    // inside the job delegate.
                    frm.BeginInvoke(new ThreadStart(delegate ()
                    {
                        frm.Close();
                    }));
                    throw new LException("Votre licence ne vous permet pas de créer davantage de site Internet Prestashop. Contactez votre commercial pour plus d'informations.");
                }
            }).BeginExecute(frm);

            PushConfigToUI();
        }

        /// <summary>
        /// Copies _CurrentCfg into every option control and rebuilds both mapping lists from
        /// scratch. Each checkbox is checked when its bit is set in Options. The TVA list gets one
        /// row per cached local tax group, with the remote group id the config stores for that
        /// local number.
        /// </summary>
        private void PushConfigToUI()
        {
            vTextBoxAPIKey.Text = _CurrentCfg.APIKey;
            vTextBoxURLpreprod.Text = _CurrentCfg.PreprodURL ?? "";
            vCheckBoxPreprod.Checked = _CurrentCfg.UsePreprod;
            SetRFSByCode(avRechFileRFSPort, _CurrentCfg.CodeRFSFraisDePort);
            SetRFSByCode(avRechFileRFSEmballage, _CurrentCfg.CodeRFSFraisEmballage);
            SetRFSByCode(avRechFileRFSEquilibrage, _CurrentCfg.CodeRFSDivers);
            vCheckBoxSyncPA.Checked = (_CurrentCfg.Options & PrestaShopSyncOptions.SyncPurchasingAmountHT) > 0;
            vCheckBoxDoNotSyncPrice.Checked = (_CurrentCfg.Options & PrestaShopSyncOptions.DoNotSyncPrice) > 0;
            vCheckBoxDoNotSyncStock.Checked = (_CurrentCfg.Options & PrestaShopSyncOptions.DoNotSyncStock) > 0;
            vCheckBoxConcatenateLevelsInName.Checked = (_CurrentCfg.Options & PrestaShopSyncOptions.ConcatenateLevelsInName) > 0;

            // Browse des taxes
            blistViewTVA.Items.Clear();
            CurrentPrestaCache cache = _CurrentCache; // local read for concurrency to be SURE we load our cache data
            // Before a reload has completed, PolarisTaxes is an empty list, so the TVA list stays
            // empty.
            if (cache != null && cache.PolarisTaxes != null)
            {
                foreach (CurrentPrestaCache.LibKey key in cache.PolarisTaxes)
                {
                    blistViewTVA.Items.Add(new Listes.BListViewItem(new Listes.BListViewModule((object)new object[] { key }), new Listes.BListViewModule((object)new object[] { _CurrentCfg.GetGroupeTaxeOnPrestaShop(Convert.ToInt64(key.no), true) })));
                }
            }

            // Browse des règlements
            blistViewRegls.Items.Clear();
            // PaymentsEquv has the form "code=code;". For example, "CB=CARTE;CHQ=CHEQUE;" splits
            // into three pieces; the last piece is empty and has no '=', so it is skipped and two
            // trimmed rows are added.
            foreach (string line in _CurrentCfg.PaymentsEquv.Split(';'))
            {
                string[] data = line.Split('=');
                if (data.Length > 1) blistViewRegls.Items.Add(new Listes.BListViewItem(new Listes.BListViewModule(data[0].Trim()), new Listes.BListViewModule(data[1].Trim())));
            }
            // ajout de la ligne vide supplémentaire d'ajout d'un item
            ControlReglsNewLine();

            // denomicateurs de produits
            vCheckBoxDMNiveau1.Checked = false;
            vCheckBoxDMNiveau2.Checked = false;
            vCheckBoxDMNiveau3.Checked = false;
            vCheckBoxDMNiveau4.Checked = false;
            // Each value 1 to 4 in ProductDefinition checks the matching level box, and any other
            // value is ignored. A null array leaves all four boxes unchecked.
            if (_CurrentCfg.ProductDefinition != null)
            {
                foreach (int DenomLevel in _CurrentCfg.ProductDefinition)
                {
                    switch (DenomLevel)
                    {
                        case 1: vCheckBoxDMNiveau1.Checked = true; break;
                        case 2: vCheckBoxDMNiveau2.Checked = true; break;
                        case 3: vCheckBoxDMNiveau3.Checked = true; break;
                        case 4: vCheckBoxDMNiveau4.Checked = true; break;
                    }
                }
            }
            

            // Calls ControlReglsNewLine again, which adds nothing because the last row is already
            // blank. It then enables the preprod URL box only when the preprod checkbox is
            // checked.
            CheckUICoherence();
        }

        /// <summary>
        /// Reads every control back into _CurrentCfg. Both InstructionAdd and InstructionUpdate
        /// call it before serializing the config.
        /// </summary>
        private void Collect()
        {
            CheckURL();
            _CurrentCfg.URL = vTextBoxDomainName.Text;
            _CurrentCfg.PreprodURL = vTextBoxURLpreprod.Text.Trim();
            _CurrentCfg.UsePreprod = vCheckBoxPreprod.Checked;
            _CurrentCfg.APIKey = vTextBoxAPIKey.Text;
            // Only the four bits driven by checkboxes are cleared and then re-set; other bits,
            // such as NewInternetCustomerCreateNewAdress, keep their current value.
            _CurrentCfg.Options &= ~(PrestaShopSyncOptions.SyncPurchasingAmountHT | PrestaShopSyncOptions.DoNotSyncPrice | PrestaShopSyncOptions.DoNotSyncStock | PrestaShopSyncOptions.ConcatenateLevelsInName);
            if (vCheckBoxSyncPA.Checked) _CurrentCfg.Options |= PrestaShopSyncOptions.SyncPurchasingAmountHT;
            if (vCheckBoxDoNotSyncPrice.Checked) _CurrentCfg.Options |= PrestaShopSyncOptions.DoNotSyncPrice;
            if (vCheckBoxDoNotSyncStock.Checked) _CurrentCfg.Options |= PrestaShopSyncOptions.DoNotSyncStock;
            if (vCheckBoxConcatenateLevelsInName.Checked) _CurrentCfg.Options |= PrestaShopSyncOptions.ConcatenateLevelsInName;

            // Enregistrement des correspondances de TVA
            StringBuilder taxeBuild = null;
            // TaxesEquv is rewritten only when the TVA list has rows, so a config saved before the
            // tax cache loads keeps its previous tax mapping. Each row yields "number=id;", with
            // an empty id when none was chosen, for example "12=3;15=;".
            if (blistViewTVA.Items.Count > 0)
            {
                taxeBuild = new StringBuilder();
                foreach (Listes.BListViewItem item in blistViewTVA.Items)
                {
                    // Cells built by PushConfigToUI wrap their value in an object[], so the LibKey
                    // and the remote id are taken from index 0 of that array.
                    CurrentPrestaCache.LibKey pskey = ((item.data[0].donnee as object[])[0] as CurrentPrestaCache.LibKey);
                    if (pskey != null)
                    {
                        string psval = ((item.data[1].donnee as object[])[0] as string);
                        taxeBuild.Append(pskey.no);
                        taxeBuild.Append("=");
                        taxeBuild.Append((psval == null) ? "" : psval);
                        taxeBuild.Append(";");
                    }
                }
                _CurrentCfg.TaxesEquv = taxeBuild.ToString();
            }

            // Enregistrement des correspondances de méthode de règlement
            taxeBuild = new StringBuilder();
            foreach (Listes.BListViewItem item in blistViewRegls.Items)
            {
                string plCode = item.data[0].donnee as string;
                string psCode = item.data[1].donnee as string;

                if (plCode != null && plCode != "" && psCode != null && psCode != "")
                {
                    taxeBuild.Append(plCode);
                    taxeBuild.Append("=");
                    taxeBuild.Append(psCode);
                    taxeBuild.Append(";");
                }
            }
            _CurrentCfg.PaymentsEquv = taxeBuild.ToString();

            // denimonirateurs de produits
            List<int> lProductDefinionLevels = new List<int>();
            if (vCheckBoxDMNiveau1.Checked) lProductDefinionLevels.Add(1);
            if (vCheckBoxDMNiveau2.Checked) lProductDefinionLevels.Add(2);
            if (vCheckBoxDMNiveau3.Checked) lProductDefinionLevels.Add(3);
            if (vCheckBoxDMNiveau4.Checked) lProductDefinionLevels.Add(4);
            _CurrentCfg.ProductDefinition = lProductDefinionLevels.ToArray();
        }

        /// <summary>
        /// Looks up the sub-family number for an RFS code in a background job and sets the
        /// control's choice when the job completes. An empty code leaves the control untouched.
        /// When no row matches, or the job fails, the control is set to an empty string; when
        /// several rows match, the last one read wins.
        /// </summary>
        private void SetRFSByCode(AvRechFile controlToSet, string codeRFS)
        {
            if (codeRFS == null || codeRFS == "") return;

            string noRFS = "";
            Traitment tt = new Traitment();
            tt.TraitmentProc += delegate (Traitment Source, ProgressStats Stats)
            {
                ContexteMetier c = new ContexteFrontEnd(Source);
                c.SQLReader(string.Format("SELECT no_sous_famille FROM sous_famille WHERE code_rfs = '{0}'", FormatString.SqlEscape(codeRFS).Trim()), delegate (SQLReaderResult result)
                {
                    noRFS = result.DataReader.GetString(0);
                });
            };
            tt.TraitmentComplete += delegate (Traitment Source, Exception Error, ref bool ExceptionHandled)
            {
                controlToSet.Choix = noRFS;
            };
            Form frm = FindForm();
            // The job is attached to the containing form when there is one, otherwise to the main
            // window.
            tt.BeginExecute(frm ?? WindowsManager.Manager.MainWindow);
        }

        private delegate void GetCodeFromControlCallBack(string no);

        /// <summary>
        /// Reverse of SetRFSByCode: reads the RFS code for a sub-family number and passes it to the
        /// callback when the job completes, or an empty string when nothing matched. An empty
        /// number returns without calling the callback, so the config keeps its previous code.
        /// </summary>
        private void GetCodeFromControl(string noRFS, GetCodeFromControlCallBack callback)
        {
            if (noRFS == null || noRFS == "") return;

            string codeRFS = "";
            Traitment tt = new Traitment();
            tt.TraitmentProc += delegate (Traitment Source, ProgressStats Stats)
            {
                ContexteMetier c = new ContexteFrontEnd(Source);
                c.SQLReader(string.Format("SELECT code_rfs FROM sous_famille WHERE no_sous_famille = '{0}'", FormatString.SqlEscape(noRFS).Trim()), delegate (SQLReaderResult result)
                {
                    codeRFS = result.DataReader.GetString(0);
                });
            };
            tt.TraitmentComplete += delegate (Traitment Source, Exception Error, ref bool ExceptionHandled)
            {
                callback(codeRFS);
            };
            Form frm = FindForm();
            tt.BeginExecute(frm ?? WindowsManager.Manager.MainWindow);
        }

        /// <summary>
        /// Column positions in SqlDatas follow the SqlSelect query loaded in InitializeComponent.
        /// An empty options column, or a load that returns null, yields a fresh default config.
        /// _CurrentCache is not touched here; it is refreshed when the container is shown or when
        /// the URL or key fields are validated.
        /// </summary>
        protected override void ReceiptSQLData(string[] SqlDatas)
        {
            base.ReceiptSQLData(SqlDatas);

            avRechFileVendeur.Choix = SqlDatas[0];
            avRechFileMagRef.Choix = SqlDatas[1];
            vTextBoxNomSite.Text = SqlDatas[4];
            vTextBoxDomainName.Text = SqlDatas[7];
            // The stock presentation column is stored as the combo index, so it must stay within
            // the five items of vComboBoxPresentationStock.
            vComboBoxPresentationStock.SelectedIndex = Convert.ToInt32(SqlDatas[10]);
            vNumericUpDownCaisse.ValueInt = Convert.ToInt32(SqlDatas[18]);
            avRechFileTCarte.Choix = SqlDatas[13];

            string paramsXml = SqlDatas[24];
            if (paramsXml != "")
            {
                _CurrentCfg = SerializableXml<PrestaShopXmlConfig>.LoadFromXMLWithError(paramsXml);
                if (_CurrentCfg == null) _CurrentCfg = new PrestaShopXmlConfig();
            }
            else
                _CurrentCfg = new PrestaShopXmlConfig();

            PushConfigToUI();
        }

        /// <summary>
        /// Every check runs even after one fails, and the result is false if any of them failed.
        /// The site name counts as missing when it is blank after trimming.
        /// </summary>
        protected override bool CheckData()
        {
            bool Ok = true;
            if (vTextBoxNomSite.Text.Trim().Length < 1)
            {
                new VCtrlHotSpot(vTextBoxNomSite, 150994945);
                Ok = false;
            }

            if (!avRechFileMagRef.CheckMustExist(true)) Ok = false;

            if (!avRechFileTCarte.CheckMustExist(true)) Ok = false;
            if (!avRechFileVendeur.CheckMustExist(true)) Ok = false;

            return Ok;
        }

        /// <summary>
        /// Trims the domain field in place. Collect and the domain validation handler call it
        /// before the text is stored or compared.
        /// </summary>
        private void CheckURL()
        {
            vTextBoxDomainName.Text = vTextBoxDomainName.Text.Trim();
        }

        /// <summary>
        /// Collect runs first so the serialized options and the API key reflect the current
        /// controls. The site name is stored lower-cased.
        /// </summary>
        protected override RepGestionBase.Replication.Instruction InstructionAdd()
        {
            Collect();
            RepGestionBase.Replication.InstructionInsert inst = GestionBase.Add.SiteInternet(
                // siInternetColums.VENDEUR
                avRechFileVendeur.Choix,
                // siInternetColums.PRIX_TTC
                0,
                // siInternetColums.URL_SERVEUR_MAIL
                "%nil%",
                // siInternetColums.NO_CAISSE
                vNumericUpDownCaisse.ValueInt,
                // siInternetColums.MAGASIN_REGROUPEMENT
                avRechFileMagRef.Choix,
                // siInternetColums.CARTE_FIDELITE
                avRechFileTCarte.Choix,
                // siInternetColums.TYPE_REPRISE
                "%nil%",
                // siInternetColums.TYPE_PAIEMENT
                "fr",
                // siInternetColums.LIBELLE
                vTextBoxNomSite.Text.ToLower(),
                // siInternetColums.RUE1
                "",
                // siInternetColums.RUE2
                "",
                // siInternetColums.CP
                "",
                // siInternetColums.VILLE
                "",
                // siInternetColums.URL
                vTextBoxDomainName.Text,
                // siInternetColums.TAILLE_LIGNE
                0,
                // siInternetColums.NB_JOURS_DISPO
                0,
                // siInternetColums.GESTION_CONCU
                vComboBoxPresentationStock.SelectedIndex,
                // siInternetColums.RUB_CONTACT
                "%nil%",
                // siInternetColums.URL_REDIR
                "",
                // siInternetColums.PERIODE_REPRISE
                30,
                // siInternetColums.AUTO_DELIVERY_CHOICE
                "",
                // siInternetColums.OPTIONS
                _CurrentCfg.ToXml(),
                // !! ce parametre se retrouve ajouté en fin de champs
                vTextBoxAPIKey.Text
            );
            // The site_type field is appended to the insert, so the new row carries the PrestaShop
            // site type.
            inst.Fields.Add(new RepGestionBase.Replication.Field("site_type", (int)sydaZo.Parametrage.SiteTypes.PrestaShop));
            return inst;
        }

        /// <summary>
        /// Passes the same column order as InstructionAdd, plus the reference of the row to update.
        /// No site_type field is appended here.
        /// </summary>
        protected override RepGestionBase.Replication.Instruction InstructionUpdate(string reference)
        {
            Collect();
            return GestionBase.Update.SiteInternet(
                // siInternetColums.VENDEUR
                avRechFileVendeur.Choix,
                // siInternetColums.PRIX_TTC
                0,
                // siInternetColums.URL_SERVEUR_MAIL
                "%nil%",
                // siInternetColums.NO_CAISSE
                vNumericUpDownCaisse.ValueInt,
                // siInternetColums.MAGASIN_REGROUPEMENT
                avRechFileMagRef.Choix,
                // siInternetColums.CARTE_FIDELITE
                avRechFileTCarte.Choix,
                // siInternetColums.TYPE_REPRISE
                "%nil%",
                // siInternetColums.TYPE_PAIEMENT
                "fr",
                // siInternetColums.LIBELLE
                vTextBoxNomSite.Text.ToLower(),
                // siInternetColums.RUE1
                "",
                // siInternetColums.RUE2
                "",
                // siInternetColums.CP
                "",
                // siInternetColums.VILLE
                "",
                // siInternetColums.URL
                vTextBoxDomainName.Text,
                // siInternetColums.TAILLE_LIGNE
                0,
                // siInternetColums.NB_JOURS_DISPO
                0,
                // siInternetColums.GESTION_CONCU
                vComboBoxPresentationStock.SelectedIndex,
                // siInternetColums.RUB_CONTACT
                "%nil%",
                // siInternetColums.URL_REDIR
                "",
                // siInternetColums.PERIODE_REPRISE
                30,
                // siInternetColums.AUTO_DELIVERY_CHOICE
                "",
                // siInternetColums.OPTIONS
                _CurrentCfg.ToXml(),
                // !!! parametres ajouté en dernier !!!
                vTextBoxAPIKey.Text,
                reference
            );
        }

        /// <summary>
        /// Builds the delete for this row, passing the quarantine value through unchanged.
        /// </summary>
        protected override RepGestionBase.Replication.Instruction InstructionDelete(string reference, string Quarantaine)
        {
            return GestionBase.Delete.SiteInternet(reference, Quarantaine);
        }

        /// <summary>
        /// Keeps a blank row at the end of the payments list. A row is added when the list is empty
        /// or when the last row's left code is non-empty. For example, with rows [CB, blank]
        /// nothing is added, and once the blank row gets a code a new blank row follows it. Only
        /// the left column is checked.
        /// </summary>
        private void ControlReglsNewLine()
        {
            if (blistViewRegls.Items.Count > 0)
            {
                string plCode = blistViewRegls.Items[blistViewRegls.Items.Count - 1].data[0].donnee as string;
                if (plCode != null && plCode != "")
                {
                    blistViewRegls.Items.Add(new Listes.BListViewItem(new Listes.BListViewModule[2]));
                }
            }
            else
            {
                blistViewRegls.Items.Add(new Listes.BListViewItem(new Listes.BListViewModule[2]));
            }
        }

        private void schemaTextBoxTitreSite_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The remote lists are reloaded only when the trimmed URL differs from the one of the last
        /// reload request, so leaving an unchanged field does not refetch. The URL is written to
        /// _CurrentCfg first because ReloadPrestaShopCache reads it from there.
        /// </summary>
        private void vTextBoxDomainName_Validated(object sender, EventArgs e)
        {
            CheckURL();
            if (_CurrentCache == null || vTextBoxDomainName.Text != _CurrentCache.URL)
            {
                _CurrentCfg.URL = vTextBoxDomainName.Text;
                ReloadPrestaShopCache();
            }
        }

        /// <summary>
        /// Same rule as the URL field: the API key is stored in the config and the cache reloads
        /// only when the key differs from the last request.
        /// </summary>
        private void vTextBoxAPIKey_Validated(object sender, EventArgs e)
        {
            if (_CurrentCache == null || vTextBoxAPIKey.Text != _CurrentCache.KEY)
            {
                _CurrentCfg.APIKey = vTextBoxAPIKey.Text;
                ReloadPrestaShopCache();
            }
        }

        /// <summary>
        /// Starts a fetch for the configured URL and key and makes a new cache the current one
        /// right away. The background job fills a separate charge object, and its data is moved
        /// into the cache only on completion. If URL or key is null, nothing changes. If either is
        /// blank, no job runs, but the empty cache still becomes current.
        /// </summary>
        private void ReloadPrestaShopCache()
        {
            if (_CurrentCfg == null || _CurrentCfg.URL == null || _CurrentCfg.APIKey == null) return;

            CurrentPrestaCache cache = new CurrentPrestaCache();
            CurrentPrestaCache charge = new CurrentPrestaCache(); // rempli par le traitement, repris par le cache à la fin
            cache.URL = _CurrentCfg.URL;
            cache.KEY = _CurrentCfg.APIKey;

            if (cache.URL.Trim() != "" && cache.KEY.Trim() != "")
            {
                vLabelProgress.Text = "Vérification liaison...";
                Traitment pgr = new Traitment(vLabelProgress.Text);
                pgr.QuietTime = 1; // petite pause car il y a des fois ou ca débute et fini trop vite
                pgr.TraitmentProc += delegate (Traitment src, ProgressStats stats)
                {
                    ContexteFrontEnd cFrontEnd = new ContexteFrontEnd(pgr);
                    // Local tax groups are read in label order, which is the row order of the TVA
                    // list.
                    cFrontEnd.SQLReader("SELECT no_groupe_taxe, libelle FROM groupe_taxe ORDER BY libelle", delegate (SQLReaderResult result)
                    {
                        charge.PolarisTaxes.Add(new CurrentPrestaCache.LibKey(result.DataReader.GetString(0), result.DataReader.GetString(1)));
                    });

                    PrestaShopWebSiteConfiguration config = new PrestaShopWebSiteConfiguration(cache.URL, cache.KEY);
                    sydaZo.PrestaShop.LinkApi.LinkApi linkApi = new sydaZo.PrestaShop.LinkApi.LinkApi(cFrontEnd, config, false);
                    // When the remote site returns the same group id more than once, the first
                    // name is kept.
                    foreach (sydaZo.PrestaShop.LinkApi.LinkApi.LinkApiInformation.TaxesInformations psTax in linkApi.Informations.Taxes)
                    {
                        if (!charge.Taxes.ContainsKey(psTax.id_tax_rules_group)) charge.Taxes.Add(psTax.id_tax_rules_group, psTax.name);
                    }
                };
                pgr.TraitmentComplete += delegate (Traitment Source, Exception Error, ref bool ExceptionHandled)
                {
                    vLabelProgress.Text = "";
                    // Results are applied only when the job succeeded and no newer reload has
                    // replaced this cache. A second URL or key change during the fetch therefore
                    // discards the first fetch's data.
                    if (Error == null && cache == _CurrentCache)
                    {
                        cache.PolarisTaxes = charge.PolarisTaxes;
                        cache.Taxes = charge.Taxes;
                        prestaTaxesList.AvComboBox.Values = cache.Taxes;
                        // PushConfigToUI rebuilds every option control and both lists from
                        // _CurrentCfg. Checkbox or list edits that Collect has not yet read are
                        // replaced by the config values.
                        PushConfigToUI();
                    }
                };
                Form frm = FindForm();
                pgr.BeginExecute(frm ?? WindowsManager.Manager.MainWindow);
            }
            // Set after the job starts; the completion handler and the validation handlers compare
            // against this reference.
            _CurrentCache = cache;
        }

        /// <summary>
        /// Recomputes the UI state derived from other controls: the blank payments row and the
        /// enabled state of the preprod URL box.
        /// </summary>
        private void CheckUICoherence()
        {
            ControlReglsNewLine();
            vTextBoxURLpreprod.Enabled = vCheckBoxPreprod.Checked;
        }

        private void avComboBoxEnumMethodStock_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckUICoherence();
        }

        private void vRadioButton1_CheckedChanged(object sender, EventArgs e)
        {
            CheckUICoherence();
        }

        private void vRadioButton2_CheckedChanged(object sender, EventArgs e)
        {
            CheckUICoherence();
        }

        private void vCheckBoxHandleClassif_CheckedChanged(object sender, EventArgs e)
        {
            CheckUICoherence();
        }

        private void avRechFileRFSPort_AvValidated(object sender, EventArgs e)
        {
        }

        private void avRechFileRFSEmballage_AvValidated(object sender, EventArgs e)
        {
        }

        private void avRechFileRFSEquilibrage_AvValidated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// After a sub-family is picked with the button, its RFS code is stored in the config. The
        /// DataValidated handlers below store the same fields.
        /// </summary>
        private void avRechFileRFSPort_ApresSelectionParBouton(object source, Listes.BrowseEventDataArgs e)
        {
            GetCodeFromControl(avRechFileRFSPort.Choix, delegate (string code)
            {
                _CurrentCfg.CodeRFSFraisDePort = code;
            });
        }

        private void avRechFileRFSEmballage_ApresSelectionParBouton(object source, Listes.BrowseEventDataArgs e)
        {
            GetCodeFromControl(avRechFileRFSEmballage.Choix, delegate (string code)
            {
                _CurrentCfg.CodeRFSFraisEmballage = code;
            });
        }

        private void avRechFileRFSEquilibrage_ApresSelectionParBouton(object source, Listes.BrowseEventDataArgs e)
        {
            GetCodeFromControl(avRechFileRFSEquilibrage.Choix, delegate (string code)
            {
                _CurrentCfg.CodeRFSDivers = code;
            });
        }

        /// <summary>
        /// After a payments cell edit, a new blank row is added if the edited row was the last
        /// blank one.
        /// </summary>
        private void blistViewRegls_ValideEdit(object sender, Listes.EventArgsEdit e)
        {
            ControlReglsNewLine();
        }

        /// <summary>
        /// The config field changes only when the callback runs; clearing the control leaves the
        /// stored code in place, as GetCodeFromControl returns early on an empty number.
        /// </summary>
        private void avRechFileRFSEquilibrage_DataValidated(object sender, EventArgs e)
        {
            GetCodeFromControl(avRechFileRFSEquilibrage.Choix, delegate (string code)
            {
                _CurrentCfg.CodeRFSDivers = code;
            });
        }

        private void avRechFileRFSPort_DataValidated(object sender, EventArgs e)
        {
            GetCodeFromControl(avRechFileRFSPort.Choix, delegate (string code)
            {
                _CurrentCfg.CodeRFSFraisDePort = code;
            });
        }

        private void avRechFileRFSEmballage_DataValidated(object sender, EventArgs e)
        {
            GetCodeFromControl(avRechFileRFSEmballage.Choix, delegate (string code)
            {
                _CurrentCfg.CodeRFSFraisEmballage = code;
            });
        }

        private void vCheckBoxPreprod_CheckedChanged(object sender, EventArgs e)
        {
            CheckUICoherence();
        }

        /// <summary>
        /// The preprod URL is stored trimmed as soon as the field is validated; Collect stores it
        /// again on save.
        /// </summary>
        private void vTextBoxURLpreprod_Validated(object sender, EventArgs e)
        {
            _CurrentCfg.PreprodURL = vTextBoxURLpreprod.Text.Trim();
        }

        /// <summary>
        /// Releases the designer component container, then lets the base record class dispose the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

#region Code généré par le Concepteur de composants
        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebsitePrestaShop));
            this.vGroupBoxWebsite = new VegaControl.VGroupBox();
            this.vTabControl1 = new VegaControl.VTabControl();
            this.vTabPage1 = new VegaControl.VTabPage();
            this.vPanelInfos = new VegaControl.VPanel();
            this.vLabelProgress = new VegaControl.Templates.VExplainations();
            this.vNumericUpDownCaisse = new VegaControl.VNumericUpDown();
            this.vLabel9 = new VegaControl.VLabel();
            this.vLabel3 = new VegaControl.VLabel();
            this.vLabel8 = new VegaControl.VLabel();
            this.avRechFileRFSEquilibrage = new AvTextBox.AvRechFile();
            this.avRechFileRFSEmballage = new AvTextBox.AvRechFile();
            this.vLabel7 = new VegaControl.VLabel();
            this.avRechFileRFSPort = new AvTextBox.AvRechFile();
            this.vLabelAPIKey = new VegaControl.VLabel();
            this.vTextBoxAPIKey = new VegaControl.VTextBox();
            this.vLabel2 = new VegaControl.VLabel();
            this.avRechFileTCarte = new AvTextBox.AvRechFile();
            this.vLabelVendeur = new VegaControl.VLabel();
            this.vTextBoxDomainName = new VegaControl.VTextBox();
            this.vLabelDomainName = new VegaControl.VLabel();
            this.vLabelMagRef = new VegaControl.VLabel();
            this.avRechFileVendeur = new AvTextBox.AvRechFile();
            this.avRechFileMagRef = new AvTextBox.AvRechFile();
            this.vComboBoxPresentationStock = new VegaControl.VComboBox();
            this.vLabelMethod = new VegaControl.VLabel();
            this.vTabPage4 = new VegaControl.VTabPage();
            this.blistViewRegls = new Listes.BListView();
            this.bColumnHeader3 = new Listes.BColumnHeader();
            this.bColumnHeader4 = new Listes.BColumnHeader();
            this.vLabel15 = new VegaControl.VLabel();
            this.blistViewTVA = new Listes.BListView();
            this.bColumnHeader1 = new Listes.BColumnHeader();
            this.bColumnHeader2 = new Listes.BColumnHeader();
            this.vExplainations1 = new VegaControl.Templates.VExplainations();
            this.vLabel14 = new VegaControl.VLabel();
            this.vTabPage5 = new VegaControl.VTabPage();
            this.vGroupBoxDenominateur = new VegaControl.VGroupBox();
            this.vCheckBoxConcatenateLevelsInName = new VegaControl.VCheckBox();
            this.vLabel20 = new VegaControl.VLabel();
            this.vCheckBoxDMNiveau4 = new VegaControl.VCheckBox();
            this.vCheckBoxDMNiveau3 = new VegaControl.VCheckBox();
            this.vCheckBoxDMNiveau2 = new VegaControl.VCheckBox();
            this.vCheckBoxDMNiveau1 = new VegaControl.VCheckBox();
            this.vGroupBox1 = new VegaControl.VGroupBox();
            this.vCheckBoxDoNotSyncStock = new VegaControl.VCheckBox();
            this.vCheckBoxDoNotSyncPrice = new VegaControl.VCheckBox();
            this.vExplainations2 = new VegaControl.Templates.VExplainations();
            this.vCheckBoxSyncPA = new VegaControl.VCheckBox();
            this.vTextBoxNomSite = new LienSGBDM.UIs.SchemaTextBox();
            this.vLabelNomSite = new VegaControl.VLabel();
            this.vTextBoxURLpreprod = new VegaControl.VTextBox();
            this.vLabel1 = new VegaControl.VLabel();
            this.vCheckBoxPreprod = new VegaControl.VCheckBox();
            this.vGroupBoxWebsite.SuspendLayout();
            this.vTabControl1.SuspendLayout();
            this.vTabPage1.SuspendLayout();
            this.vPanelInfos.SuspendLayout();
            this.vTabPage4.SuspendLayout();
            this.vTabPage5.SuspendLayout();
            this.vGroupBoxDenominateur.SuspendLayout();
            this.vGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // TableSchema
            // 
            this.TableSchema.Table = "si_site";
            // 
            // vGroupBoxWebsite
            // 
            this.vGroupBoxWebsite.BackColor = System.Drawing.SystemColors.Control;
            this.vGroupBoxWebsite.Controls.Add(this.vTabControl1);
            this.vGroupBoxWebsite.Controls.Add(this.vTextBoxNomSite);
            this.vGroupBoxWebsite.Controls.Add(this.vLabelNomSite);
            this.vGroupBoxWebsite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vGroupBoxWebsite.Location = new System.Drawing.Point(0, 0);
            this.vGroupBoxWebsite.Name = "vGroupBoxWebsite";
            this.vGroupBoxWebsite.Size = new System.Drawing.Size(432, 550);
            this.vGroupBoxWebsite.TabIndex = 0;
            this.vGroupBoxWebsite.TabStop = false;
            this.vGroupBoxWebsite.Text = "Informations du site Internet PRESTASHOP";
            // 
            // vTabControl1
            // 
            this.vTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vTabControl1.Controls.Add(this.vTabPage1);
            this.vTabControl1.Controls.Add(this.vTabPage4);
            this.vTabControl1.Controls.Add(this.vTabPage5);
            this.vTabControl1.Location = new System.Drawing.Point(6, 70);
            this.vTabControl1.Name = "vTabControl1";
            this.vTabControl1.SelectedIndex = 0;
            this.vTabControl1.Size = new System.Drawing.Size(423, 474);
            this.vTabControl1.TabIndex = 2;
            // 
            // vTabPage1
            // 
            this.vTabPage1.Controls.Add(this.vPanelInfos);
            this.vTabPage1.Location = new System.Drawing.Point(4, 22);
            this.vTabPage1.Name = "vTabPage1";
            this.vTabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.vTabPage1.Size = new System.Drawing.Size(415, 448);
            this.vTabPage1.TabIndex = 0;
            this.vTabPage1.Text = "Paramétrage du site";
            this.vTabPage1.UseVisualStyleBackColor = true;
            // 
            // vPanelInfos
            // 
            this.vPanelInfos.AutoScroll = true;
            this.vPanelInfos.BackColor = System.Drawing.SystemColors.Control;
            this.vPanelInfos.Controls.Add(this.vCheckBoxPreprod);
            this.vPanelInfos.Controls.Add(this.vTextBoxURLpreprod);
            this.vPanelInfos.Controls.Add(this.vLabel1);
            this.vPanelInfos.Controls.Add(this.vLabelProgress);
            this.vPanelInfos.Controls.Add(this.vNumericUpDownCaisse);
            this.vPanelInfos.Controls.Add(this.vLabel9);
            this.vPanelInfos.Controls.Add(this.vLabel3);
            this.vPanelInfos.Controls.Add(this.vLabel8);
            this.vPanelInfos.Controls.Add(this.avRechFileRFSEquilibrage);
            this.vPanelInfos.Controls.Add(this.avRechFileRFSEmballage);
            this.vPanelInfos.Controls.Add(this.vLabel7);
            this.vPanelInfos.Controls.Add(this.avRechFileRFSPort);
            this.vPanelInfos.Controls.Add(this.vLabelAPIKey);
            this.vPanelInfos.Controls.Add(this.vTextBoxAPIKey);
            this.vPanelInfos.Controls.Add(this.vLabel2);
            this.vPanelInfos.Controls.Add(this.avRechFileTCarte);
            this.vPanelInfos.Controls.Add(this.vLabelVendeur);
            this.vPanelInfos.Controls.Add(this.vTextBoxDomainName);
            this.vPanelInfos.Controls.Add(this.vLabelDomainName);
            this.vPanelInfos.Controls.Add(this.vLabelMagRef);
            this.vPanelInfos.Controls.Add(this.avRechFileVendeur);
            this.vPanelInfos.Controls.Add(this.avRechFileMagRef);
            this.vPanelInfos.Controls.Add(this.vComboBoxPresentationStock);
            this.vPanelInfos.Controls.Add(this.vLabelMethod);
            this.vPanelInfos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vPanelInfos.Location = new System.Drawing.Point(3, 3);
            this.vPanelInfos.Name = "vPanelInfos";
            this.vPanelInfos.Size = new System.Drawing.Size(409, 442);
            this.vPanelInfos.TabIndex = 0;
            // 
            // vLabelProgress
            // 
            this.vLabelProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabelProgress.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelProgress.ColorFix = true;
            this.vLabelProgress.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vLabelProgress.Image = null;
            this.vLabelProgress.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vLabelProgress.Location = new System.Drawing.Point(339, 28);
            this.vLabelProgress.Name = "vLabelProgress";
            this.vLabelProgress.Size = new System.Drawing.Size(60, 60);
            this.vLabelProgress.TabIndex = 27;
            this.vLabelProgress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vNumericUpDownCaisse
            // 
            this.vNumericUpDownCaisse.BackColor = System.Drawing.SystemColors.Window;
            this.vNumericUpDownCaisse.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vNumericUpDownCaisse.Location = new System.Drawing.Point(4, 260);
            this.vNumericUpDownCaisse.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.vNumericUpDownCaisse.Name = "vNumericUpDownCaisse";
            this.vNumericUpDownCaisse.Size = new System.Drawing.Size(180, 21);
            this.vNumericUpDownCaisse.TabIndex = 9;
            this.vNumericUpDownCaisse.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // vLabel9
            // 
            this.vLabel9.AutoSize = true;
            this.vLabel9.Location = new System.Drawing.Point(212, 244);
            this.vLabel9.Name = "vLabel9";
            this.vLabel9.Size = new System.Drawing.Size(142, 13);
            this.vLabel9.TabIndex = 16;
            this.vLabel9.Text = "Equilibrage des débits dans :";
            // 
            // vLabel3
            // 
            this.vLabel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabel3.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel3.Location = new System.Drawing.Point(4, 244);
            this.vLabel3.Name = "vLabel3";
            this.vLabel3.Size = new System.Drawing.Size(199, 13);
            this.vLabel3.TabIndex = 8;
            this.vLabel3.Text = "Caisse Internet :";
            // 
            // vLabel8
            // 
            this.vLabel8.AutoSize = true;
            this.vLabel8.Location = new System.Drawing.Point(212, 286);
            this.vLabel8.Name = "vLabel8";
            this.vLabel8.Size = new System.Drawing.Size(135, 13);
            this.vLabel8.TabIndex = 18;
            this.vLabel8.Text = "RFS des frais d\'emballage :";
            // 
            // avRechFileRFSEquilibrage
            // 
            this.avRechFileRFSEquilibrage.BackColor = System.Drawing.SystemColors.Control;
            this.avRechFileRFSEquilibrage.FormSize = new System.Drawing.Size(0, 0);
            this.avRechFileRFSEquilibrage.IgnoreRef = "";
            this.avRechFileRFSEquilibrage.Location = new System.Drawing.Point(215, 260);
            this.avRechFileRFSEquilibrage.MaxLength = 32767;
            this.avRechFileRFSEquilibrage.Name = "avRechFileRFSEquilibrage";
            this.avRechFileRFSEquilibrage.Size = new System.Drawing.Size(184, 20);
            this.avRechFileRFSEquilibrage.TabIndex = 17;
            this.avRechFileRFSEquilibrage.TableToUse = AvRechFile.table.sous_famille;
            this.avRechFileRFSEquilibrage.ApresSelectionParBouton += new Templates.ManagingParent.SelectEventHandler(this.avRechFileRFSEquilibrage_ApresSelectionParBouton);
            this.avRechFileRFSEquilibrage.DataValidated += new System.EventHandler(this.avRechFileRFSEquilibrage_DataValidated);
            this.avRechFileRFSEquilibrage.AvValidated += new System.EventHandler(this.avRechFileRFSEquilibrage_AvValidated);
            // 
            // avRechFileRFSEmballage
            // 
            this.avRechFileRFSEmballage.BackColor = System.Drawing.SystemColors.Control;
            this.avRechFileRFSEmballage.FormSize = new System.Drawing.Size(0, 0);
            this.avRechFileRFSEmballage.IgnoreRef = "";
            this.avRechFileRFSEmballage.Location = new System.Drawing.Point(215, 302);
            this.avRechFileRFSEmballage.MaxLength = 32767;
            this.avRechFileRFSEmballage.Name = "avRechFileRFSEmballage";
            this.avRechFileRFSEmballage.Size = new System.Drawing.Size(184, 20);
            this.avRechFileRFSEmballage.TabIndex = 19;
            this.avRechFileRFSEmballage.TableToUse = AvRechFile.table.sous_famille;
            this.avRechFileRFSEmballage.ApresSelectionParBouton += new Templates.ManagingParent.SelectEventHandler(this.avRechFileRFSEmballage_ApresSelectionParBouton);
            this.avRechFileRFSEmballage.DataValidated += new System.EventHandler(this.avRechFileRFSEmballage_DataValidated);
            this.avRechFileRFSEmballage.AvValidated += new System.EventHandler(this.avRechFileRFSEmballage_AvValidated);
            // 
            // vLabel7
            // 
            this.vLabel7.AutoSize = true;
            this.vLabel7.Location = new System.Drawing.Point(4, 286);
            this.vLabel7.Name = "vLabel7";
            this.vLabel7.Size = new System.Drawing.Size(180, 13);
            this.vLabel7.TabIndex = 10;
            this.vLabel7.Text = "RFS de facturation des frais de port :";
            // 
            // avRechFileRFSPort
            // 
            this.avRechFileRFSPort.BackColor = System.Drawing.SystemColors.Control;
            this.avRechFileRFSPort.FormSize = new System.Drawing.Size(0, 0);
            this.avRechFileRFSPort.IgnoreRef = "";
            this.avRechFileRFSPort.Location = new System.Drawing.Point(7, 302);
            this.avRechFileRFSPort.MaxLength = 32767;
            this.avRechFileRFSPort.Name = "avRechFileRFSPort";
            this.avRechFileRFSPort.Size = new System.Drawing.Size(177, 20);
            this.avRechFileRFSPort.TabIndex = 11;
            this.avRechFileRFSPort.TableToUse = AvRechFile.table.sous_famille;
            this.avRechFileRFSPort.ApresSelectionParBouton += new Templates.ManagingParent.SelectEventHandler(this.avRechFileRFSPort_ApresSelectionParBouton);
            this.avRechFileRFSPort.DataValidated += new System.EventHandler(this.avRechFileRFSPort_DataValidated);
            this.avRechFileRFSPort.AvValidated += new System.EventHandler(this.avRechFileRFSPort_AvValidated);
            // 
            // vLabelAPIKey
            // 
            this.vLabelAPIKey.AutoSize = true;
            this.vLabelAPIKey.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelAPIKey.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelAPIKey.Location = new System.Drawing.Point(3, 55);
            this.vLabelAPIKey.Name = "vLabelAPIKey";
            this.vLabelAPIKey.Size = new System.Drawing.Size(42, 13);
            this.vLabelAPIKey.TabIndex = 2;
            this.vLabelAPIKey.Text = "Clé API";
            // 
            // vTextBoxAPIKey
            // 
            this.vTextBoxAPIKey.ForceColor = false;
            this.vTextBoxAPIKey.Location = new System.Drawing.Point(3, 72);
            this.vTextBoxAPIKey.Name = "vTextBoxAPIKey";
            this.vTextBoxAPIKey.Size = new System.Drawing.Size(330, 20);
            this.vTextBoxAPIKey.SupportTransparency = false;
            this.vTextBoxAPIKey.TabIndex = 3;
            this.vTextBoxAPIKey.TextInterieur = "";
            this.vTextBoxAPIKey.UseSystemPasswordChar = true;
            this.vTextBoxAPIKey.Validated += new System.EventHandler(this.vTextBoxAPIKey_Validated);
            // 
            // vLabel2
            // 
            this.vLabel2.AutoSize = true;
            this.vLabel2.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel2.Location = new System.Drawing.Point(212, 196);
            this.vLabel2.Name = "vLabel2";
            this.vLabel2.Size = new System.Drawing.Size(121, 13);
            this.vLabel2.TabIndex = 14;
            this.vLabel2.Text = "&Carte de fidélité à utiliser";
            // 
            // avRechFileTCarte
            // 
            this.avRechFileTCarte.BackColor = System.Drawing.SystemColors.Control;
            this.avRechFileTCarte.FormSize = new System.Drawing.Size(0, 0);
            this.avRechFileTCarte.IgnoreRef = "";
            this.avRechFileTCarte.Location = new System.Drawing.Point(215, 214);
            this.avRechFileTCarte.MaxLength = 32767;
            this.avRechFileTCarte.Name = "avRechFileTCarte";
            this.avRechFileTCarte.Size = new System.Drawing.Size(186, 20);
            this.avRechFileTCarte.TabIndex = 15;
            this.avRechFileTCarte.TableToUse = AvRechFile.table.type_carte;
            // 
            // vLabelVendeur
            // 
            this.vLabelVendeur.AutoSize = true;
            this.vLabelVendeur.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelVendeur.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelVendeur.Location = new System.Drawing.Point(4, 196);
            this.vLabelVendeur.Name = "vLabelVendeur";
            this.vLabelVendeur.Size = new System.Drawing.Size(47, 13);
            this.vLabelVendeur.TabIndex = 6;
            this.vLabelVendeur.Text = "&Vendeur";
            // 
            // vTextBoxDomainName
            // 
            this.vTextBoxDomainName.ForceColor = false;
            this.vTextBoxDomainName.Location = new System.Drawing.Point(3, 28);
            this.vTextBoxDomainName.Name = "vTextBoxDomainName";
            this.vTextBoxDomainName.Size = new System.Drawing.Size(330, 20);
            this.vTextBoxDomainName.SupportTransparency = false;
            this.vTextBoxDomainName.TabIndex = 1;
            this.vTextBoxDomainName.TextInterieur = "";
            this.vTextBoxDomainName.Validated += new System.EventHandler(this.vTextBoxDomainName_Validated);
            // 
            // vLabelDomainName
            // 
            this.vLabelDomainName.AutoSize = true;
            this.vLabelDomainName.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelDomainName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelDomainName.Location = new System.Drawing.Point(0, 9);
            this.vLabelDomainName.Name = "vLabelDomainName";
            this.vLabelDomainName.Size = new System.Drawing.Size(29, 13);
            this.vLabelDomainName.TabIndex = 0;
            this.vLabelDomainName.Text = "URL";
            // 
            // vLabelMagRef
            // 
            this.vLabelMagRef.AutoSize = true;
            this.vLabelMagRef.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelMagRef.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelMagRef.Location = new System.Drawing.Point(1, 151);
            this.vLabelMagRef.Name = "vLabelMagRef";
            this.vLabelMagRef.Size = new System.Drawing.Size(159, 13);
            this.vLabelMagRef.TabIndex = 4;
            this.vLabelMagRef.Text = "&Magasin de référence de stocks";
            // 
            // avRechFileVendeur
            // 
            this.avRechFileVendeur.BackColor = System.Drawing.SystemColors.Control;
            this.avRechFileVendeur.FormSize = new System.Drawing.Size(0, 0);
            this.avRechFileVendeur.IgnoreRef = "";
            this.avRechFileVendeur.Location = new System.Drawing.Point(4, 214);
            this.avRechFileVendeur.MaxLength = 32767;
            this.avRechFileVendeur.Name = "avRechFileVendeur";
            this.avRechFileVendeur.Size = new System.Drawing.Size(180, 20);
            this.avRechFileVendeur.TabIndex = 7;
            this.avRechFileVendeur.TableToUse = AvRechFile.table.vendeur;
            // 
            // avRechFileMagRef
            // 
            this.avRechFileMagRef.BackColor = System.Drawing.SystemColors.Control;
            this.avRechFileMagRef.FormSize = new System.Drawing.Size(0, 0);
            this.avRechFileMagRef.IgnoreRef = "";
            this.avRechFileMagRef.Location = new System.Drawing.Point(4, 169);
            this.avRechFileMagRef.MaxLength = 32767;
            this.avRechFileMagRef.Name = "avRechFileMagRef";
            this.avRechFileMagRef.Size = new System.Drawing.Size(180, 20);
            this.avRechFileMagRef.TabIndex = 5;
            this.avRechFileMagRef.TableToUse = AvRechFile.table.magasin;
            // 
            // vComboBoxPresentationStock
            // 
            this.vComboBoxPresentationStock.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.vComboBoxPresentationStock.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.vComboBoxPresentationStock.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.vComboBoxPresentationStock.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.vComboBoxPresentationStock.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.vComboBoxPresentationStock.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.vComboBoxPresentationStock.FormattingEnabled = true;
            this.vComboBoxPresentationStock.Items.AddRange(new object[] {
            "Tout le stock disponible",
            "Celui des magasins publiés",
            "Celui du magasin Internet seulement ",
            "Celui des magasins non publiés",
            "Ne pas gérer le stock sur Internet"});
            this.vComboBoxPresentationStock.Location = new System.Drawing.Point(215, 169);
            this.vComboBoxPresentationStock.Name = "vComboBoxPresentationStock";
            this.vComboBoxPresentationStock.Size = new System.Drawing.Size(184, 21);
            this.vComboBoxPresentationStock.TabIndex = 13;
            // 
            // vLabelMethod
            // 
            this.vLabelMethod.AutoSize = true;
            this.vLabelMethod.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelMethod.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelMethod.Location = new System.Drawing.Point(212, 151);
            this.vLabelMethod.Name = "vLabelMethod";
            this.vLabelMethod.Size = new System.Drawing.Size(169, 13);
            this.vLabelMethod.TabIndex = 12;
            this.vLabelMethod.Text = "Mét&hode de présentation du stock";
            // 
            // vTabPage4
            // 
            this.vTabPage4.Controls.Add(this.blistViewRegls);
            this.vTabPage4.Controls.Add(this.vLabel15);
            this.vTabPage4.Controls.Add(this.blistViewTVA);
            this.vTabPage4.Controls.Add(this.vExplainations1);
            this.vTabPage4.Controls.Add(this.vLabel14);
            this.vTabPage4.Location = new System.Drawing.Point(4, 22);
            this.vTabPage4.Name = "vTabPage4";
            this.vTabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.vTabPage4.Size = new System.Drawing.Size(415, 448);
            this.vTabPage4.TabIndex = 4;
            this.vTabPage4.Text = "Règlements & Taxes";
            this.vTabPage4.UseVisualStyleBackColor = true;
            // 
            // blistViewRegls
            // 
            this.blistViewRegls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.blistViewRegls.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.blistViewRegls.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.blistViewRegls.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.blistViewRegls.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.blistViewRegls.ColorGrille = System.Drawing.Color.LightGray;
            this.blistViewRegls.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(238)))), ((int)(((byte)(249)))));
            this.blistViewRegls.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.blistViewRegls.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(208)))), ((int)(((byte)(246)))));
            this.blistViewRegls.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.blistViewRegls.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bColumnHeader3,
            this.bColumnHeader4});
            this.blistViewRegls.FenetrePop = false;
            this.blistViewRegls.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.blistViewRegls.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.blistViewRegls.HeaderCliquable = false;
            this.blistViewRegls.Location = new System.Drawing.Point(21, 64);
            this.blistViewRegls.MenuSauve = false;
            this.blistViewRegls.Metro = false;
            this.blistViewRegls.Name = "blistViewRegls";
            this.blistViewRegls.SaisieBox = true;
            this.blistViewRegls.SauveBrowseList = false;
            this.blistViewRegls.SauveColList = false;
            this.blistViewRegls.Size = new System.Drawing.Size(385, 269);
            this.blistViewRegls.TabIndex = 2;
            this.blistViewRegls.TailleHeader = 20;
            this.blistViewRegls.Tailleligne = 18;
            this.blistViewRegls.TailleSupHeader = 20;
            this.blistViewRegls.Text = "blistViewRegls";
            this.blistViewRegls.TreeColumn = null;
            this.blistViewRegls.ValideEdit += new Listes.BListView.PEdit(this.blistViewRegls_ValideEdit);
            // 
            // bColumnHeader3
            // 
            this.bColumnHeader3.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader3.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader3.ColonneEdit = true;
            this.bColumnHeader3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader3.FormatChamp = RepCommon.ColumnCasing.First;
            this.bColumnHeader3.IconPackImg = null;
            this.bColumnHeader3.ListView = this.blistViewRegls;
            this.bColumnHeader3.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader3.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader3.Text = "Règlement PrestaShop";
            this.bColumnHeader3.Width = 160;
            // 
            // bColumnHeader4
            // 
            this.bColumnHeader4.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader4.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader4.ColonneEdit = true;
            this.bColumnHeader4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader4.FormatChamp = RepCommon.ColumnCasing.UpperCase;
            this.bColumnHeader4.IconPackImg = null;
            this.bColumnHeader4.ListView = this.blistViewRegls;
            this.bColumnHeader4.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader4.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader4.Text = "Code Polaris";
            this.bColumnHeader4.Width = 90;
            // 
            // vLabel15
            // 
            this.vLabel15.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabel15.AutoSize = true;
            this.vLabel15.Location = new System.Drawing.Point(3, 345);
            this.vLabel15.Name = "vLabel15";
            this.vLabel15.Size = new System.Drawing.Size(120, 13);
            this.vLabel15.TabIndex = 3;
            this.vLabel15.Text = "Equivalence des taxes :";
            // 
            // blistViewTVA
            // 
            this.blistViewTVA.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.blistViewTVA.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
            this.blistViewTVA.BackColor_ligne2 = System.Drawing.SystemColors.Window;
            this.blistViewTVA.ColorDisable = System.Drawing.SystemColors.GrayText;
            this.blistViewTVA.ColorFondTotal = System.Drawing.SystemColors.Window;
            this.blistViewTVA.ColorGrille = System.Drawing.Color.LightGray;
            this.blistViewTVA.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(238)))), ((int)(((byte)(249)))));
            this.blistViewTVA.ColorSelectContour = System.Drawing.SystemColors.Highlight;
            this.blistViewTVA.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(208)))), ((int)(((byte)(246)))));
            this.blistViewTVA.ColorTotal = System.Drawing.SystemColors.WindowText;
            this.blistViewTVA.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bColumnHeader1,
            this.bColumnHeader2});
            this.blistViewTVA.FenetrePop = false;
            this.blistViewTVA.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
            this.blistViewTVA.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
            this.blistViewTVA.HeaderCliquable = false;
            this.blistViewTVA.Location = new System.Drawing.Point(21, 361);
            this.blistViewTVA.MenuSauve = false;
            this.blistViewTVA.Metro = false;
            this.blistViewTVA.Name = "blistViewTVA";
            this.blistViewTVA.SaisieBox = true;
            this.blistViewTVA.SauveBrowseList = false;
            this.blistViewTVA.SauveColList = false;
            this.blistViewTVA.Size = new System.Drawing.Size(385, 81);
            this.blistViewTVA.TabIndex = 4;
            this.blistViewTVA.TailleHeader = 20;
            this.blistViewTVA.Tailleligne = 18;
            this.blistViewTVA.TailleSupHeader = 20;
            this.blistViewTVA.Text = "blistViewTVA";
            this.blistViewTVA.TreeColumn = null;
            // 
            // bColumnHeader1
            // 
            this.bColumnHeader1.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader1.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader1.FormatChamp = RepCommon.ColumnCasing.First | RepCommon.ColumnCasing.WordFirst;
            this.bColumnHeader1.IconPackImg = null;
            this.bColumnHeader1.ListView = this.blistViewTVA;
            this.bColumnHeader1.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader1.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader1.Text = "TVA sous Polaris";
            this.bColumnHeader1.Width = 120;
            // 
            // bColumnHeader2
            // 
            this.bColumnHeader2.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader2.ColForeColor = System.Drawing.Color.Black;
            this.bColumnHeader2.ColonneEdit = true;
            this.bColumnHeader2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bColumnHeader2.FormatChamp = RepCommon.ColumnCasing.First | RepCommon.ColumnCasing.WordFirst;
            this.bColumnHeader2.IconPackImg = null;
            this.bColumnHeader2.ListView = this.blistViewTVA;
            this.bColumnHeader2.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.bColumnHeader2.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader2.Text = "Equivalence TVA sous PrestaShop";
            this.bColumnHeader2.Width = 190;
            // 
            // vExplainations1
            // 
            this.vExplainations1.BackColor = System.Drawing.SystemColors.Control;
            this.vExplainations1.ColorFix = true;
            this.vExplainations1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vExplainations1.Image = null;
            this.vExplainations1.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vExplainations1.Location = new System.Drawing.Point(18, 27);
            this.vExplainations1.Name = "vExplainations1";
            this.vExplainations1.Size = new System.Drawing.Size(391, 34);
            this.vExplainations1.TabIndex = 1;
            this.vExplainations1.Text = "Les règlements Prestashop des ventes importées ne correspondant à aucun règlement" +
    " Polaris génèreront une erreur lors de l\'importation";
            this.vExplainations1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vLabel14
            // 
            this.vLabel14.AutoSize = true;
            this.vLabel14.Location = new System.Drawing.Point(6, 14);
            this.vLabel14.Name = "vLabel14";
            this.vLabel14.Size = new System.Drawing.Size(146, 13);
            this.vLabel14.TabIndex = 0;
            this.vLabel14.Text = "Equivalence des règlements :";
            // 
            // vTabPage5
            // 
            this.vTabPage5.Controls.Add(this.vGroupBoxDenominateur);
            this.vTabPage5.Controls.Add(this.vGroupBox1);
            this.vTabPage5.Location = new System.Drawing.Point(4, 22);
            this.vTabPage5.Name = "vTabPage5";
            this.vTabPage5.Size = new System.Drawing.Size(415, 448);
            this.vTabPage5.TabIndex = 5;
            this.vTabPage5.Text = "Options";
            // 
            // vGroupBoxDenominateur
            // 
            this.vGroupBoxDenominateur.BackColor = System.Drawing.SystemColors.Control;
            this.vGroupBoxDenominateur.Controls.Add(this.vCheckBoxConcatenateLevelsInName);
            this.vGroupBoxDenominateur.Controls.Add(this.vLabel20);
            this.vGroupBoxDenominateur.Controls.Add(this.vCheckBoxDMNiveau4);
            this.vGroupBoxDenominateur.Controls.Add(this.vCheckBoxDMNiveau3);
            this.vGroupBoxDenominateur.Controls.Add(this.vCheckBoxDMNiveau2);
            this.vGroupBoxDenominateur.Controls.Add(this.vCheckBoxDMNiveau1);
            this.vGroupBoxDenominateur.Location = new System.Drawing.Point(8, 11);
            this.vGroupBoxDenominateur.Name = "vGroupBoxDenominateur";
            this.vGroupBoxDenominateur.Size = new System.Drawing.Size(399, 112);
            this.vGroupBoxDenominateur.TabIndex = 13;
            this.vGroupBoxDenominateur.TabStop = false;
            this.vGroupBoxDenominateur.Text = "Construction des produits Prestashop";
            // 
            // vCheckBoxConcatenateLevelsInName
            // 
            this.vCheckBoxConcatenateLevelsInName.AutoSize = true;
            this.vCheckBoxConcatenateLevelsInName.ImageFromIconPack = null;
            this.vCheckBoxConcatenateLevelsInName.Location = new System.Drawing.Point(11, 89);
            this.vCheckBoxConcatenateLevelsInName.Name = "vCheckBoxConcatenateLevelsInName";
            this.vCheckBoxConcatenateLevelsInName.Size = new System.Drawing.Size(379, 17);
            this.vCheckBoxConcatenateLevelsInName.TabIndex = 5;
            this.vCheckBoxConcatenateLevelsInName.Text = "Concaténer le nom des niveaux constituants au nom du produit Prestashop";
            this.vCheckBoxConcatenateLevelsInName.UseVisualStyleBackColor = false;
            // 
            // vLabel20
            // 
            this.vLabel20.AutoSize = true;
            this.vLabel20.Location = new System.Drawing.Point(8, 22);
            this.vLabel20.Name = "vLabel20";
            this.vLabel20.Size = new System.Drawing.Size(302, 13);
            this.vLabel20.TabIndex = 4;
            this.vLabel20.Text = "Un produit Prestashop est constitué d\'un modèle Polaris avec :";
            // 
            // vCheckBoxDMNiveau4
            // 
            this.vCheckBoxDMNiveau4.AutoSize = true;
            this.vCheckBoxDMNiveau4.ImageFromIconPack = null;
            this.vCheckBoxDMNiveau4.Location = new System.Drawing.Point(204, 67);
            this.vCheckBoxDMNiveau4.Name = "vCheckBoxDMNiveau4";
            this.vCheckBoxDMNiveau4.Size = new System.Drawing.Size(69, 17);
            this.vCheckBoxDMNiveau4.TabIndex = 3;
            this.vCheckBoxDMNiveau4.Text = "Niveau 4";
            this.vCheckBoxDMNiveau4.UseVisualStyleBackColor = false;
            // 
            // vCheckBoxDMNiveau3
            // 
            this.vCheckBoxDMNiveau3.AutoSize = true;
            this.vCheckBoxDMNiveau3.ImageFromIconPack = null;
            this.vCheckBoxDMNiveau3.Location = new System.Drawing.Point(204, 44);
            this.vCheckBoxDMNiveau3.Name = "vCheckBoxDMNiveau3";
            this.vCheckBoxDMNiveau3.Size = new System.Drawing.Size(69, 17);
            this.vCheckBoxDMNiveau3.TabIndex = 2;
            this.vCheckBoxDMNiveau3.Text = "Niveau 3";
            this.vCheckBoxDMNiveau3.UseVisualStyleBackColor = false;
            // 
            // vCheckBoxDMNiveau2
            // 
            this.vCheckBoxDMNiveau2.AutoSize = true;
            this.vCheckBoxDMNiveau2.ImageFromIconPack = null;
            this.vCheckBoxDMNiveau2.Location = new System.Drawing.Point(32, 67);
            this.vCheckBoxDMNiveau2.Name = "vCheckBoxDMNiveau2";
            this.vCheckBoxDMNiveau2.Size = new System.Drawing.Size(69, 17);
            this.vCheckBoxDMNiveau2.TabIndex = 1;
            this.vCheckBoxDMNiveau2.Text = "Niveau 2";
            this.vCheckBoxDMNiveau2.UseVisualStyleBackColor = false;
            // 
            // vCheckBoxDMNiveau1
            // 
            this.vCheckBoxDMNiveau1.AutoSize = true;
            this.vCheckBoxDMNiveau1.ImageFromIconPack = null;
            this.vCheckBoxDMNiveau1.Location = new System.Drawing.Point(32, 44);
            this.vCheckBoxDMNiveau1.Name = "vCheckBoxDMNiveau1";
            this.vCheckBoxDMNiveau1.Size = new System.Drawing.Size(69, 17);
            this.vCheckBoxDMNiveau1.TabIndex = 0;
            this.vCheckBoxDMNiveau1.Text = "Niveau 1";
            this.vCheckBoxDMNiveau1.UseVisualStyleBackColor = false;
            // 
            // vGroupBox1
            // 
            this.vGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vGroupBox1.BackColor = System.Drawing.SystemColors.Control;
            this.vGroupBox1.Controls.Add(this.vCheckBoxDoNotSyncStock);
            this.vGroupBox1.Controls.Add(this.vCheckBoxDoNotSyncPrice);
            this.vGroupBox1.Controls.Add(this.vExplainations2);
            this.vGroupBox1.Controls.Add(this.vCheckBoxSyncPA);
            this.vGroupBox1.Location = new System.Drawing.Point(8, 129);
            this.vGroupBox1.Name = "vGroupBox1";
            this.vGroupBox1.Size = new System.Drawing.Size(399, 89);
            this.vGroupBox1.TabIndex = 12;
            this.vGroupBox1.TabStop = false;
            this.vGroupBox1.Text = "Options";
            // 
            // vCheckBoxDoNotSyncStock
            // 
            this.vCheckBoxDoNotSyncStock.AutoSize = true;
            this.vCheckBoxDoNotSyncStock.ImageFromIconPack = null;
            this.vCheckBoxDoNotSyncStock.Location = new System.Drawing.Point(6, 63);
            this.vCheckBoxDoNotSyncStock.Name = "vCheckBoxDoNotSyncStock";
            this.vCheckBoxDoNotSyncStock.Size = new System.Drawing.Size(162, 17);
            this.vCheckBoxDoNotSyncStock.TabIndex = 30;
            this.vCheckBoxDoNotSyncStock.Text = "Ne pas synchroniser le stock";
            this.vToolTip.SetToolTip(this.vCheckBoxDoNotSyncStock, "Lors des exportations, laissez PrestaShop gérer le stock des produits");
            this.vCheckBoxDoNotSyncStock.UseVisualStyleBackColor = false;
            // 
            // vCheckBoxDoNotSyncPrice
            // 
            this.vCheckBoxDoNotSyncPrice.AutoSize = true;
            this.vCheckBoxDoNotSyncPrice.ImageFromIconPack = null;
            this.vCheckBoxDoNotSyncPrice.Location = new System.Drawing.Point(6, 41);
            this.vCheckBoxDoNotSyncPrice.Name = "vCheckBoxDoNotSyncPrice";
            this.vCheckBoxDoNotSyncPrice.Size = new System.Drawing.Size(202, 17);
            this.vCheckBoxDoNotSyncPrice.TabIndex = 13;
            this.vCheckBoxDoNotSyncPrice.Text = "Ne pas synchroniser les prix de vente";
            this.vToolTip.SetToolTip(this.vCheckBoxDoNotSyncPrice, "Lors des exportations, laissez PrestaShop gérer le prix.");
            this.vCheckBoxDoNotSyncPrice.UseVisualStyleBackColor = false;
            // 
            // vExplainations2
            // 
            this.vExplainations2.BackColor = System.Drawing.SystemColors.Control;
            this.vExplainations2.ColorFix = true;
            this.vExplainations2.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vExplainations2.Image = null;
            this.vExplainations2.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vExplainations2.Location = new System.Drawing.Point(203, 240);
            this.vExplainations2.Name = "vExplainations2";
            this.vExplainations2.Size = new System.Drawing.Size(127, 17);
            this.vExplainations2.TabIndex = 10;
            this.vExplainations2.Text = "!! Déconseillé !!";
            this.vExplainations2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vCheckBoxSyncPA
            // 
            this.vCheckBoxSyncPA.AutoSize = true;
            this.vCheckBoxSyncPA.ImageFromIconPack = null;
            this.vCheckBoxSyncPA.Location = new System.Drawing.Point(6, 19);
            this.vCheckBoxSyncPA.Name = "vCheckBoxSyncPA";
            this.vCheckBoxSyncPA.Size = new System.Drawing.Size(113, 17);
            this.vCheckBoxSyncPA.TabIndex = 6;
            this.vCheckBoxSyncPA.Text = "Exporter les PAHT";
            this.vCheckBoxSyncPA.UseVisualStyleBackColor = false;
            // 
            // vTextBoxNomSite
            // 
            this.vTextBoxNomSite.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vTextBoxNomSite.Champs = "libelle";
            this.vTextBoxNomSite.FileSchema = this.TableSchema;
            this.vTextBoxNomSite.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.vTextBoxNomSite.ForceColor = false;
            this.vTextBoxNomSite.Location = new System.Drawing.Point(6, 36);
            this.vTextBoxNomSite.Name = "vTextBoxNomSite";
            this.vTextBoxNomSite.Size = new System.Drawing.Size(419, 20);
            this.vTextBoxNomSite.SupportTransparency = false;
            this.vTextBoxNomSite.TabIndex = 1;
            this.vTextBoxNomSite.TextInterieur = "";
            // 
            // vLabelNomSite
            // 
            this.vLabelNomSite.AutoSize = true;
            this.vLabelNomSite.BackColor = System.Drawing.SystemColors.Control;
            this.vLabelNomSite.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabelNomSite.Location = new System.Drawing.Point(3, 20);
            this.vLabelNomSite.Name = "vLabelNomSite";
            this.vLabelNomSite.Size = new System.Drawing.Size(98, 13);
            this.vLabelNomSite.TabIndex = 0;
            this.vLabelNomSite.Text = "Nom interne du &site";
            // 
            // vTextBoxURLpreprod
            // 
            this.vTextBoxURLpreprod.ForceColor = false;
            this.vTextBoxURLpreprod.Location = new System.Drawing.Point(3, 117);
            this.vTextBoxURLpreprod.Name = "vTextBoxURLpreprod";
            this.vTextBoxURLpreprod.Size = new System.Drawing.Size(265, 20);
            this.vTextBoxURLpreprod.SupportTransparency = false;
            this.vTextBoxURLpreprod.TabIndex = 29;
            this.vTextBoxURLpreprod.TextInterieur = "";
            this.vTextBoxURLpreprod.Validated += new System.EventHandler(this.vTextBoxURLpreprod_Validated);
            // 
            // vLabel1
            // 
            this.vLabel1.AutoSize = true;
            this.vLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel1.Location = new System.Drawing.Point(0, 98);
            this.vLabel1.Name = "vLabel1";
            this.vLabel1.Size = new System.Drawing.Size(268, 13);
            this.vLabel1.TabIndex = 28;
            this.vLabel1.Text = "URL de préproduction (si vous avez un site de préprod)";
            // 
            // vCheckBoxPreprod
            // 
            this.vCheckBoxPreprod.AutoSize = true;
            this.vCheckBoxPreprod.ImageFromIconPack = null;
            this.vCheckBoxPreprod.Location = new System.Drawing.Point(274, 120);
            this.vCheckBoxPreprod.Name = "vCheckBoxPreprod";
            this.vCheckBoxPreprod.Size = new System.Drawing.Size(126, 17);
            this.vCheckBoxPreprod.TabIndex = 30;
            this.vCheckBoxPreprod.Text = "Copie vers la préprod";
            this.vToolTip.SetToolTip(this.vCheckBoxPreprod, "Activer la recopie des informations catalogue sur le site de Préprod");
            this.vCheckBoxPreprod.UseVisualStyleBackColor = false;
            this.vCheckBoxPreprod.CheckedChanged += new System.EventHandler(this.vCheckBoxPreprod_CheckedChanged);
            // 
            // WebsitePrestaShop
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.vGroupBoxWebsite);
            this.IdTable = "no_si_site";
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "WebsitePrestaShop";
            this.Size = new System.Drawing.Size(432, 550);
            this.SqlSelect = resources.GetString("$this.SqlSelect");
            this.vGroupBoxWebsite.ResumeLayout(false);
            this.vGroupBoxWebsite.PerformLayout();
            this.vTabControl1.ResumeLayout(false);
            this.vTabPage1.ResumeLayout(false);
            this.vPanelInfos.ResumeLayout(false);
            this.vPanelInfos.PerformLayout();
            this.vTabPage4.ResumeLayout(false);
            this.vTabPage4.PerformLayout();
            this.vTabPage5.ResumeLayout(false);
            this.vGroupBoxDenominateur.ResumeLayout(false);
            this.vGroupBoxDenominateur.PerformLayout();
            this.vGroupBox1.ResumeLayout(false);
            this.vGroupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

#endregion
    }
}
