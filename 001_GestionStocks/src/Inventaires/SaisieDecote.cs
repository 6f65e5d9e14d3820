/*
 * Shows a dialog where the user builds an extraction filter over articles and models and picks a
 * percentage from 0 to 100, in steps of 0.01. Validating hands the filter XML and that percentage
 * to the inventory's SaisieDecote method through a Traitment started with BeginExecute. The form
 * closes only if that run ends without error.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AvForm;
using norteRo.Utilitaire.Inventaires;
using DesignProgress;
using ExtractionWindow;
using LienSGBDM;
using RepGestionBase;
using TemplateObjet;

namespace Inventaires
{
	class SaisieDecote : VForm
	{
		/// <summary>
		/// Set only by the constructor that takes an inventory.
		/// </summary>
		public readonly MetierInventaire Inventaire;
		private IContainer components = null;
		private VegaControl.VGroupBox vGroupBox2;
		private FiltersControl filtersControl1;
		private FrontEndFilterComponent frontEndFilterComponent1;
		private VegaControl.Templates.VButtonTemplate vButtonTemplateCancel;
		private VegaControl.Templates.VButtonTemplate vButtonTemplateValid;
		private VegaControl.Templates.VExplainations vExplainations1;
		private VegaControl.VLabel vLabel1;
		private VegaControl.VNumericUpDown vNumericUpDown1;
		private VegaControl.VSeparator vSeparator1;

		#region Constructeur

		public SaisieDecote()
		{
			InitializeComponent();
			// Fixes the tables the filter component queries before the user adds criteria.
			frontEndFilterComponent1.FilterQuery("FROM article, critmod, modele");
		}
		public SaisieDecote(MetierInventaire Inventaire)
			: this()
		{
			this.Inventaire = Inventaire;
		}

		#endregion

		#region Gestion des événements

		private void vButtonTemplateCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		private void vButtonTemplateValid_Click(object sender, EventArgs e)
		{
			// Read before the Traitment starts, so the lambda works on captured values.
			string xmlfilter = this.frontEndFilterComponent1.XMLFilter;
			decimal p100 = this.vNumericUpDown1.Value;

			Traitment t = new Traitment();
			t.OnDo((Source, Stats) => this.Inventaire.SaisieDecote(new ContexteFrontEnd(Source), xmlfilter, p100));
			// On error the form stays open and keeps the user's entries.
			t.OnEnd((Traitment Source, Exception Error, ref bool ExceptionHandled) => { if (Error == null) { this.Close(); } });
			t.BeginExecute(this);

		}


		#endregion

		#region Ressources

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Builds the controls and wires both buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaisieDecote));
			this.vGroupBox2 = new VegaControl.VGroupBox();
			this.filtersControl1 = new ExtractionWindow.FiltersControl();
			this.frontEndFilterComponent1 = new ExtractionWindow.FrontEndFilterComponent(this.components);
			this.vButtonTemplateCancel = new VegaControl.Templates.VButtonTemplate();
			this.vButtonTemplateValid = new VegaControl.Templates.VButtonTemplate();
			this.vExplainations1 = new VegaControl.Templates.VExplainations();
			this.vLabel1 = new VegaControl.VLabel();
			this.vNumericUpDown1 = new VegaControl.VNumericUpDown();
			this.vSeparator1 = new VegaControl.VSeparator();
			this.vGroupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// vGroupBox2
			// 
			this.vGroupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.vGroupBox2.BackColor = System.Drawing.SystemColors.Control;
			this.vGroupBox2.Controls.Add(this.filtersControl1);
			this.vGroupBox2.Location = new System.Drawing.Point(12, 114);
			this.vGroupBox2.Name = "vGroupBox2";
			this.vGroupBox2.Size = new System.Drawing.Size(523, 264);
			this.vGroupBox2.TabIndex = 4;
			this.vGroupBox2.TabStop = false;
			this.vGroupBox2.Text = "Filtre d\'extraction pour l\'attribution de la décôte";
			this.vToolTip.SetToolTip(this.vGroupBox2, "");
			// 
			// filtersControl1
			// 
			this.filtersControl1.BackColor = System.Drawing.SystemColors.Control;
			this.filtersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.filtersControl1.ExtractComponent = this.frontEndFilterComponent1;
			this.filtersControl1.Location = new System.Drawing.Point(3, 16);
			this.filtersControl1.MinimumSize = new System.Drawing.Size(507, 205);
			this.filtersControl1.Name = "filtersControl1";
			this.filtersControl1.Size = new System.Drawing.Size(517, 245);
			this.filtersControl1.TabIndex = 0;
			this.vToolTip.SetToolTip(this.filtersControl1, "");
			// 
			// frontEndFilterComponent1
			// 
			this.frontEndFilterComponent1.IncludeQuarantineDatas = Filters.Extractor.Filters.QuarantineState.Standard;
			this.frontEndFilterComponent1.Name_OwnedFilter = "";
			this.frontEndFilterComponent1.No_OwnedFilter = "";
			this.frontEndFilterComponent1.XMLFilter = "";
			// 
			// vButtonTemplateCancel
			// 
			this.vButtonTemplateCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.vButtonTemplateCancel.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Cancel;
			this.vButtonTemplateCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.vButtonTemplateCancel.IconSize = 32;
			this.vButtonTemplateCancel.Image = null;
			this.vButtonTemplateCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vButtonTemplateCancel.ImageFromIconPack = "Annuler";
			this.vButtonTemplateCancel.Location = new System.Drawing.Point(460, 384);
			this.vButtonTemplateCancel.MultiLineLabel = true;
			this.vButtonTemplateCancel.Name = "vButtonTemplateCancel";
			this.vButtonTemplateCancel.Size = new System.Drawing.Size(75, 23);
			this.vButtonTemplateCancel.TabIndex = 6;
			this.vButtonTemplateCancel.Text = "&Annuler";
			this.vToolTip.SetToolTip(this.vButtonTemplateCancel, "Annule la modification des données et revient aux valeurs précédentes");
			this.vButtonTemplateCancel.UseVisualStyleBackColor = true;
			this.vButtonTemplateCancel.Click += new System.EventHandler(this.vButtonTemplateCancel_Click);
			// 
			// vButtonTemplateValid
			// 
			this.vButtonTemplateValid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.vButtonTemplateValid.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Valid;
			this.vButtonTemplateValid.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.vButtonTemplateValid.IconSize = 32;
			this.vButtonTemplateValid.Image = null;
			this.vButtonTemplateValid.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vButtonTemplateValid.ImageFromIconPack = "Ok";
			this.vButtonTemplateValid.Location = new System.Drawing.Point(379, 384);
			this.vButtonTemplateValid.MultiLineLabel = true;
			this.vButtonTemplateValid.Name = "vButtonTemplateValid";
			this.vButtonTemplateValid.Size = new System.Drawing.Size(75, 23);
			this.vButtonTemplateValid.TabIndex = 5;
			this.vButtonTemplateValid.Text = "&Valider";
			this.vToolTip.SetToolTip(this.vButtonTemplateValid, "Valide les modifications et ferme la fenêtre");
			this.vButtonTemplateValid.UseVisualStyleBackColor = true;
			this.vButtonTemplateValid.Click += new System.EventHandler(this.vButtonTemplateValid_Click);
			// 
			// vExplainations1
			// 
			this.vExplainations1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.vExplainations1.BackColor = System.Drawing.SystemColors.Control;
			this.vExplainations1.ColorFix = true;
			this.vExplainations1.ForeColor = System.Drawing.SystemColors.Highlight;
			this.vExplainations1.Image = null;
			this.vExplainations1.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.vExplainations1.Location = new System.Drawing.Point(12, 9);
			this.vExplainations1.Name = "vExplainations1";
			this.vExplainations1.Size = new System.Drawing.Size(520, 55);
			this.vExplainations1.TabIndex = 0;
			this.vExplainations1.Text = resources.GetString("vExplainations1.Text");
			this.vExplainations1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vExplainations1, "");
			// 
			// vLabel1
			// 
			this.vLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.vLabel1.AutoSize = true;
			this.vLabel1.BackColor = System.Drawing.SystemColors.Control;
			this.vLabel1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.vLabel1.Location = new System.Drawing.Point(216, 91);
			this.vLabel1.Name = "vLabel1";
			this.vLabel1.Size = new System.Drawing.Size(173, 13);
			this.vLabel1.TabIndex = 2;
			this.vLabel1.Text = "Pourcentage de décôte à affecter :";
			this.vToolTip.SetToolTip(this.vLabel1, "");
			// 
			// vNumericUpDown1
			// 
			this.vNumericUpDown1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.vNumericUpDown1.BackColor = System.Drawing.SystemColors.Window;
			this.vNumericUpDown1.DecimalPlaces = 2;
			this.vNumericUpDown1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.vNumericUpDown1.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.vNumericUpDown1.Location = new System.Drawing.Point(395, 87);
			this.vNumericUpDown1.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.vNumericUpDown1.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.vNumericUpDown1.Name = "vNumericUpDown1";
			this.vNumericUpDown1.SelectionLength = 0;
			this.vNumericUpDown1.SelectionStart = 0;
			this.vNumericUpDown1.Size = new System.Drawing.Size(140, 21);
			this.vNumericUpDown1.TabIndex = 3;
			this.vToolTip.SetToolTip(this.vNumericUpDown1, "");
			this.vNumericUpDown1.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.vNumericUpDown1.ValueDouble = 0D;
			this.vNumericUpDown1.ValueInt = 0;
			// 
			// vSeparator1
			// 
			this.vSeparator1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.vSeparator1.BackColor = System.Drawing.SystemColors.Control;
			this.vSeparator1.ColorEnd = System.Drawing.SystemColors.Control;
			this.vSeparator1.ColorStart = System.Drawing.SystemColors.Control;
			this.vSeparator1.InverseColor = true;
			this.vSeparator1.Location = new System.Drawing.Point(12, 67);
			this.vSeparator1.Name = "vSeparator1";
			this.vSeparator1.Size = new System.Drawing.Size(523, 11);
			this.vSeparator1.TabIndex = 1;
			this.vSeparator1.TabStop = false;
			this.vToolTip.SetToolTip(this.vSeparator1, "");
			// 
			// SaisieDecote
			// 
			this.AcceptButton = this.vButtonTemplateValid;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.vButtonTemplateCancel;
			this.ClientSize = new System.Drawing.Size(547, 419);
			this.Controls.Add(this.vSeparator1);
			this.Controls.Add(this.vNumericUpDown1);
			this.Controls.Add(this.vLabel1);
			this.Controls.Add(this.vExplainations1);
			this.Controls.Add(this.vButtonTemplateValid);
			this.Controls.Add(this.vButtonTemplateCancel);
			this.Controls.Add(this.vGroupBox2);
			this.MinimumSize = new System.Drawing.Size(555, 453);
			this.Name = "SaisieDecote";
			this.Text = "Utilitaire d\'affectation de la décôte";
			this.vToolTip.SetToolTip(this, "");
			this.vGroupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
	
	
}
