namespace iCatalog.PluginsBaseSetup
{
    partial class Critmod
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            components = new System.ComponentModel.Container();
            this.vGroupBoxSI = new VegaControl.VGroupBox();
            this.avDateNewUntil = new AvForm.AvDate();
            this.vLabel4 = new VegaControl.VLabel();
            this.vTextBox1 = new VegaControl.VTextBox();
            this.vLabel2 = new VegaControl.VLabel();
            this.vCheckBoxAlwaysStock = new VegaControl.VCheckBox();
            this.vCheckBox1 = new VegaControl.VCheckBox();
            this.vLabel1 = new VegaControl.VLabel();
            this.vTextBoxDescription = new VegaControl.VTextBox();
            this.vExplainations2 = new VegaControl.Templates.VExplainations();
            this.vLabel3 = new VegaControl.VLabel();
            this.schemaTextBoxLibelle = new LienSGBDM.UIs.SchemaTextBox();
            this.fileSchema1 = new LienSGBDM.UIs.FileSchema(this.components);
            this.avRechFileSite = new AvTextBox.AvRechFile();
            this.vExplainations1 = new VegaControl.Templates.VExplainations();
            this.vGroupBoxSI.SuspendLayout();
            this.SuspendLayout();
            // 
            // vGroupBoxSI
            // 
            this.vGroupBoxSI.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vGroupBoxSI.BackColor = System.Drawing.SystemColors.Control;
            this.vGroupBoxSI.Controls.Add(this.avDateNewUntil);
            this.vGroupBoxSI.Controls.Add(this.vLabel4);
            this.vGroupBoxSI.Controls.Add(this.vTextBox1);
            this.vGroupBoxSI.Controls.Add(this.vLabel2);
            this.vGroupBoxSI.Controls.Add(this.vCheckBoxAlwaysStock);
            this.vGroupBoxSI.Controls.Add(this.vCheckBox1);
            this.vGroupBoxSI.Controls.Add(this.vLabel1);
            this.vGroupBoxSI.Controls.Add(this.vTextBoxDescription);
            this.vGroupBoxSI.Controls.Add(this.vExplainations2);
            this.vGroupBoxSI.Controls.Add(this.vLabel3);
            this.vGroupBoxSI.Controls.Add(this.schemaTextBoxLibelle);
            this.vGroupBoxSI.Location = new System.Drawing.Point(12, 65);
            this.vGroupBoxSI.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.vGroupBoxSI.Name = "vGroupBoxSI";
            this.vGroupBoxSI.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.vGroupBoxSI.Size = new System.Drawing.Size(556, 352);
            this.vGroupBoxSI.TabIndex = 2;
            this.vGroupBoxSI.TabStop = false;
            this.vGroupBoxSI.Text = "Informations catalogue";
            this.vToolTip.SetToolTip(this.vGroupBoxSI, "");
            // 
            // avDateNewUntil
            // 
            this.avDateNewUntil.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.avDateNewUntil.BackColor = System.Drawing.SystemColors.Control;
            this.avDateNewUntil.DateMin = null;
            this.avDateNewUntil.Location = new System.Drawing.Point(394, 47);
            this.avDateNewUntil.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.avDateNewUntil.Name = "avDateNewUntil";
            this.avDateNewUntil.Size = new System.Drawing.Size(154, 21);
            this.avDateNewUntil.TabIndex = 3;
            this.vToolTip.SetToolTip(this.avDateNewUntil, "Date jusqu\'à laquelle ce produit est considéré comme nouveau par le site internet" +
        "");
            this.avDateNewUntil.DataChanged += new System.EventHandler(this.avDateNewUntil_DataChanged);
            // 
            // vLabel4
            // 
            this.vLabel4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.vLabel4.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel4.Location = new System.Drawing.Point(270, 12);
            this.vLabel4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabel4.Name = "vLabel4";
            this.vLabel4.Size = new System.Drawing.Size(278, 34);
            this.vLabel4.TabIndex = 2;
            this.vLabel4.Text = "Date de publication (ne supporte pas la planification de publication) :";
            this.vToolTip.SetToolTip(this.vLabel4, "");
            // 
            // vTextBox1
            // 
            this.vTextBox1.AcceptsReturn = true;
            this.vTextBox1.AcceptsTab = true;
            this.vTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vTextBox1.ForceColor = false;
            this.vTextBox1.Location = new System.Drawing.Point(8, 159);
            this.vTextBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.vTextBox1.Name = "vTextBox1";
            this.vTextBox1.Size = new System.Drawing.Size(539, 22);
            this.vTextBox1.SupportTransparency = false;
            this.vTextBox1.TabIndex = 8;
            this.vTextBox1.TextInterieur = "";
            this.vToolTip.SetToolTip(this.vTextBox1, "");
            this.vTextBox1.TextChanged += new System.EventHandler(this.vTextBox1_TextChanged);
            // 
            // vLabel2
            // 
            this.vLabel2.AutoSize = true;
            this.vLabel2.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel2.Location = new System.Drawing.Point(7, 139);
            this.vLabel2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabel2.Name = "vLabel2";
            this.vLabel2.Size = new System.Drawing.Size(179, 17);
            this.vLabel2.TabIndex = 7;
            this.vLabel2.Text = "&Résumé (indexation/SEO) :";
            this.vToolTip.SetToolTip(this.vLabel2, "");
            // 
            // vCheckBoxAlwaysStock
            // 
            this.vCheckBoxAlwaysStock.AutoSize = true;
            this.vCheckBoxAlwaysStock.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckBoxAlwaysStock.ImageFromIconPack = null;
            this.vCheckBoxAlwaysStock.Location = new System.Drawing.Point(8, 52);
            this.vCheckBoxAlwaysStock.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.vCheckBoxAlwaysStock.Name = "vCheckBoxAlwaysStock";
            this.vCheckBoxAlwaysStock.Size = new System.Drawing.Size(242, 21);
            this.vCheckBoxAlwaysStock.TabIndex = 1;
            this.vCheckBoxAlwaysStock.Text = "Toujours présenter avec du stock";
            this.vToolTip.SetToolTip(this.vCheckBoxAlwaysStock, "");
            this.vCheckBoxAlwaysStock.UseVisualStyleBackColor = true;
            this.vCheckBoxAlwaysStock.CheckedChanged += new System.EventHandler(this.vCheckBoxAlwaysStock_CheckedChanged);
            // 
            // vCheckBox1
            // 
            this.vCheckBox1.AutoSize = true;
            this.vCheckBox1.BackColor = System.Drawing.SystemColors.Control;
            this.vCheckBox1.ImageFromIconPack = null;
            this.vCheckBox1.Location = new System.Drawing.Point(8, 23);
            this.vCheckBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.vCheckBox1.Name = "vCheckBox1";
            this.vCheckBox1.Size = new System.Drawing.Size(254, 21);
            this.vCheckBox1.TabIndex = 0;
            this.vCheckBox1.Text = "&Publier ce critère sur le site internet";
            this.vToolTip.SetToolTip(this.vCheckBox1, "");
            this.vCheckBox1.UseVisualStyleBackColor = true;
            this.vCheckBox1.CheckedChanged += new System.EventHandler(this.vCheckBox1_CheckedChanged);
            // 
            // vLabel1
            // 
            this.vLabel1.AutoSize = true;
            this.vLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel1.Location = new System.Drawing.Point(8, 90);
            this.vLabel1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabel1.Name = "vLabel1";
            this.vLabel1.Size = new System.Drawing.Size(57, 17);
            this.vLabel1.TabIndex = 4;
            this.vLabel1.Text = "&Libellé :";
            this.vToolTip.SetToolTip(this.vLabel1, "");
            // 
            // vTextBoxDescription
            // 
            this.vTextBoxDescription.AcceptsReturn = true;
            this.vTextBoxDescription.AcceptsTab = true;
            this.vTextBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vTextBoxDescription.ForceColor = false;
            this.vTextBoxDescription.Location = new System.Drawing.Point(8, 207);
            this.vTextBoxDescription.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.vTextBoxDescription.Multiline = true;
            this.vTextBoxDescription.Name = "vTextBoxDescription";
            this.vTextBoxDescription.Size = new System.Drawing.Size(539, 137);
            this.vTextBoxDescription.SupportTransparency = false;
            this.vTextBoxDescription.TabIndex = 10;
            this.vTextBoxDescription.TextInterieur = "";
            this.vToolTip.SetToolTip(this.vTextBoxDescription, "");
            this.vTextBoxDescription.TextChanged += new System.EventHandler(this.vTextBoxDescription_TextChanged);
            // 
            // vExplainations2
            // 
            this.vExplainations2.BackColor = System.Drawing.SystemColors.Control;
            this.vExplainations2.ColorFix = true;
            this.vExplainations2.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vExplainations2.Image = null;
            this.vExplainations2.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vExplainations2.Location = new System.Drawing.Point(145, 91);
            this.vExplainations2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vExplainations2.Name = "vExplainations2";
            this.vExplainations2.Size = new System.Drawing.Size(343, 16);
            this.vExplainations2.TabIndex = 5;
            this.vExplainations2.Text = "Ne pas renseigner pour réutiliser celui du critère";
            this.vExplainations2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vExplainations2, "");
            // 
            // vLabel3
            // 
            this.vLabel3.AutoSize = true;
            this.vLabel3.BackColor = System.Drawing.SystemColors.Control;
            this.vLabel3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel3.Location = new System.Drawing.Point(8, 187);
            this.vLabel3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vLabel3.Name = "vLabel3";
            this.vLabel3.Size = new System.Drawing.Size(91, 17);
            this.vLabel3.TabIndex = 9;
            this.vLabel3.Text = "&Description : ";
            this.vToolTip.SetToolTip(this.vLabel3, "");
            // 
            // schemaTextBoxLibelle
            // 
            this.schemaTextBoxLibelle.Affichage = LienSGBDM.UIs.SchemaTextBox.TAffichage.uneLigne;
            this.schemaTextBoxLibelle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.schemaTextBoxLibelle.Champs = "libelle";
            this.schemaTextBoxLibelle.FileSchema = this.fileSchema1;
            this.schemaTextBoxLibelle.ForceColor = false;
            this.schemaTextBoxLibelle.Location = new System.Drawing.Point(8, 111);
            this.schemaTextBoxLibelle.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.schemaTextBoxLibelle.Name = "schemaTextBoxLibelle";
            this.schemaTextBoxLibelle.Size = new System.Drawing.Size(539, 22);
            this.schemaTextBoxLibelle.SupportTransparency = false;
            this.schemaTextBoxLibelle.TabIndex = 6;
            this.schemaTextBoxLibelle.TextInterieur = "";
            this.vToolTip.SetToolTip(this.schemaTextBoxLibelle, "");
            this.schemaTextBoxLibelle.TextChanged += new System.EventHandler(this.schemaTextBoxLibelle_TextChanged);
            // 
            // fileSchema1
            // 
            this.fileSchema1.Table = "si_critmod";
            // 
            // avRechFileSite
            // 
            this.avRechFileSite.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.avRechFileSite.BackColor = System.Drawing.SystemColors.Control;
            this.avRechFileSite.FormSize = new System.Drawing.Size(0, 0);
            this.avRechFileSite.IgnoreRef = "";
            this.avRechFileSite.Location = new System.Drawing.Point(8, 32);
            this.avRechFileSite.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.avRechFileSite.MaxLength = 32767;
            this.avRechFileSite.Name = "avRechFileSite";
            this.avRechFileSite.Size = new System.Drawing.Size(447, 22);
            this.avRechFileSite.TabIndex = 1;
            this.avRechFileSite.TableToUse = AvTextBox.AvRechFile.table.SI_SITE;
            this.vToolTip.SetToolTip(this.avRechFileSite, "");
            this.avRechFileSite.ApresSelectionParBouton += new Templates.ManagingParent.SelectEventHandler(this.avRechFileSite_ApresSelectionParBouton);
            this.avRechFileSite.AvValidated += new System.EventHandler(this.avRechFileSite_AvValidated);
            // 
            // vExplainations1
            // 
            this.vExplainations1.BackColor = System.Drawing.SystemColors.Control;
            this.vExplainations1.ColorFix = true;
            this.vExplainations1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vExplainations1.Image = null;
            this.vExplainations1.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vExplainations1.Location = new System.Drawing.Point(4, 6);
            this.vExplainations1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.vExplainations1.Name = "vExplainations1";
            this.vExplainations1.Size = new System.Drawing.Size(475, 22);
            this.vExplainations1.TabIndex = 0;
            this.vExplainations1.Text = "Vous souhaitez modifier les informations du site internet suivant :";
            this.vExplainations1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vExplainations1, "");
            // 
            // Critmod
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.vExplainations1);
            this.Controls.Add(this.avRechFileSite);
            this.Controls.Add(this.vGroupBoxSI);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MinimumSize = new System.Drawing.Size(579, 431);
            this.Name = "Critmod";
            this.Size = new System.Drawing.Size(579, 431);
            this.Titre = "Informations Internet";
            this.vToolTip.SetToolTip(this, "");
            this.vGroupBoxSI.ResumeLayout(false);
            this.vGroupBoxSI.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private VegaControl.VGroupBox vGroupBoxSI;
        private AvTextBox.AvRechFile avRechFileSite;
        private VegaControl.Templates.VExplainations vExplainations1;
        private LienSGBDM.UIs.FileSchema fileSchema1;
        private LienSGBDM.UIs.SchemaTextBox schemaTextBoxLibelle;
        private VegaControl.Templates.VExplainations vExplainations2;
        private VegaControl.VLabel vLabel3;
        private VegaControl.VLabel vLabel1;
        private VegaControl.VTextBox vTextBoxDescription;
        private VegaControl.VCheckBox vCheckBox1;
        private VegaControl.VCheckBox vCheckBoxAlwaysStock;
        private VegaControl.VTextBox vTextBox1;
        private VegaControl.VLabel vLabel2;
        private VegaControl.VLabel vLabel4;
        private AvForm.AvDate avDateNewUntil;
    }
}
