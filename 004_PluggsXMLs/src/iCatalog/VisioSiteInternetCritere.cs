/*
 * Internet tab of the stock sheet: it shows, in an embedded browser, the page of the current
 * critère on the chosen website. Picking a site runs a background load of si_site that turns the
 * site's domain into a URL template in _SiteURL, according to the site type, and then calls
 * UpdateData. A change of visible TabFicheStock sets _noCritmod and also calls UpdateData.
 * UpdateData loads the critère's EAN codes in the background and, when done, fills the template
 * with the critère number as {0} and the codes as {1} before showing the browser.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AvForm;
using RepGestionSQL;
using LienSGBDM;
using TemplateObjet;
using System.Net;
using FicheStock;
using DesignProgress;

namespace iCatalog
{
    public class VisioSiteInternetCritere : AvForm.FormFlottante.TabForm
    {
        /// <summary>
        /// Model header shown above the browser and fed by the stock sheet's EvEventInfo; it sits
        /// in vPanel1, which is visible only while the tab floats.
        /// </summary>
        public FicheStock.IModele infoModele1;

        private System.ComponentModel.IContainer components;

        VegaControl.VPanel vPanel1;
        Listes.BStyle bStyle1;
        Listes.BStyle bStyle2;
        Listes.BColumnHeader bColumnHeader14;

        VegaControl.VPanel vPanel3;
        AvTextBox.AvRechFile avRechFile1;
        VegaControl.VLabel vLabel1;
        VegaControl.VWebBrowser vWebBrowser;

        /// <summary>
        /// Critère number as text, empty until a TabFicheStock context becomes visible.
        /// </summary>
        public String _noCritmod = "";
        /// <summary>
        /// URL template for string.Format; null when no usable site is chosen, in which case
        /// UpdateData only hides the browser.
        /// </summary>
        public String _SiteURL = "";

        public VisioSiteInternetCritere()
        {
            this.InitializeComponent();

            this.infoModele1 = new IModele();
            this.vPanel1.Visible = false;
            this.vPanel1.Controls.Add(this.infoModele1);
            this.vPanel1.Height = this.infoModele1.Height + 4;
            this.infoModele1.Dock = DockStyle.Top;
        }

        /// <summary>
        /// Set once per instance of this tab, so the handler is added to the first TabFicheStock
        /// seen and never twice.
        /// </summary>
        bool evEventInfoAbonne = false;

        public override void ContextControlChanged(Control ContextControl, bool IsVisible)
        {
            if (ContextControl is FicheStock.TabFicheStock)
            {
                FicheStock.TabFicheStock form = ContextControl as FicheStock.TabFicheStock;
                if (!evEventInfoAbonne)
                {
                    form.EvEventInfo += (object sender, FicheStock.TabFicheStock.EventInfo e) =>
                    {
                        this.infoModele1.ModifInfo(e.InfoCurrentModele);
                    };
                    evEventInfoAbonne = true;
                }

                if (IsVisible)
                {
                    this.infoModele1.BrowseRef = form.BrowseCritmod;
                    // Only the first of the sheet's critère numbers is shown.
                    this._noCritmod = form.GetNoCritmods()[0];

                    this.UpdateData();
                }
            }

            base.ContextControlChanged(ContextControl, IsVisible);
        }

        /// <summary>
        /// Docked: the model header is hidden; when floating, the next handler shows it.
        /// </summary>
        private void VisioSiteInternetCritere_EventEncrage(object sender, EventArgs e)
        {
            this.vPanel1.Visible = false;
        }

        private void VisioSiteInternetCritere_EventFlottant(object sender, EventArgs e)
        {
            this.vPanel1.Visible = true;
        }

        private void UpdateData()
        {
            // Hidden first, so the browser stays hidden on every path that returns before a new
            // page is set.
            this.vWebBrowser.Visible = false;

            try
            {
                string url = this._SiteURL;
                if (url != null)
                {
                    // With no critère or no site chosen, the browser stays hidden.
                    if (this._noCritmod == "" || this.avRechFile1.Choix == "")
                    {
                        return;
                    }

                    long noCritmod;
                    if (!long.TryParse(this._noCritmod, out noCritmod))
                    {
                        return;
                    }

                    // Set by the background step and read on completion; if the query leaves it
                    // null or fails before setting it, the browser stays hidden.
                    String ean = null;
                    DesignProgress.Traitment loadSiteInfos = new DesignProgress.Traitment(LoadResources.LoadPack.Translate("Chargement de la page"));
                    loadSiteInfos.TraitmentProc += (Traitment Source, ProgressStats Stats) =>
                    {
                        using (ContexteFrontEnd SQLDatas = new ContexteFrontEnd(loadSiteInfos))
                        {
                            // Codes of type 0 linked to the critère through critcode, trimmed and
                            // joined with commas, so ' 123' and '456' give '123,456'.
                            ean = SQLDatas.SqlQueryScalar<string>(string.Format(@"SELECT STRING_AGG(TRIM(ic.code), ',') FROM critcode AS icc LEFT JOIN code AS ic ON(ic.no_code = icc.no_code) WHERE ic.type = 0 AND icc.no_critmod = {0}", noCritmod), 0);
                        }
                    };
                    loadSiteInfos.TraitmentComplete += (Traitment Source, Exception Error, ref bool ExceptionHandled) =>
                    {
                        if (ean != null)
                        {
                            // Presta templates use only {0} and Wordpress templates only {1};
                            // string.Format ignores the unused argument.
                            this.vWebBrowser.Url = new Uri(string.Format(url, this._noCritmod, ean));
                            this.vWebBrowser.Visible = true;
                        }
                    };
                    // Runs asynchronously, so UpdateData returns before the page is set.
                    loadSiteInfos.BeginExecute(FindForm());
                }
            }
            catch (Exception ex)
            {
                logger.ULog.AppLog.Error(ex);
            }
        }

        private void ClearInfos()
        {
            this.vWebBrowser.Visible = false;
        }

        private void avRechFile1_DataValidated(object sender, EventArgs e)
        {
            string no_si_site = this.avRechFile1.Choix;
            // Reset first, so a failed lookup or an unknown site type leaves no URL from the
            // previous site.
            this._SiteURL = null;
            long noSiSite;
            if (no_si_site != "" && long.TryParse(no_si_site, out noSiSite))
            {
                DesignProgress.Traitment loadSiteBaseSql = new DesignProgress.Traitment(LoadResources.LoadPack.Translate("Chargement de la configuration du site"));

                loadSiteBaseSql.TraitmentProc += (Traitment Source, ProgressStats Stats) =>
                {
                    RepGestionSQL.SQLDirectReader directReader = new SQLDirectReader(SGBDM.ListeConnexions, $"SELECT main_domain_name, site_type, auth_id FROM si_site WHERE no_si_site = {noSiSite}");
                    directReader.DatasTraitment += (SQLDirectReader Reader, SQLReaderResult SqlDataResult) =>
                    {
                        while (SqlDataResult.DataReader.Read())
                        {
                            switch ((sydaZo.Parametrage.SiteTypes)SqlDataResult.DataReader.GetInt32(1))
                            {
                                case sydaZo.Parametrage.SiteTypes.Presta:
                                    this._SiteURL = SqlDataResult.DataReader.GetString(0);
                                    if (this._SiteURL != null)
                                    {
                                        if (!(this._SiteURL.StartsWith("http:") || this._SiteURL.StartsWith("https:")))
                                        {
                                            this._SiteURL = "http://" + this._SiteURL;
                                        }
                                        if (!this._SiteURL.EndsWith("/"))
                                        {
                                            this._SiteURL = this._SiteURL + "/";
                                        }
                                        this._SiteURL = this._SiteURL + "product-info,id-{0}";
                                    }
                                    break;

                                case sydaZo.Parametrage.SiteTypes.Wordpress:
                                    this._SiteURL = SqlDataResult.DataReader.GetString(0);
                                    if (this._SiteURL != null)
                                    {
                                        if (!(this._SiteURL.StartsWith("http:") || this._SiteURL.StartsWith("https:")))
                                        {
                                            this._SiteURL = "https://" + this._SiteURL;
                                        }
                                        if (!this._SiteURL.EndsWith("/"))
                                        {
                                            this._SiteURL = this._SiteURL + "/";
                                        }
                                        this._SiteURL = this._SiteURL + "?fc=module&module=polarislink&controller=api_product&ppl_key=";
                                        // URL-encoded so that characters in the key cannot break
                                        // the query string.
                                        this._SiteURL = this._SiteURL + WebUtility.UrlEncode(SqlDataResult.DataReader.GetString(2));
                                        this._SiteURL = this._SiteURL + "&by_eans={1}";
                                    }
                                    break;
                            }
                        }
                    };
                    directReader.Execute(Source);
                };
                loadSiteBaseSql.TraitmentComplete += (Traitment Source, Exception Error, ref bool ExceptionHandled) =>
                {
                    // On a load error no template is kept, so UpdateData below only hides the
                    // browser.
                    if (Error != null)
                    {
                        this._SiteURL = null;
                    }
                    // A value that is empty or only a scheme is dropped as well.
                    if (this._SiteURL != null)
                    {
                        switch (this._SiteURL.Trim())
                        {
                            case "":
                            case "http://":
                            case "https://":
                                this._SiteURL = null;
                                break;
                        }
                    }
                    // Called on completion so that the page follows the site just chosen, with the
                    // current critère.
                    this.UpdateData();
                };
                loadSiteBaseSql.BeginExecute(this.FindForm());
            }
        }

        /// <summary>
        /// Starts on the user's default website and runs the site handler directly, so its template
        /// is loaded at once.
        /// </summary>
        private void VisioSiteInternetCritere_Load(object sender, EventArgs e)
        {
            this.avRechFile1.Choix = Parametre.CurrentUser.Params.LocalComportement.NoWebsiteDefaut;
            this.avRechFile1_DataValidated(this.avRechFile1, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the site chooser and its label sit at the top right, the browser fills
        /// the rest, and the site, dock, float and Load events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.vPanel1 = new VegaControl.VPanel();
            this.bColumnHeader14 = new Listes.BColumnHeader();
            this.bStyle2 = new Listes.BStyle();
            this.bStyle1 = new Listes.BStyle();
            this.vPanel3 = new VegaControl.VPanel();
            this.vWebBrowser = new VegaControl.VWebBrowser();
            this.avRechFile1 = new AvTextBox.AvRechFile();
            this.vLabel1 = new VegaControl.VLabel();
            this.vPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // vPanel1
            // 
            this.vPanel1.BackColor = SystemColors.Control;
            this.vPanel1.Dock = DockStyle.Top;
            this.vPanel1.Location = new Point(0, 0);
            this.vPanel1.Name = "vPanel1";
            this.vPanel1.Size = new Size(932, 25);
            this.vPanel1.TabIndex = 0;
            this.vToolTip.SetToolTip(this.vPanel1, "");
            // 
            // bColumnHeader14
            // 
            this.bColumnHeader14.ColAlign = ContentAlignment.MiddleRight;
            this.bColumnHeader14.ColFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader14.ColForeColor = Color.Black;
            this.bColumnHeader14.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader14.ForeColor = SystemColors.ControlText;
            this.bColumnHeader14.IconPackImg = null;
            this.bColumnHeader14.MargeColumn = new Rectangle(0, 0, 0, 0);
            this.bColumnHeader14.SFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.bColumnHeader14.TextAlign = ContentAlignment.MiddleRight;
            this.bColumnHeader14.Width = 100;
            // 
            // bStyle2
            // 
            this.bStyle2.BackColor = Color.White;
            this.bStyle2.CadreColor = Color.Black;
            this.bStyle2.EcritureStyleDefaut = false;
            this.bStyle2.FixFont = true;
            this.bStyle2.Font = new Font("Arial", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.bStyle2.ForeColor = SystemColors.ControlDarkDark;
            this.bStyle2.IconPackImg = null;
            this.bStyle2.IconSize = 32;
            this.bStyle2.SelectBackColor = SystemColors.Highlight;
            this.bStyle2.SelectFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.bStyle2.SelectForeColor = SystemColors.ControlText;
            // 
            // bStyle1
            // 
            this.bStyle1.BackColor = Color.White;
            this.bStyle1.Bordure = AnchorStyles.Top;
            this.bStyle1.CadreColor = SystemColors.ControlDarkDark;
            this.bStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.bStyle1.ForeColor = SystemColors.ControlText;
            this.bStyle1.IconPackImg = null;
            this.bStyle1.IconSize = 32;
            this.bStyle1.SelectBackColor = SystemColors.Highlight;
            this.bStyle1.SelectFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.bStyle1.SelectForeColor = SystemColors.ControlText;
            // 
            // vPanel3
            // 
            this.vPanel3.BackColor = SystemColors.Control;
            this.vPanel3.Controls.Add(this.vWebBrowser);
            this.vPanel3.Controls.Add(this.avRechFile1);
            this.vPanel3.Controls.Add(this.vLabel1);
            this.vPanel3.Dock = DockStyle.Fill;
            this.vPanel3.Location = new Point(0, 25);
            this.vPanel3.Name = "vPanel3";
            this.vPanel3.Size = new Size(932, 288);
            this.vPanel3.TabIndex = 4;
            this.vToolTip.SetToolTip(this.vPanel3, "");
            // 
            // vWebBrowser
            // 
            this.vWebBrowser.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.vWebBrowser.IsWebBrowserContextMenuEnabled = false;
            this.vWebBrowser.Location = new Point(3, 45);
            this.vWebBrowser.MinimumSize = new Size(20, 20);
            this.vWebBrowser.Name = "vWebBrowser";
            this.vWebBrowser.ScriptErrorsSuppressed = true;
            this.vWebBrowser.Size = new Size(926, 243);
            this.vWebBrowser.TabIndex = 0;
            this.vToolTip.SetToolTip(this.vWebBrowser, "");
            this.vWebBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // avRechFile1
            // 
            this.avRechFile1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.avRechFile1.BackColor = SystemColors.Control;
            this.avRechFile1.FormSize = new Size(0, 0);
            this.avRechFile1.IgnoreRef = "";
            this.avRechFile1.Location = new Point(753, 6);
            this.avRechFile1.Name = "avRechFile1";
            this.avRechFile1.Size = new Size(176, 21);
            this.avRechFile1.TabIndex = 1;
            this.avRechFile1.TableToUse = AvTextBox.AvRechFile.table.si_site;
            this.vToolTip.SetToolTip(this.avRechFile1, "");
            this.avRechFile1.DataValidated += new EventHandler(this.avRechFile1_DataValidated);
            // 
            // vLabel1
            // 
            this.vLabel1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.vLabel1.AutoSize = true;
            this.vLabel1.BackColor = SystemColors.Control;
            this.vLabel1.ForeColor = SystemColors.WindowText;
            this.vLabel1.Location = new Point(622, 10);
            this.vLabel1.Name = "vLabel1";
            this.vLabel1.Size = new Size(125, 13);
            this.vLabel1.TabIndex = 0;
            this.vLabel1.Text = "Site Internet à visualiser :";
            this.vToolTip.SetToolTip(this.vLabel1, "");
            // 
            // VisioSiteInternetCritere
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new Size(200, 200);
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.vPanel3);
            this.Controls.Add(this.vPanel1);
            this.FormMinimumSize = new Size(624, 300);
            this.FormSize = new Size(624, 300);
            this.FormWidth = 624;
            this.Name = "VisioSiteInternetCritere";
            this.Size = new Size(932, 313);
            this.Titre = "Internet";
            this.vToolTip.SetToolTip(this, "");
            this.EventEncrage += new EventMoveEncrage(this.VisioSiteInternetCritere_EventEncrage);
            this.EventFlottant += new EventMoveEncrage(this.VisioSiteInternetCritere_EventFlottant);
            this.Load += new EventHandler(this.VisioSiteInternetCritere_Load);
            this.vPanel3.ResumeLayout(false);
            this.vPanel3.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
