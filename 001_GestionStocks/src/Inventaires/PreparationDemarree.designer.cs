namespace Inventaires
{
    partial class PreparationDemarree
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

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreparationDemarree));
            this.vExplainations1 = new VegaControl.Templates.VExplainations();
            this.vExplainations2 = new VegaControl.Templates.VExplainations();
            this.vExplainations3 = new VegaControl.Templates.VExplainations();
            this.vExplainations4 = new VegaControl.Templates.VExplainations();
            this.vPictureBox1 = new VegaControl.VPictureBox();
            this.vButtonTemplate1 = new VegaControl.Templates.VButtonTemplate();
            ((System.ComponentModel.ISupportInitialize)(this.vPictureBox1)).BeginInit();
            this.SuspendLayout();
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
            this.vExplainations1.Location = new System.Drawing.Point(91, 12);
            this.vExplainations1.Name = "vExplainations1";
            this.vExplainations1.Size = new System.Drawing.Size(283, 45);
            this.vExplainations1.TabIndex = 0;
            this.vExplainations1.Text = "La préparation d\'inventaire est un traitement qui peut être long et même s\'étaler " +
    "sur plusieurs heures.";
            this.vExplainations1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vExplainations1, "");
            // 
            // vExplainations2
            // 
            this.vExplainations2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vExplainations2.BackColor = System.Drawing.SystemColors.Control;
            this.vExplainations2.ColorFix = true;
            this.vExplainations2.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vExplainations2.Image = null;
            this.vExplainations2.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vExplainations2.Location = new System.Drawing.Point(12, 75);
            this.vExplainations2.Name = "vExplainations2";
            this.vExplainations2.Size = new System.Drawing.Size(362, 69);
            this.vExplainations2.TabIndex = 1;
            this.vExplainations2.Text = resources.GetString("vExplainations2.Text");
            this.vExplainations2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vExplainations2, "");
            // 
            // vExplainations3
            // 
            this.vExplainations3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vExplainations3.BackColor = System.Drawing.SystemColors.Control;
            this.vExplainations3.ColorFix = true;
            this.vExplainations3.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vExplainations3.Image = null;
            this.vExplainations3.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vExplainations3.Location = new System.Drawing.Point(12, 144);
            this.vExplainations3.Name = "vExplainations3";
            this.vExplainations3.Size = new System.Drawing.Size(362, 49);
            this.vExplainations3.TabIndex = 2;
            this.vExplainations3.Text = "Vous pouvez quitter votre terminal d\'accès, la préparation continuera en arrière " +
    "plan, cependant, si vous disposez de votre copie de service de réplication, merci" +
    " de ne pas éteindre votre machine.";
            this.vExplainations3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vExplainations3, "");
            // 
            // vExplainations4
            // 
            this.vExplainations4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vExplainations4.BackColor = System.Drawing.SystemColors.Control;
            this.vExplainations4.ColorFix = true;
            this.vExplainations4.ForeColor = System.Drawing.SystemColors.Highlight;
            this.vExplainations4.Image = null;
            this.vExplainations4.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.vExplainations4.Location = new System.Drawing.Point(9, 193);
            this.vExplainations4.Name = "vExplainations4";
            this.vExplainations4.Size = new System.Drawing.Size(362, 55);
            this.vExplainations4.TabIndex = 3;
            this.vExplainations4.Text = resources.GetString("vExplainations4.Text");
            this.vExplainations4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vToolTip.SetToolTip(this.vExplainations4, "");
            // 
            // vPictureBox1
            // 
            this.vPictureBox1.BackColor = System.Drawing.SystemColors.Control;
            this.vPictureBox1.ImageFromIconPack = "IconNotice48";
            this.vPictureBox1.Location = new System.Drawing.Point(12, 12);
            this.vPictureBox1.Name = "vPictureBox1";
            this.vPictureBox1.Size = new System.Drawing.Size(73, 60);
            this.vPictureBox1.TabIndex = 4;
            this.vPictureBox1.TabStop = false;
            this.vToolTip.SetToolTip(this.vPictureBox1, "");
            // 
            // vButtonTemplate1
            // 
            this.vButtonTemplate1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.vButtonTemplate1.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Fermeture_Annuler;
            this.vButtonTemplate1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.vButtonTemplate1.IconSize = 32;
            this.vButtonTemplate1.Image = null;
            this.vButtonTemplate1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vButtonTemplate1.ImageFromIconPack = "Fermer";
            this.vButtonTemplate1.Location = new System.Drawing.Point(299, 257);
            this.vButtonTemplate1.MultiLineLabel = true;
            this.vButtonTemplate1.Name = "vButtonTemplate1";
            this.vButtonTemplate1.Size = new System.Drawing.Size(75, 23);
            this.vButtonTemplate1.TabIndex = 5;
            this.vButtonTemplate1.Text = "&Fermer";
            this.vToolTip.SetToolTip(this.vButtonTemplate1, "");
            this.vButtonTemplate1.UseVisualStyleBackColor = true;
            this.vButtonTemplate1.Click += new System.EventHandler(this.vButtonTemplate1_Click);
            // 
            // PreparationDemarree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(386, 292);
            this.Controls.Add(this.vButtonTemplate1);
            this.Controls.Add(this.vPictureBox1);
            this.Controls.Add(this.vExplainations4);
            this.Controls.Add(this.vExplainations3);
            this.Controls.Add(this.vExplainations2);
            this.Controls.Add(this.vExplainations1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreparationDemarree";
            this.Text = "La préparation d\'inventaire a été démarrée !";
            this.vToolTip.SetToolTip(this, "");
            ((System.ComponentModel.ISupportInitialize)(this.vPictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private VegaControl.Templates.VExplainations vExplainations1;
        private VegaControl.Templates.VExplainations vExplainations2;
        private VegaControl.Templates.VExplainations vExplainations3;
        private VegaControl.Templates.VExplainations vExplainations4;
        private VegaControl.VPictureBox vPictureBox1;
        private VegaControl.Templates.VButtonTemplate vButtonTemplate1;
    }
}
