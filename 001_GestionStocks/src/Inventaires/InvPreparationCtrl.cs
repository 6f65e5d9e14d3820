/*
 * Edits the set-up of a stock inventory held in an Inventaire object: its date, label, "keep
 * quantities" and "one inventory per store" options, and an article filter. Setting Inventaire
 * (directly or through LoadFromString) pushes its values into the controls via _Bind, and Check
 * writes the edited values back before SaveToString serialises them to XML. The store picker
 * (avMultiMag1) and the "Magasin" entry of the filter are kept in step in both directions, and
 * _CptMagasin stops each sync from echoing back through the other control's change event.
 */
using System;
using System.Windows.Forms;
using VegaControl;
using AvForm;
using AvControl;
using LienSGBDM.UIs;
using DesignProgress;
using RepGestionBase;
using RepGestionBase.Replication;
using static RepCommon.Constantes;
using LienSGBDM;
using norteRo.Utilitaire.Inventaires;
using Filters;
using System.Collections.Generic;
using System.Drawing;
using Filters.Extractor;
using RepGestionSQL;
using Parametre;

namespace Inventaires
{
	/// <summary>
	/// Description résumée de InvPreparationCtrl.
	/// </summary>
	public class InvPreparationCtrl : VegaControl.VUserControl, RepGestionBase.Utilitaire.TacheCron.ICronConfControl
	{
		/// <summary>
		/// Re-entrancy counter: non-zero while one side of the store/filter sync is updating the
		/// other, so the handlers that check it do nothing until the update finishes.
		/// </summary>
		private int _CptMagasin = 0;
		/// <summary>
		/// Set when the store list has been generated; until then _Bind does not push the filter's
		/// stores into avMultiMag1.
		/// </summary>
		private bool _ListeMagasinsGeneree = false;
		/// <summary>
		/// When true, Check rejects an inventory date later than today.
		/// </summary>
		private bool _ControlDate = false;
		public bool ControlDate
		{
			get { return _ControlDate; }
			set { _ControlDate = value; }
		}

		private norteRo.Utilitaire.Inventaires.Inventaire _Inventaire = new norteRo.Utilitaire.Inventaires.Inventaire();
		public norteRo.Utilitaire.Inventaires.Inventaire Inventaire
		{
			get { return _Inventaire; }
			// A null value is replaced by an empty Inventaire so that _Bind and Check can always
			// dereference it, and every assignment rebinds the controls.
			set
			{
				_Inventaire = value;
                if (_Inventaire == null)
                    _Inventaire = new norteRo.Utilitaire.Inventaires.Inventaire();
				_Bind();
			}
		}
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private AvForm.AvDate avDate1;
		private VegaControl.VLabel vLabel1;
		private VegaControl.VLabel vLabel2;
		private LienSGBDM.UIs.SchemaTextBox vTextBox1;
		private VegaControl.VCheckBox vCheckBoxKeepQty;
		private ExtractionWindow.FiltersControl filtersControl1;
		private VegaControl.VGroupBox vGroupBox1;
		private VegaControl.VGroupBox vGroupBox2;
		private LienSGBDM.UIs.FileSchema fileSchema1;
		private VegaControl.VCheckBox vCheckBoxInvPrivate;
		private VegaControl.VTooltip vTooltip1;
		private VegaControl.VTabControl vTabControl1;
		private VegaControl.VTabPage vTabMagasin;
		private VegaControl.VTabPage vTabFiltre;
		private VegaControl.VCheckBox vCheckMagasin;
		private AvControl.AvMultiMag avMultiMag1;
		private VegaControl.VButton vModif;

		public InvPreparationCtrl()
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			InitializeComponent();
		}
		public InvPreparationCtrl(norteRo.Utilitaire.Inventaires.Inventaire Inventaire) : this()
		{
			this.Inventaire = Inventaire;
		}
		#region Bind
		void _Bind()
		{
			this.avDate1.Date = _Inventaire.Date;
			this.vCheckBoxKeepQty.Checked = _Inventaire.KeepQty;
			this.vTextBox1.Text = _Inventaire.Name;
			// A new extract component is built on each bind, so the query and the filter XML below
			// are applied to it again every time.
			this.filtersControl1.ExtractComponent = new ExtractionWindow.FrontEndFilterComponent();
			// Removing the handler before adding it keeps exactly one subscription, even though
			// _Bind runs from both the Inventaire setter and Load.
			this.filtersControl1.EvAffichageChanged -= filtersControl1_EvAffichageChanged;
			this.filtersControl1.EvAffichageChanged += filtersControl1_EvAffichageChanged;
			this.filtersControl1.ExtractComponent.FilterQuery("FROM article, critmod, modele");
			this.filtersControl1.ExtractComponent.XMLFilter = _Inventaire.XMLFilter;

            this.filtersControl1.ExtractComponent.IncludeQuarantineDatas = Filters.Extractor.Filters.QuarantineState.OnlyValid;
            this.filtersControl1.ExtractComponent.RestrictQuarantines = true;

			if (this._ListeMagasinsGeneree)
				PostMagasinParFiltre();

			// For an existing inventory, the else branch below overrides this value.
			this.vCheckMagasin.Checked = _Inventaire.UnInvParMagasin;

			// An empty NoInvent means a new inventory, where keeping entered quantities makes no
			// sense. An existing one forces keep-quantities on and locks per-store generation off.
			if (_Inventaire.NoInvent == "")
			{
				this.vCheckBoxKeepQty.Enabled = false;
			}
			else
			{
				this.vCheckBoxKeepQty.Enabled = true;
				this.vCheckBoxKeepQty.Checked = true;
				this.vCheckMagasin.Checked = false;
				this.vCheckMagasin.Enabled = false;
			}

			// vModif starts disabled in the designer and is enabled only for an inventory that
			// already has a number.
			if (Inventaire.NoInvent != "")
			{
				this.vModif.Enabled = true;
			}
		}
		#endregion Bind

		void filtersControl1_EvAffichageChanged(object sender, EventArgs e)
		{
			PostMagasinParFiltre();
		}

		/// <summary>
		/// Filter to store list: keys whose mode is FILTER_EXCLUDE become exclusions and every
		/// other mode an inclusion. For example {A: include, B: exclude} calls IncludeListMags([A])
		/// only. With no "Magasin" filter, all stores are selected. A filter with no entries leaves
		/// the selection unchanged.
		/// </summary>
		void PostMagasinParFiltre()
		{
			if (this._CptMagasin == 0)
			{
				_CptMagasin++;
				try
				{
					var filter = this.filtersControl1.ExtractComponent.GetRawFilter("Magasin");

					if (filter != null)
					{
						List<string> mags_exclus = new List<string>();
						List<string> mags_inclus = new List<string>();
						foreach (KeyValuePair<string, Filter.FilterMode> kvp in filter.Datas)
						{
							if (kvp.Value == Filter.FilterMode.FILTER_EXCLUDE)
							{
								mags_exclus.Add(kvp.Key);
							}
							else
							{
								mags_inclus.Add(kvp.Key);
							}
						}

						//On privilégie la liste des magasins inclus car AvMultiMag ne gère pas les deux listes en même temps
						if (mags_inclus.Count > 0)
						{
							this.avMultiMag1.IncludeListMags(mags_inclus);
						}
						else if (mags_exclus.Count > 0)
						{
							this.avMultiMag1.ExcludeListMags(mags_exclus);
						}
					}
					else
					{
						this.avMultiMag1.SelectTousMagasin();
					}
					this.avMultiMag1.Invalidate();
				}
				finally
				{
					_CptMagasin--;
				}
			}
		}

		/// <summary>
		/// A null component clears the filter to an empty XML string.
		/// </summary>
		public void SetFilterComponent(FilterComponent FilterComponent)
		{
			if (FilterComponent != null)
			{
				this.filtersControl1.ExtractComponent.XMLFilter = FilterComponent.XMLFilter;
			}
			else
				this.filtersControl1.ExtractComponent.XMLFilter = string.Empty;
		}

		#region Check
		bool Check()
		{
			// The date is truncated to the day and stored before validation, so it is written even
			// when Check fails.
			_Inventaire.Date = new DateTime(this.avDate1.Date.Year, this.avDate1.Date.Month, this.avDate1.Date.Day);

			if (_Inventaire.Date > new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day) && this._ControlDate)
			{
				// The hotspot marks the offending control, and Check stops at the first failing
				// field.
				VCtrlHotSpot Hs = new VCtrlHotSpot(avDate1, 150994984);
				return false;
			}

			if (vTextBox1.Text.Trim() == "")
			{
				VCtrlHotSpot Hs = new VCtrlHotSpot(vTextBox1, 150994945);
				return false;
			}

			// The store selection is validated only when a single inventory is generated; a true
			// result from ControlSaisie counts as a failure.
			if (!vCheckMagasin.Checked)
			{
				if (avMultiMag1.ControlSaisie(true))
					return false;
			}

			this._Inventaire.Name = this.vTextBox1.Text.Trim();
			this._Inventaire.KeepQty = this.vCheckBoxKeepQty.Checked;
			this._Inventaire.UnInvParMagasin = this.vCheckMagasin.Checked;
			this._Inventaire.XMLFilter = this.filtersControl1.ExtractComponent.XMLFilter;

			return true;
		}
		#endregion Check

		#region LoadFromString
		public void LoadFromString(string XML)
		{
            // Goes through the property setter, so a null result is replaced and the controls are
            // rebound.
            Inventaire = TemplateObjet.SerializableXml<norteRo.Utilitaire.Inventaires.Inventaire>.LoadFromXML(XML);
		}
		#endregion LoadFromString

		#region PostData
		public void PostData(string NoProfil)
		{
		}
		#endregion PostData

		#region SaveToString
		public string SaveToString()
		{
			// An empty string signals failed validation to the caller.
			if (!Check()) return "";
			return _Inventaire.ToXml();
		}
		#endregion SaveToString

		private void vCheckBoxInvPrivate_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.vCheckBoxInvPrivate.Checked)
			{
				MessageBox.Show(this.FindForm(), LoadResources.LoadPack.Translate("Cette fonction n'est plus supportée par le programme.\nPour connaître votre stock à une date donnée, utilisez l'analyse « Information à une date donnée » disponible dans Analyses originales-Historiques."), LoadResources.LoadPack.Translate("Fonction obsolète"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			// Resetting to false raises CheckedChanged again, but the unchecked state shows no
			// message, so the box can never stay checked.
			this.vCheckBoxInvPrivate.Checked = false;
		}

		private void InvPreparationCtrl_Load(object sender, System.EventArgs e)
		{
			if (!Params.DesignMode)
			{
				// Binding waits for Load and is skipped in design mode.
				_Bind();
				this.avDate1.Focus();
			}
		}

		/// <summary>
		/// Store list to filter: every store is excluded first, then each selected store is
		/// included, so the filter mirrors the picker exactly.
		/// </summary>
		private void avMultiMag1_EvChangeSelection(object sender, System.EventArgs e)
		{
			if (this._CptMagasin == 0)
			{
				_CptMagasin++;
				try
				{
					this.filtersControl1.ExtractComponent.ExcludeAll("Magasin");
					foreach (string mag in this.avMultiMag1.GetListMags())
						this.filtersControl1.ExtractComponent.Include("Magasin", mag);
				}
				finally
				{
					_CptMagasin--;
				}
			}
		}

		private void avMultiMag1_BrowseGenerated(object sender, System.EventArgs e)
		{
			this._ListeMagasinsGeneree = true;
			// Pushes the current filter into the freshly generated list.
			this.PostMagasinParFiltre();
		}

		private void vTabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Switching tabs re-syncs the store list from the filter.
			PostMagasinParFiltre();
		}

		private void vModif_Click(object sender, EventArgs e)
		{
			// Only the label is sent. Check is not run, and the row of table invent is identified
			// by NoInvent and updated through the replicator at real-time priority.
			this._Inventaire.Name = this.vTextBox1.Text.Trim();

			SGBDM.Action(this.FindForm(), delegate (ContexteFrontEnd c)
			{
                c.SendToReplicateur(new RepGestionBase.Replication.InsUpdateMagic("invent", new RepGestionBase.Replication.Field[] { new RepGestionBase.Replication.Field("libelle", _Inventaire.Name) }, _Inventaire.NoInvent), RepPriorities.Realtime);
			});
		}

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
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
            this.components = new System.ComponentModel.Container();
            this.avDate1 = new AvForm.AvDate();
            this.vLabel1 = new VegaControl.VLabel();
            this.vLabel2 = new VegaControl.VLabel();
            this.vTextBox1 = new LienSGBDM.UIs.SchemaTextBox();
            this.fileSchema1 = new LienSGBDM.UIs.FileSchema(this.components);
            this.vCheckBoxKeepQty = new VegaControl.VCheckBox();
            this.filtersControl1 = new ExtractionWindow.FiltersControl();
            this.vGroupBox1 = new VegaControl.VGroupBox();
            this.vModif = new VegaControl.VButton();
            this.vGroupBox2 = new VegaControl.VGroupBox();
            this.vTabControl1 = new VegaControl.VTabControl();
            this.vTabMagasin = new VegaControl.VTabPage();
            this.avMultiMag1 = new AvControl.AvMultiMag();
            this.vTabFiltre = new VegaControl.VTabPage();
            this.vCheckBoxInvPrivate = new VegaControl.VCheckBox();
            this.vCheckMagasin = new VegaControl.VCheckBox();
            this.vTooltip1 = new VegaControl.VTooltip();
            this.vGroupBox1.SuspendLayout();
            this.vGroupBox2.SuspendLayout();
            this.vTabControl1.SuspendLayout();
            this.vTabMagasin.SuspendLayout();
            this.vTabFiltre.SuspendLayout();
            this.SuspendLayout();
            // 
            // avDate1
            // 
            this.avDate1.BackColor = System.Drawing.SystemColors.Control;
            this.avDate1.DateMin = null;
            this.avDate1.Location = new System.Drawing.Point(17, 42);
            this.avDate1.Name = "avDate1";
            this.avDate1.Size = new System.Drawing.Size(194, 21);
            this.avDate1.TabIndex = 1;
            this.vTooltip1.SetToolTip(this.avDate1, "");
            // 
            // vLabel1
            // 
            this.vLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel1.Location = new System.Drawing.Point(14, 23);
            this.vLabel1.Name = "vLabel1";
            this.vLabel1.Size = new System.Drawing.Size(194, 16);
            this.vLabel1.TabIndex = 0;
            this.vLabel1.Text = "Date de l\'inventaire en fin de journée";
            this.vTooltip1.SetToolTip(this.vLabel1, "");
            // 
            // vLabel2
            // 
            this.vLabel2.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel2.Location = new System.Drawing.Point(214, 23);
            this.vLabel2.Name = "vLabel2";
            this.vLabel2.Size = new System.Drawing.Size(116, 16);
            this.vLabel2.TabIndex = 2;
            this.vLabel2.Text = "Libellé de l\'inventaire";
            this.vTooltip1.SetToolTip(this.vLabel2, "");
            // 
            // vTextBox1
            // 
            this.vTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vTextBox1.Champs = "libelle";
            this.vTextBox1.FileSchema = this.fileSchema1;
            this.vTextBox1.ForceColor = false;
            this.vTextBox1.Location = new System.Drawing.Point(217, 42);
            this.vTextBox1.Name = "vTextBox1";
            this.vTextBox1.Size = new System.Drawing.Size(333, 20);
            this.vTextBox1.SupportTransparency = false;
            this.vTextBox1.TabIndex = 3;
            this.vTextBox1.TextInterieur = "";
            this.vTooltip1.SetToolTip(this.vTextBox1, "");
            // 
            // fileSchema1
            // 
            this.fileSchema1.Table = "invent";
            // 
            // vCheckBoxKeepQty
            // 
            this.vCheckBoxKeepQty.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckBoxKeepQty.ImageFromIconPack = null;
            this.vCheckBoxKeepQty.Location = new System.Drawing.Point(0, 83);
            this.vCheckBoxKeepQty.Name = "vCheckBoxKeepQty";
            this.vCheckBoxKeepQty.Size = new System.Drawing.Size(208, 16);
            this.vCheckBoxKeepQty.TabIndex = 2;
            this.vCheckBoxKeepQty.Text = "Conserver les quantités saisies";
            this.vTooltip1.SetToolTip(this.vCheckBoxKeepQty, "Conserver les quantités déjà saisies");
            this.vCheckBoxKeepQty.UseVisualStyleBackColor = true;
            // 
            // filtersControl1
            // 
            this.filtersControl1.BackColor = System.Drawing.SystemColors.Control;
            this.filtersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filtersControl1.ExtractComponent = null;
            this.filtersControl1.Location = new System.Drawing.Point(0, 0);
            this.filtersControl1.MinimumSize = new System.Drawing.Size(507, 205);
            this.filtersControl1.Name = "filtersControl1";
            this.filtersControl1.Size = new System.Drawing.Size(571, 440);
            this.filtersControl1.TabIndex = 0;
            this.vTooltip1.SetToolTip(this.filtersControl1, "");
            // 
            // vGroupBox1
            // 
            this.vGroupBox1.BackColor = System.Drawing.SystemColors.Control;
            this.vGroupBox1.Controls.Add(this.vModif);
            this.vGroupBox1.Controls.Add(this.avDate1);
            this.vGroupBox1.Controls.Add(this.vLabel1);
            this.vGroupBox1.Controls.Add(this.vLabel2);
            this.vGroupBox1.Controls.Add(this.vTextBox1);
            this.vGroupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.vGroupBox1.Location = new System.Drawing.Point(0, 0);
            this.vGroupBox1.Name = "vGroupBox1";
            this.vGroupBox1.Size = new System.Drawing.Size(591, 77);
            this.vGroupBox1.TabIndex = 0;
            this.vGroupBox1.TabStop = false;
            this.vGroupBox1.Text = "Informations sur l\'inventaire";
            this.vTooltip1.SetToolTip(this.vGroupBox1, "");
            // 
            // vModif
            // 
            this.vModif.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vModif.Enabled = false;
            this.vModif.IconSize = 32;
            this.vModif.ImageFromIconPack = "VModifier";
            this.vModif.Location = new System.Drawing.Point(555, 39);
            this.vModif.MultiLineLabel = true;
            this.vModif.Name = "vModif";
            this.vModif.Size = new System.Drawing.Size(26, 23);
            this.vModif.TabIndex = 4;
            this.vModif.Text = "vModifier";
            this.vTooltip1.SetToolTip(this.vModif, "");
            this.vModif.UseVisualStyleBackColor = true;
            this.vModif.Click += new System.EventHandler(this.vModif_Click);
            // 
            // vGroupBox2
            // 
            this.vGroupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vGroupBox2.BackColor = System.Drawing.SystemColors.Control;
            this.vGroupBox2.Controls.Add(this.vTabControl1);
            this.vGroupBox2.Location = new System.Drawing.Point(0, 105);
            this.vGroupBox2.Name = "vGroupBox2";
            this.vGroupBox2.Padding = new System.Windows.Forms.Padding(6);
            this.vGroupBox2.Size = new System.Drawing.Size(591, 491);
            this.vGroupBox2.TabIndex = 1;
            this.vGroupBox2.TabStop = false;
            this.vGroupBox2.Text = "Données concernées par l\'inventaire";
            this.vTooltip1.SetToolTip(this.vGroupBox2, "");
            // 
            // vTabControl1
            // 
            this.vTabControl1.Controls.Add(this.vTabMagasin);
            this.vTabControl1.Controls.Add(this.vTabFiltre);
            this.vTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vTabControl1.Location = new System.Drawing.Point(6, 19);
            this.vTabControl1.Name = "vTabControl1";
            this.vTabControl1.SelectedIndex = 0;
            this.vTabControl1.Size = new System.Drawing.Size(579, 466);
            this.vTabControl1.TabIndex = 1;
            this.vTooltip1.SetToolTip(this.vTabControl1, "");
            this.vTabControl1.SelectedIndexChanged += new System.EventHandler(this.vTabControl1_SelectedIndexChanged);
            // 
            // vTabMagasin
            // 
            this.vTabMagasin.Controls.Add(this.avMultiMag1);
            this.vTabMagasin.Location = new System.Drawing.Point(4, 22);
            this.vTabMagasin.Name = "vTabMagasin";
            this.vTabMagasin.Size = new System.Drawing.Size(571, 440);
            this.vTabMagasin.TabIndex = 0;
            this.vTabMagasin.Text = "Inventaire par magasins";
            this.vTooltip1.SetToolTip(this.vTabMagasin, "");
            // 
            // avMultiMag1
            // 
            this.avMultiMag1.BackColor = System.Drawing.SystemColors.Control;
            this.avMultiMag1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.avMultiMag1.LiaisonFiltre = null;
            this.avMultiMag1.Location = new System.Drawing.Point(0, 0);
            this.avMultiMag1.Name = "avMultiMag1";
            this.avMultiMag1.Size = new System.Drawing.Size(571, 440);
            this.avMultiMag1.TabIndex = 0;
            this.vTooltip1.SetToolTip(this.avMultiMag1, "");
            this.avMultiMag1.BrowseGenerated += new System.EventHandler(this.avMultiMag1_BrowseGenerated);
            this.avMultiMag1.EvChangeSelection += new System.EventHandler(this.avMultiMag1_EvChangeSelection);
            // 
            // vTabFiltre
            // 
            this.vTabFiltre.Controls.Add(this.filtersControl1);
            this.vTabFiltre.Location = new System.Drawing.Point(4, 22);
            this.vTabFiltre.Name = "vTabFiltre";
            this.vTabFiltre.Size = new System.Drawing.Size(571, 440);
            this.vTabFiltre.TabIndex = 1;
            this.vTabFiltre.Text = "Inventaire par filtre";
            this.vTooltip1.SetToolTip(this.vTabFiltre, "");
            // 
            // vCheckBoxInvPrivate
            // 
            this.vCheckBoxInvPrivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.vCheckBoxInvPrivate.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckBoxInvPrivate.ImageFromIconPack = null;
            this.vCheckBoxInvPrivate.Location = new System.Drawing.Point(0, 602);
            this.vCheckBoxInvPrivate.Name = "vCheckBoxInvPrivate";
            this.vCheckBoxInvPrivate.Size = new System.Drawing.Size(418, 16);
            this.vCheckBoxInvPrivate.TabIndex = 3;
            this.vCheckBoxInvPrivate.Text = "Inventaire privé (NE SERA PAS CONSERVE EN CAS DE SYNCHRONISATION)";
            this.vTooltip1.SetToolTip(this.vCheckBoxInvPrivate, "");
            this.vCheckBoxInvPrivate.UseVisualStyleBackColor = true;
            this.vCheckBoxInvPrivate.CheckedChanged += new System.EventHandler(this.vCheckBoxInvPrivate_CheckedChanged);
            // 
            // vCheckMagasin
            // 
            this.vCheckMagasin.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckMagasin.ImageFromIconPack = null;
            this.vCheckMagasin.Location = new System.Drawing.Point(214, 83);
            this.vCheckMagasin.Name = "vCheckMagasin";
            this.vCheckMagasin.Size = new System.Drawing.Size(208, 16);
            this.vCheckMagasin.TabIndex = 4;
            this.vCheckMagasin.Text = "Générer un inventaire par magasin";
            this.vTooltip1.SetToolTip(this.vCheckMagasin, "Générer un inventaire par magasin. Le nom du magasin sera ajouté au libellé.");
            this.vCheckMagasin.UseVisualStyleBackColor = true;
            // 
            // vTooltip1
            // 
            this.vTooltip1.AutoPopDelay = 5000;
            this.vTooltip1.ToolTipTitle = "";
            this.vTooltip1.UseAnimation = true;
            // 
            // InvPreparationCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.vCheckMagasin);
            this.Controls.Add(this.vCheckBoxInvPrivate);
            this.Controls.Add(this.vCheckBoxKeepQty);
            this.Controls.Add(this.vGroupBox2);
            this.Controls.Add(this.vGroupBox1);
            this.Name = "InvPreparationCtrl";
            this.Size = new System.Drawing.Size(591, 618);
            this.vTooltip1.SetToolTip(this, "");
            this.Load += new System.EventHandler(this.InvPreparationCtrl_Load);
            this.vGroupBox1.ResumeLayout(false);
            this.vGroupBox1.PerformLayout();
            this.vGroupBox2.ResumeLayout(false);
            this.vTabControl1.ResumeLayout(false);
            this.vTabMagasin.ResumeLayout(false);
            this.vTabFiltre.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
