namespace Inventaires
{
    #region Méta-données
	partial class Preparation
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
            this.components = new System.ComponentModel.Container();
            norteRo.Utilitaire.Inventaires.Inventaire inventaire1 = new norteRo.Utilitaire.Inventaires.Inventaire();
            this.vButtonTemplateOK = new VegaControl.Templates.VButtonTemplate();
            this.vButtonTemplateCancel = new VegaControl.Templates.VButtonTemplate();
            this.fileSchema1 = new LienSGBDM.UIs.FileSchema(this.components);
            this.vSeparator2 = new VegaControl.VSeparator();
            this.invPreparationCtrl1 = new Inventaires.InvPreparationCtrl();
            this.SuspendLayout();
            // 
            // vButtonTemplateOK
            // 
            this.vButtonTemplateOK.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Valider;
            this.vButtonTemplateOK.Location = new System.Drawing.Point(375, 496);
            this.vButtonTemplateOK.Name = "vButtonTemplateOK";
            this.vButtonTemplateOK.TabIndex = 3;
            this.vToolTip.SetToolTip(this.vButtonTemplateOK, "Valide les modifications et ferme la fenêtre");
            this.vButtonTemplateOK.UseVisualStyleBackColor = true;
            this.vButtonTemplateOK.Click += new System.EventHandler(this.vButtonTemplateOK_Click);
            // 
            // vButtonTemplateCancel
            // 
            this.vButtonTemplateCancel.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.Annuler;
            this.vButtonTemplateCancel.Location = new System.Drawing.Point(456, 496);
            this.vButtonTemplateCancel.Name = "vButtonTemplateCancel";
            this.vButtonTemplateCancel.TabIndex = 4;
            this.vToolTip.SetToolTip(this.vButtonTemplateCancel, "Annule la modification des données et revient aux valeurs précédentes");
            this.vButtonTemplateCancel.UseVisualStyleBackColor = true;
            this.vButtonTemplateCancel.Click += new System.EventHandler(this.vButtonTemplateCancel_Click);
            // 
            // fileSchema1
            // 
            this.fileSchema1.Table = "invent";
            // 
            // vSeparator2
            // 
            this.vSeparator2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vSeparator2.BackColor = System.Drawing.SystemColors.Control;
            this.vSeparator2.ColorEnd = System.Drawing.SystemColors.Control;
            this.vSeparator2.ColorStart = System.Drawing.SystemColors.Control;
            this.vSeparator2.Location = new System.Drawing.Point(12, 480);
            this.vSeparator2.Name = "vSeparator2";
            this.vSeparator2.Size = new System.Drawing.Size(519, 10);
            this.vSeparator2.TabIndex = 9;
            this.vSeparator2.TabStop = false;
            this.vToolTip.SetToolTip(this.vSeparator2, "");
            // 
            // invPreparationCtrl1
            // 
            this.invPreparationCtrl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.invPreparationCtrl1.BackColor = System.Drawing.SystemColors.Control;
            this.invPreparationCtrl1.ControlDate = true;
            this.invPreparationCtrl1.Inventaire = inventaire1;
            this.invPreparationCtrl1.Location = new System.Drawing.Point(12, 12);
            this.invPreparationCtrl1.Name = "invPreparationCtrl1";
            this.invPreparationCtrl1.Size = new System.Drawing.Size(519, 462);
            this.invPreparationCtrl1.TabIndex = 10;
            this.vToolTip.SetToolTip(this.invPreparationCtrl1, "");
            // 
            // Preparation
            // 
            this.AcceptButton = this.vButtonTemplateOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.vButtonTemplateCancel;
            this.ClientSize = new System.Drawing.Size(543, 531);
            this.Controls.Add(this.invPreparationCtrl1);
            this.Controls.Add(this.vSeparator2);
            this.Controls.Add(this.vButtonTemplateCancel);
            this.Controls.Add(this.vButtonTemplateOK);
            this.MinimumSize = new System.Drawing.Size(551, 565);
            this.Name = "Preparation";
            this.Text = "Préparation d\'inventaire";
            this.vToolTip.SetToolTip(this, "");
            this.Load += new System.EventHandler(this.Preparation_Load);
            this.ResumeLayout(false);

        }
		#endregion
        #endregion

        private VegaControl.Templates.VButtonTemplate vButtonTemplateOK;
		private VegaControl.Templates.VButtonTemplate vButtonTemplateCancel;
		private VegaControl.VSeparator vSeparator2;
		private LienSGBDM.UIs.FileSchema fileSchema1;
        private InvPreparationCtrl invPreparationCtrl1;
    }
}
