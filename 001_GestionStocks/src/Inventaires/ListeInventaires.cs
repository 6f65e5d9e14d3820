/*
 * Shows stock inventories in a window with three tabs: current, closed and all. A single Browse
 * list and its buttons are moved onto whichever tab is selected, and the list is refiltered by
 * inventory state. The constructor installs column formatters, then disables buttons and hides
 * money columns according to the current user's rights. Opening a row loads the inventory on a
 * background Traitment and then shows either the Preparation form or the SaisieInventaire form;
 * old-format inventories must first go through a conversion the user confirms. Deletion sends
 * DELETE instructions to the replicator, and in selection mode the chosen inventory number is kept
 * in No_Inventaire for the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LienSGBDM;
using VegaControl.Templates;
using VegaControl;
using norteRo.Utilitaire.Inventaires;
using DesignProgress;
using RepGestionBase.Replication;
using LoadResources;
using RepCommon;
using RepMetier.MsgLog;
using TemplateObjet.ParamsControl;
using RepClient;
using GestionBase;
using FicheStock;
using TemplateObjet;
using RepGestionSQL;
using AvControl;
using IOLicence;
using Listes;
using RepClient.Fonction;

namespace Inventaires
{
	public class ListeInventaires : AvForm.VForm
	{
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private VButtonTemplate vButtonTemplateCreate;
		private VButtonTemplate vButtonTemplateClose;
		private VButtonTemplate vButtonTemplateModif;
		private VButtonTemplate vButtonTemplateDel;
		private VTabControl vTabControl1;
		private VTabPage vTabPageCurrent;
		private VTabPage vTabPageClosed;
		private VTabPage vTabPageAll;
		/// <summary>
		/// The only list in the form; all three tab pages display this same control.
		/// </summary>
		private Browse.Browse browse1;
		private Browse.BrowseColumnHeader browseColumnHeaderDate;
		private Browse.BrowseColumnHeader browseColumnHeaderLibelle;
		private Browse.BrowseColumnHeader browseColumnHeaderState;
		private Browse.BrowseColumnHeader browseColumnHeaderStockOrdi;
		private Browse.BrowseColumnHeader browseColumnHeaderStockInvent;
		private Browse.BrowseColumnHeader browseColumnHeaderDiff;
		private Browse.BrowseColumnHeader browseColumnHeaderPStock;
		private Browse.BrowseColumnHeader browseColumnHeaderPInventorie;
		private Browse.BrowseColumnHeader browseColumnHeaderPDiff;
		private VButtonTemplate vButtonSelect;
		private Browse.BrowseColumnHeader browseColumnHeaderType;

		/// <summary>
		/// Set only by vButtonSelect_Click, so it stays empty if the window is closed any other
		/// way.
		/// </summary>
		private string _No_Inventaire = "";
		public string No_Inventaire { get { return _No_Inventaire; } }

		/// <summary>
		/// Stored by the selection constructor and exposed to the caller.
		/// </summary>
		private string _Filename = "";
		public string Filename { get { return _Filename; } set { _Filename = value; } }

		public ListeInventaires()
			: base()
		{
			InitializeComponent();

			// The state column's ChampSQL selects i.state, i.percentprepa,
			// UPPER(i.date_derniere_prepa) and i.newformat, which arrive as RawData[0..3] in
			// InventaireStatesFormater.
			browseColumnHeaderState.procStyle = new RepCommon.ProcedureFormatage.PTransform(InventaireStatesFormater);
			Browse.AutoFormat.ForceFormat(browseColumnHeaderPDiff, Browse.FormatHeaderType.Devise_W,new string[]{"mon"});
			Browse.AutoFormat.ForceFormat(browseColumnHeaderPInventorie, Browse.FormatHeaderType.Devise_W, new string[] { "mon" });
			Browse.AutoFormat.ForceFormat(browseColumnHeaderPStock, Browse.FormatHeaderType.Devise_W, new string[] { "mon" });
			browseColumnHeaderType.procStyle = new RepCommon.ProcedureFormatage.PTransform(FormatInvPriv);
			// Sets the filter for the tab selected at start (index 0, the current tab) before any
			// list is generated.
			SelectWhereCondition();

			//Contrôle de licence: si pas de droit de création, on désactive les boutons de création et de suppression
			if (!SGBDM.Replicateur.CurrentRights.ContainsAll(CSTRights.ComptageInventorie))
			{
				browse1.BCreer = null;
				vButtonTemplateCreate.Enabled = false;
				browse1.BSupprimer = null;
				vButtonTemplateDel.Enabled = false;
			}
			// Modify needs only one of ModifInventaire or ComptageInventorie, whereas create and
			// delete above need ComptageInventorie.
			if (!SGBDM.Replicateur.CurrentRights.ContainsAtLeastOne(CSTRights.ModifInventaire, CSTRights.ComptageInventorie))
			{
				// browse1_SelectedIndexChanged tests BModifier for null, so clearing it here keeps
				// that handler from re-enabling the button.
				browse1.BModifier = null;
				vButtonTemplateModif.Enabled = false;
			}

			// Runs after every list build to flag rows stuck in conversion, which later selection
			// and modification checks rely on.
			browse1.ApresConstructionListe += new Listes.EventBrowse(browse1_ApresConstructionListe);

			//Contrôle de licence: si pas de droits de voir les valeurs en argent, on cache ces colonnes
			if (!SGBDM.Replicateur.CurrentRights.ContainsAll(CSTRights.inventoryinmoney))
			{
				browseColumnHeaderPStock.NonVisible = true;
				browseColumnHeaderPInventorie.NonVisible = true;
				browseColumnHeaderPDiff.NonVisible = true;
			}
		}

		/// <summary>
		/// data[0] is i.priv: 0 gives "Public", and any other value gives "Privé".
		/// </summary>
		private string FormatInvPriv(TemplateObjet.ParamsControl.IParamsValues UserParams, IDonneeTransform IDonneeTransform, object[] data)
		{
			if (Convert.ToInt32(data[0]) == 0)
				return LoadPack.Translate("Public");
			else
				return LoadPack.Translate("Privé");
		}

		/// <summary>
		/// The custom data columns come from SqlAddColSelect: 0 is i.state, 1 is the last
		/// preparation date, 2 is the constant '0' and 3 is i.newformat. For a row in Conversion
		/// whose last preparation is over three hours old, column 2 is set to 1; for example, a
		/// preparation at 09:00 UTC seen at 12:30 UTC gives 3.5 h and is flagged, while one at
		/// 11:00 gives 1.5 h and stays '0'. nb counts every row so it always matches the item's
		/// position.
		/// </summary>
		private void browse1_ApresConstructionListe(object sender, Listes.EventBrowseArgs e)
		{
			int nb = 0;
			foreach (BListViewItem Item in e.Items)
			{
				if ((InventaireStates)Enum.Parse(typeof(InventaireStates), browse1.GetCustomData(Item, 0).ToString()) == InventaireStates.Conversion)
				{
                    // Both times are converted to UTC before subtracting, so the hour count does
                    // not depend on the local offset.
                    DateTime dt = StringSQL.FromSQLDateTime(browse1.GetCustomData(Item, 1).ToString()).ToUniversalTime();
                    TimeSpan ts = DateTime.Now.ToUniversalTime().Subtract(dt);
					if (ts.TotalHours > 3)
						browse1.SetCustomData(e.Items, 2, nb, 1);
				}
				nb++;
			}
		}

		/// <summary>
		/// In selection mode the title shows libelle and the Select button appears; otherwise the
		/// button is hidden.
		/// </summary>
		public ListeInventaires(bool showSelect, string libelle, string filename)
			: this()
		{
			if (showSelect)
			{
				Text = LoadPack.Translate("Choisir un inventaire pour la saisie : ") + libelle;
				_Filename = filename;
				vButtonSelect.Show();
			}
			else
				vButtonSelect.Hide();
		}

		/// <summary>
		/// RawData[3] is newformat, so NotConvert is true for old-format inventories. Conversion
		/// and Preparation rows show a percentage taken from RawData[1]: "En préparation" for new
		/// format and "Conversion" for old format. Any other state shows "A convertir" for old
		/// format, or else the enum's description.
		/// </summary>
		private string InventaireStatesFormater(IParamsValues UserParams, IDonneeTransform IDonneeTransform, object[] RawData)
		{
			InventaireStates State = (InventaireStates)Enum.Parse(typeof(InventaireStates), RawData[0].ToString());
			bool NotConvert = !(bool)RawData[3];
			if (State == InventaireStates.Conversion || State == InventaireStates.Preparation)
			{
				if (!NotConvert)
					return LoadPack.StringFormat("En préparation ({0}%)", Convert.ToInt32(RawData[1]));
				else
					return LoadPack.StringFormat("Conversion ({0}%)", Convert.ToInt32(RawData[1]));
			}
			else
			{
				if (NotConvert)
					return LoadPack.Translate("A convertir");
				else
					return EnumDescription.ReturnDescription(State);
			}
		}

		/// <summary>
		/// Only sets the condition; callers must call GeneListe afterwards for it to take effect.
		/// The current tab keeps the Cloture and Preparation states, the closed tab keeps Close,
		/// and any other tab gets no extra condition. State values are written as quoted integers.
		/// </summary>
		private void SelectWhereCondition()
		{
			if (vTabControl1.SelectedTab == vTabPageCurrent)
			{
				browse1.CurrentFilter.Condition = "i.state = '" + Convert.ToString(Convert.ToInt32(InventaireStates.Cloture)) + "' OR i.state = '" + Convert.ToString(Convert.ToInt32(InventaireStates.Preparation)) + "'";
			}
			else if (vTabControl1.SelectedTab == vTabPageClosed)
			{
				browse1.CurrentFilter.Condition = "i.state = '" + Convert.ToString(Convert.ToInt32(InventaireStates.Close)) + "'";
			}
			else if (vTabControl1.SelectedTab == vTabPageAll)
			{
				browse1.CurrentFilter.Condition = "";
			}
			else browse1.CurrentFilter.Condition = "";
		}

		/// <summary>
		/// A control has only one parent, so the shared list and its buttons are re-added to the
		/// newly selected page. Layout is suspended so the page is not redrawn halfway through the
		/// move.
		/// </summary>
		private void vTabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			VTabPage Current;
			try
			{
				this.SuspendLayout();
				Current = (VTabPage)vTabControl1.SelectedTab;
				if (Current != null)
				{
					Current.Controls.Clear();
					Current.Controls.AddRange(new Control[] {
																browse1,
																vButtonSelect,
																vButtonTemplateCreate,
																vButtonTemplateModif,
																vButtonTemplateDel
															});
				}
			}
			finally
			{
				this.ResumeLayout();
			}
			// The filter must be changed before GeneListe, or the new tab would show the previous
			// tab's rows.
			SelectWhereCondition();
			browse1.GeneListe();
		}

		private void vButtonTemplateClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// For a Conversion row, modify is disabled unless the row is flagged stale (column 2 = 1)
		/// and the user has ComptageInventorie; if both hold, the button's current Enabled value is
		/// left unchanged. Rows in any other state re-enable it.
		/// </summary>
		private void browse1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (browse1.SelectValide())
			{
				if ((InventaireStates)Enum.Parse(typeof(InventaireStates), Convert.ToString(browse1.GetCustomData(0))) == InventaireStates.Conversion &&
					browse1.BModifier != null)
				{
					//Contrôle de licence: si pas de droits, on désactive le bouton
					if (Convert.ToInt32(browse1.GetCustomData(browse1.Selected, 2)) != 1 ||
						!SGBDM.Replicateur.CurrentRights.ContainsAtLeastOne(CSTRights.ComptageInventorie))
						browse1.BModifier.Enabled = false;
				}
				else if (browse1.BModifier != null)
					browse1.BModifier.Enabled = true;
			}
		}

		/// <summary>
		/// Creation opens Preparation on a new Inventaire; the list reloads only if that inventory
		/// reports HaveBeenModified.
		/// </summary>
		private void browse1_EventCreation(object sender, Listes.BrowseEventDataArgs e)
		{
			Preparation FPreparation = new Preparation(new Inventaire()); ;
			FPreparation.ApresParentReactive += new EventHandler(prepa_ApresParentReactive);
			FPreparation.Owner = this;
			FPreparation.ShowOwned();
		}

		private void prepa_ApresParentReactive(object sender, EventArgs e)
		{
			if (((Preparation)sender).Inventaire.HaveBeenModified)
				browse1.GeneListe();
		}

		private void browse1_EventModification(object sender, Listes.BrowseEventDataArgs e)
		{
			Conversion();
		}

		/// <summary>
		/// New-format rows (custom column 3 true) open directly. Old-format rows ask for
		/// confirmation, defaulting to No. A background Traitment then loads and converts the
		/// inventory, and the completion handler reads the conversionok and metierinventaire values
		/// captured by the closures. On success the inventory is loaded, if conversion fails an
		/// error message is shown, and if an exception occurs the list is only regenerated.
		/// </summary>
		private void Conversion()
		{
			string no_invent = Convert.ToString(browse1.ChampDeReference);
			if ((bool)browse1.GetCustomData(3))
				LoadInventaire(no_invent);
			else
			{
				if (MessageBox.Show(this,
					LoadPack.Translate("Votre inventaire est dans un ancien format.\nVouler-vous le convertir?.\nAttention, seul l'administrateur sur le Central ou le TLR peuvent faire cette conversion."),
					LoadPack.Translate("Demande de conversion"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					bool conversionok = false;
					MetierInventaire metierinventaire = null;
					//Fixe la variable pour le traitement en cours (Memo : Classe ConnexionServeurFrontEnd)
					DesignProgress.Traitment Traitement = new DesignProgress.Traitment();
					Traitement.TraitmentProc += delegate(DesignProgress.Traitment Source, TemplateObjet.ProgressStats Stats)
					{
						//EN THREAD
						ContexteFrontEnd ContexteFrontEnd = new ContexteFrontEnd(Source);

						metierinventaire = MetierInventaire.LoadInvent(ContexteFrontEnd, no_invent);
						metierinventaire.LoadCompatibleInventaire(ContexteFrontEnd);
						conversionok = metierinventaire.ConversionInventaire(ContexteFrontEnd);
					};

					//Evenement quand le traitement est terminé
					Traitement.TraitmentComplete += delegate(DesignProgress.Traitment Source, Exception Error, ref bool ExceptionHandled)
					{
						if (Error == null)
						{
							if (conversionok)
								LoadInventaire(no_invent);
							else
								MessageBox.Show(this, LoadPack.Translate("l'inventaire ne peut être converti sur cette machine"), LoadPack.Translate("Conversion impossible"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						else
							browse1.GeneListe();
					};
					Traitement.BeginExecute(this);
				}
			}			
		}

		/// <summary>
		/// Row indexes outside the item list are refused. A flagged stale conversion row never
		/// opens the usual form: it asks VBVerrouNext for ComptageInventorie authorization, passing
		/// Conversion as the callback.
		/// </summary>
		private void browse1_EventCanModif(Listes.ListeAvecBouton Source, Listes.ListeAvecBouton.EventCanModifEventArgs Args)
		{
			if (Args.Ligne < 0 || Args.Ligne >= browse1.Items.Count)
			{
				Args.CanModify = false;
				return;
			}
			//Si je suis en conversion, je remplace la fiche de création par une proposition de conversion et je ne veux ouvrir aucune fiche de création, les données n'étant pas encore là
			if (Convert.ToInt32(browse1.GetCustomData(Args.Ligne, 2)) == 1)
			{
				VBVerrouNext.Autorisation(new ContexteFrontEnd(new DesignProgress.Traitment()), CSTRights.ComptageInventorie, this, new UMsgLogCSTRights(logger.ULog.AppLog),
					delegate { Conversion(); },
					null);
				Args.CanModify = false;
			}
		}

		/// <summary>
		/// Loads the inventory in the background, then opens Preparation if its state is
		/// Preparation or the user lacks ModifInventaire; otherwise it opens SaisieInventaire. The
		/// entry form reloads the list every time it reactivates its parent, with no
		/// HaveBeenModified check. If loading fails, the list is only regenerated.
		/// </summary>
		private void LoadInventaire(string no_invent)
		{
			MetierInventaire metierinventaire = null;
			//Fixe la variable pour le traitement en cours (Memo : Classe ConnexionServeurFrontEnd)
			DesignProgress.Traitment Traitement = new DesignProgress.Traitment();
			Traitement.TraitmentProc += delegate(DesignProgress.Traitment Source, TemplateObjet.ProgressStats Stats)
			{
				//EN THREAD
				ContexteFrontEnd ContexteFrontEnd = new ContexteFrontEnd(Source);

				metierinventaire = MetierInventaire.LoadInvent(ContexteFrontEnd, no_invent);
				metierinventaire.LoadCompatibleInventaire(ContexteFrontEnd);
			};

			//Evenement quand le traitement est terminé
			Traitement.TraitmentComplete += delegate(DesignProgress.Traitment Source, Exception Error, ref bool ExceptionHandled)
			{
				if (Error == null)
				{
					if (metierinventaire.GetInventState() == InventaireStates.Preparation || !SGBDM.Replicateur.CurrentRights.ContainsAll(CSTRights.ModifInventaire))
					{
						Preparation FPreparation = new Preparation(metierinventaire.CompatibleInventaire);
						FPreparation.ApresParentReactive += new EventHandler(prepa_ApresParentReactive);
						FPreparation.Owner = this;
						FPreparation.ShowOwned();
					}
					else
					{
						SaisieInventaire FSaisieInventaire = new SaisieInventaire(metierinventaire);
						EventHandler rechargeListe = delegate(object sender, EventArgs e)
							{
							browse1.GeneListe();
						};
						FSaisieInventaire.ApresParentReactive += rechargeListe;
						FSaisieInventaire.Owner = this;
						FSaisieInventaire.ShowOwned();
					}
				}
				else
					browse1.GeneListe();
			};
			Traitement.BeginExecute(this);
		}

		/// <summary>
		/// Builds one Delete.Invent per selected row, pairing ChampsDeSelection[i] with
		/// Quarantaines[i] at the same index. Nothing is sent when no row is selected.
		/// </summary>
		private void browse1_EventSuppression(object sender, Listes.BrowseEventDataArgs e)
		{
			Instructions Msg = new Instructions();
			for (int i = 0; i < e.ChampsDeSelection.Length; i++)
				Msg.Add(Delete.Invent(e.ChampsDeSelection[i].ToString(), e.Quarantaines[i].ToString()));
			if (Msg.Count > 0)
				SGBDM.SendToReplicateur(this, LoadPack.Translate("Mise en quarantaine de l'inventaire"), RepCommon.Constantes.RepPriorities.MsgInfo, new SGBDM.SendToReplicateurEndOperationHandler(DelInvEnd),
					RepCommon.Constantes.JobTypes.DELETE, Msg);
		}

		/// <summary>
		/// Reloads only on an OK answer; any other code is logged as a RepException and the list is
		/// left as it was.
		/// </summary>
		private void DelInvEnd(RepMessage msg)
		{
			if (msg.AnswerCode == ReplicatorReturnCode.OK)
				browse1.GeneListe();
			else
				logger.ULog.AppLog.Error(new RepGestionBase.RepException(msg));
		}

		/// <summary>
		/// Takes the selected row's reference field (i.no_invent, from SqlChampDeReference) before
		/// closing, so the caller can read No_Inventaire once the window has closed.
		/// </summary>
		private void vButtonSelect_Click(object sender, EventArgs e)
		{
			_No_Inventaire = Convert.ToString(browse1.GetChampDeReference(browse1.Selected));
			Close();
		}

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// browse1 queries invent joined to monnaies and invmagasin. SqlAddWhere keeps only
		/// inventories that have at least one invmagasin row or are in the old format (newformat
		/// false).
		/// </summary>
		private void InitializeComponent()
		{
			this.vButtonTemplateCreate = new VButtonTemplate();
			this.vButtonTemplateClose = new VButtonTemplate();
			this.vButtonTemplateModif = new VButtonTemplate();
			this.vButtonTemplateDel = new VButtonTemplate();
			this.vTabControl1 = new VTabControl();
			this.vTabPageCurrent = new VTabPage();
			this.vButtonSelect = new VButtonTemplate();
			this.browse1 = new Browse.Browse();
			this.browseColumnHeaderDate = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderLibelle = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderState = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderType = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderStockOrdi = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderStockInvent = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderDiff = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderPStock = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderPInventorie = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderPDiff = new Browse.BrowseColumnHeader();
			this.vTabPageClosed = new VTabPage();
			this.vTabPageAll = new VTabPage();
			this.vTabControl1.SuspendLayout();
			this.vTabPageCurrent.SuspendLayout();
			this.SuspendLayout();
			// 
			// vButtonTemplateCreate
			// 
			this.vButtonTemplateCreate.ButtonTemplate = VButtonTemplateType.Creer;
			this.vButtonTemplateCreate.Location = new System.Drawing.Point(3, 302);
			this.vButtonTemplateCreate.Name = "vButtonTemplateCreate";
			this.vButtonTemplateCreate.TabIndex = 0;
			this.vToolTip.SetToolTip(this.vButtonTemplateCreate, "Crée un nouvel enregistrement");
			this.vButtonTemplateCreate.UseVisualStyleBackColor = true;
			// 
			// vButtonTemplateClose
			// 
			this.vButtonTemplateClose.ButtonTemplate = VButtonTemplateType.Fermer;
			this.vButtonTemplateClose.Location = new System.Drawing.Point(685, 374);
			this.vButtonTemplateClose.Name = "vButtonTemplateClose";
			this.vButtonTemplateClose.TabIndex = 1;
			this.vToolTip.SetToolTip(this.vButtonTemplateClose, "Ferme la fenêtre");
			this.vButtonTemplateClose.UseVisualStyleBackColor = true;
			this.vButtonTemplateClose.Click += new System.EventHandler(this.vButtonTemplateClose_Click);
			// 
			// vButtonTemplateModif
			// 
			this.vButtonTemplateModif.ButtonTemplate = VButtonTemplateType.Modifier;
			this.vButtonTemplateModif.Location = new System.Drawing.Point(84, 302);
			this.vButtonTemplateModif.Name = "vButtonTemplateModif";
			this.vButtonTemplateModif.TabIndex = 2;
			this.vToolTip.SetToolTip(this.vButtonTemplateModif, "Modifie l'enregistrement actuellement sélectionné");
			this.vButtonTemplateModif.UseVisualStyleBackColor = true;
			// 
			// vButtonTemplateDel
			// 
			this.vButtonTemplateDel.ButtonTemplate = VButtonTemplateType.Supprimer;
			this.vButtonTemplateDel.Location = new System.Drawing.Point(165, 302);
			this.vButtonTemplateDel.Name = "vButtonTemplateDel";
			this.vButtonTemplateDel.TabIndex = 3;
			this.vToolTip.SetToolTip(this.vButtonTemplateDel, "Supprime l'enregistrement actuellement sélectionné");
			this.vButtonTemplateDel.UseVisualStyleBackColor = true;
			// 
			// vTabControl1
			// 
			this.vTabControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.vTabControl1.Controls.Add(this.vTabPageCurrent);
			this.vTabControl1.Controls.Add(this.vTabPageClosed);
			this.vTabControl1.Controls.Add(this.vTabPageAll);
			this.vTabControl1.Location = new System.Drawing.Point(12, 12);
			this.vTabControl1.Name = "vTabControl1";
			this.vTabControl1.SelectedIndex = 0;
			this.vTabControl1.Size = new System.Drawing.Size(748, 356);
			this.vTabControl1.TabIndex = 0;
			this.vToolTip.SetToolTip(this.vTabControl1, "");
			this.vTabControl1.SelectedIndexChanged += new System.EventHandler(this.vTabControl1_SelectedIndexChanged);
			// 
			// vTabPageCurrent
			// 
			this.vTabPageCurrent.Controls.Add(this.vButtonSelect);
			this.vTabPageCurrent.Controls.Add(this.browse1);
			this.vTabPageCurrent.Controls.Add(this.vButtonTemplateDel);
			this.vTabPageCurrent.Controls.Add(this.vButtonTemplateCreate);
			this.vTabPageCurrent.Controls.Add(this.vButtonTemplateModif);
			this.vTabPageCurrent.Location = new System.Drawing.Point(4, 22);
			this.vTabPageCurrent.Name = "vTabPageCurrent";
			this.vTabPageCurrent.Size = new System.Drawing.Size(740, 330);
			this.vTabPageCurrent.TabIndex = 1;
			this.vTabPageCurrent.Text = "En cours";
			this.vToolTip.SetToolTip(this.vTabPageCurrent, "");
			// 
			// vButtonSelect
			// 
			this.vButtonSelect.ButtonTemplate = VButtonTemplateType.Selectionner;
			this.vButtonSelect.Location = new System.Drawing.Point(646, 302);
			this.vButtonSelect.Name = "vButtonSelect";
			this.vButtonSelect.TabIndex = 4;
			this.vToolTip.SetToolTip(this.vButtonSelect, "Sélectionne l'élément");
			this.vButtonSelect.UseVisualStyleBackColor = true;
			this.vButtonSelect.Visible = false;
			this.vButtonSelect.Click += new System.EventHandler(this.vButtonSelect_Click);
			// 
			// browse1
			// 
			this.browse1.ActiveGroupeBy = true;
			this.browse1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.browse1.BackColor_ligne1 = System.Drawing.Color.FromArgb(220, 232, 255);
			this.browse1.BackColor_ligne2 = System.Drawing.SystemColors.Window;
			this.browse1.BClone = null;
			this.browse1.BCreer = this.vButtonTemplateCreate;
			this.browse1.BLien = null;
			this.browse1.BModifier = this.vButtonTemplateModif;
			this.browse1.BSelect = null;
			this.browse1.BSupprimer = this.vButtonTemplateDel;
			this.browse1.ColorDisable = System.Drawing.SystemColors.GrayText;
			this.browse1.ColorFondTotal = System.Drawing.SystemColors.Window;
			this.browse1.ColorGrille = System.Drawing.Color.LightGray;
			this.browse1.ColorPreSelectFond = System.Drawing.Color.FromArgb(233, 242, 250);
			this.browse1.ColorSelectContour = System.Drawing.SystemColors.Highlight;
			this.browse1.ColorSelectFond = System.Drawing.Color.FromArgb(189, 219, 248);
			this.browse1.ColorTotal = System.Drawing.SystemColors.WindowText;
			this.browse1.Columns.AddRange(new Listes.BColumnHeader[] {
				this.browseColumnHeaderDate,
				this.browseColumnHeaderLibelle,
				this.browseColumnHeaderState,
				this.browseColumnHeaderType,
				this.browseColumnHeaderStockOrdi,
				this.browseColumnHeaderStockInvent,
				this.browseColumnHeaderDiff,
				this.browseColumnHeaderPStock,
				this.browseColumnHeaderPInventorie,
				this.browseColumnHeaderPDiff});
			this.browse1.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
			this.browse1.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
			this.browse1.GuidBrowse = "{5F4AF794-EDD2-4F7A-99DE-EB2897658766}";
			this.browse1.LinkedTabForms = null;
			this.browse1.Location = new System.Drawing.Point(0, 0);
			this.browse1.Metro = false;
			this.browse1.Name = "browse1";
			this.browse1.SelectNiveauTree = 0;
			this.browse1.Size = new System.Drawing.Size(737, 296);
			this.browse1.SqlAddColSelect = "i.state, UPPER(i.date_derniere_prepa), '0', i.newformat, array_accum(COALESCE(im2.no_magasin , 0))";
			this.browse1.SqlAddTable = "invent AS i LEFT JOIN monnaies AS mon ON (mon.no_monnaies = i.no_monnaies) LEFT JOIN  invmagasin as im2 USING(no_invent)";
			this.browse1.SqlAddWhere = "((select count(*) FROM invmagasin AS im WHERE im.no_invent = i.no_invent ) > 0 or newformat = false)";
			this.browse1.SqlChampDeReference = "i.no_invent";
			this.browse1.SQLLien = "";
			this.browse1.SupportLocalization = false;
			this.browse1.TabIndex = 1;
			this.browse1.TailleHeader = 20;
			this.browse1.Tailleligne = 18;
			this.browse1.TailleSupHeader = 20;
			this.browse1.Text = "browse1";
			this.vToolTip.SetToolTip(this.browse1, "");
			this.browse1.TreeColumn = null;
			this.browse1.TypeFormSaisie = "";
			this.browse1.EventCanModif += new Listes.ListeAvecBouton.EventCanModifEventHandler(this.browse1_EventCanModif);
			this.browse1.EventCreation += new Listes.EventData(this.browse1_EventCreation);
			this.browse1.EventModification += new Listes.EventData(this.browse1_EventModification);
			this.browse1.EventSuppression += new Listes.EventData(this.browse1_EventSuppression);
			this.browse1.SelectedIndexChanged += new Listes.BListView.PSelectedIndexChanged(this.browse1_SelectedIndexChanged);
			// 
			// browseColumnHeaderDate
			// 
			this.browseColumnHeaderDate.AutoGt = true;
			this.browseColumnHeaderDate.ChampSQL = "i.date";
			this.browseColumnHeaderDate.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderDate.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderDate.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderDate.FormatChamp = RepCommon.ColumnCasing.Date;
			this.browseColumnHeaderDate.IconPackImg = null;
			this.browseColumnHeaderDate.ImageIndex = 0;
			this.browseColumnHeaderDate.InfoToolTip = "Date de l'inventaire";
			this.browseColumnHeaderDate.ListView = this.browse1;
			this.browseColumnHeaderDate.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderDate.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderDate.Text = "Date";
			this.browseColumnHeaderDate.Width = 90;
			// 
			// browseColumnHeaderLibelle
			// 
			this.browseColumnHeaderLibelle.AutoGt = true;
			this.browseColumnHeaderLibelle.ChampSQL = "i.libelle";
			this.browseColumnHeaderLibelle.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderLibelle.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderLibelle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderLibelle.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderLibelle.IconPackImg = null;
			this.browseColumnHeaderLibelle.ListView = this.browse1;
			this.browseColumnHeaderLibelle.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderLibelle.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderLibelle.Text = "Libellé de l'inventaire";
			this.browseColumnHeaderLibelle.Width = 200;
			// 
			// browseColumnHeaderState
			// 
			this.browseColumnHeaderState.AutoGt = true;
			this.browseColumnHeaderState.ChampSQL = "i.state, i.percentprepa, UPPER(i.date_derniere_prepa), i.newformat";
			this.browseColumnHeaderState.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderState.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderState.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderState.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderState.FormatChamp = RepCommon.ColumnCasing.ProcStyle;
			this.browseColumnHeaderState.IconPackImg = null;
			this.browseColumnHeaderState.ListView = this.browse1;
			this.browseColumnHeaderState.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderState.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderState.Text = "Statut";
			this.browseColumnHeaderState.Width = 90;
			// 
			// browseColumnHeaderType
			// 
			this.browseColumnHeaderType.AutoGt = true;
			this.browseColumnHeaderType.ChampSQL = "i.priv";
			this.browseColumnHeaderType.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderType.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderType.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderType.FormatChamp = RepCommon.ColumnCasing.ProcStyle;
			this.browseColumnHeaderType.IconPackImg = null;
			this.browseColumnHeaderType.ListView = this.browse1;
			this.browseColumnHeaderType.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderType.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderType.Text = "Type";
			this.browseColumnHeaderType.Width = 90;
			// 
			// browseColumnHeaderStockOrdi
			// 
			this.browseColumnHeaderStockOrdi.AutoGt = true;
			this.browseColumnHeaderStockOrdi.ChampSQL = "i.t_tqsr";
			this.browseColumnHeaderStockOrdi.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderStockOrdi.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderStockOrdi.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderStockOrdi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderStockOrdi.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderStockOrdi.FormatChamp = RepCommon.ColumnCasing.Quantite;
			this.browseColumnHeaderStockOrdi.IconPackImg = null;
			this.browseColumnHeaderStockOrdi.InfoToolTip = "Quantité en stock";
			this.browseColumnHeaderStockOrdi.ListView = this.browse1;
			this.browseColumnHeaderStockOrdi.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderStockOrdi.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderStockOrdi.Text = "Stock";
			this.browseColumnHeaderStockOrdi.Width = 60;
			// 
			// browseColumnHeaderStockInvent
			// 
			this.browseColumnHeaderStockInvent.AutoGt = true;
			this.browseColumnHeaderStockInvent.ChampSQL = "i.t_tqsi";
			this.browseColumnHeaderStockInvent.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderStockInvent.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderStockInvent.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderStockInvent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderStockInvent.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderStockInvent.FormatChamp = RepCommon.ColumnCasing.Quantite;
			this.browseColumnHeaderStockInvent.IconPackImg = null;
			this.browseColumnHeaderStockInvent.InfoToolTip = "Stock inventorié";
			this.browseColumnHeaderStockInvent.ListView = this.browse1;
			this.browseColumnHeaderStockInvent.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderStockInvent.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderStockInvent.Text = "Inventorié";
			this.browseColumnHeaderStockInvent.Width = 60;
			// 
			// browseColumnHeaderDiff
			// 
			this.browseColumnHeaderDiff.AutoGt = true;
			this.browseColumnHeaderDiff.ChampSQL = "i.t_tqsr-i.t_tqsi";
			this.browseColumnHeaderDiff.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderDiff.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderDiff.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderDiff.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderDiff.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderDiff.FormatChamp = RepCommon.ColumnCasing.Quantite;
			this.browseColumnHeaderDiff.IconPackImg = null;
			this.browseColumnHeaderDiff.InfoToolTip = "Différence d'inventaire";
			this.browseColumnHeaderDiff.ListView = this.browse1;
			this.browseColumnHeaderDiff.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderDiff.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderDiff.Text = "Différence";
			this.browseColumnHeaderDiff.Width = 60;
			// 
			// browseColumnHeaderPStock
			// 
			this.browseColumnHeaderPStock.AutoGt = true;
			this.browseColumnHeaderPStock.ChampSQL = "i.t_tpqsr";
			this.browseColumnHeaderPStock.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderPStock.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderPStock.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderPStock.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderPStock.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderPStock.FormatChamp = RepCommon.ColumnCasing.Devise;
			this.browseColumnHeaderPStock.IconPackImg = null;
			this.browseColumnHeaderPStock.InfoToolTip = "Valeur du stock";
			this.browseColumnHeaderPStock.ListView = this.browse1;
			this.browseColumnHeaderPStock.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderPStock.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderPStock.Text = "Valeur Stock";
			this.browseColumnHeaderPStock.Width = 90;
			// 
			// browseColumnHeaderPInventorie
			// 
			this.browseColumnHeaderPInventorie.AutoGt = true;
			this.browseColumnHeaderPInventorie.ChampSQL = "i.t_tpqsi";
			this.browseColumnHeaderPInventorie.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderPInventorie.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderPInventorie.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderPInventorie.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderPInventorie.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderPInventorie.FormatChamp = RepCommon.ColumnCasing.Devise;
			this.browseColumnHeaderPInventorie.IconPackImg = null;
			this.browseColumnHeaderPInventorie.InfoToolTip = "Valeur du stock inventorié";
			this.browseColumnHeaderPInventorie.ListView = this.browse1;
			this.browseColumnHeaderPInventorie.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderPInventorie.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderPInventorie.Text = "Valeur Inventoriée";
			this.browseColumnHeaderPInventorie.Width = 90;
			// 
			// browseColumnHeaderPDiff
			// 
			this.browseColumnHeaderPDiff.AutoGt = true;
			this.browseColumnHeaderPDiff.ChampSQL = "i.t_tpqsr - i.t_tpqsi";
			this.browseColumnHeaderPDiff.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderPDiff.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderPDiff.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderPDiff.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderPDiff.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderPDiff.FormatChamp = RepCommon.ColumnCasing.Devise;
			this.browseColumnHeaderPDiff.IconPackImg = null;
			this.browseColumnHeaderPDiff.InfoToolTip = "Différence en valeur";
			this.browseColumnHeaderPDiff.ListView = this.browse1;
			this.browseColumnHeaderPDiff.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderPDiff.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.browseColumnHeaderPDiff.Text = "Différence en valeur";
			this.browseColumnHeaderPDiff.Width = 90;
			// 
			// vTabPageClosed
			// 
			this.vTabPageClosed.Location = new System.Drawing.Point(4, 22);
			this.vTabPageClosed.Name = "vTabPageClosed";
			this.vTabPageClosed.Size = new System.Drawing.Size(740, 330);
			this.vTabPageClosed.TabIndex = 2;
			this.vTabPageClosed.Text = "Clôturés";
			this.vToolTip.SetToolTip(this.vTabPageClosed, "");
			// 
			// vTabPageAll
			// 
			this.vTabPageAll.Location = new System.Drawing.Point(4, 22);
			this.vTabPageAll.Name = "vTabPageAll";
			this.vTabPageAll.Size = new System.Drawing.Size(740, 330);
			this.vTabPageAll.TabIndex = 3;
			this.vTabPageAll.Text = "Tous";
			this.vToolTip.SetToolTip(this.vTabPageAll, "");
			// 
			// ListeInventaires
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(772, 409);
			this.Controls.Add(this.vButtonTemplateClose);
			this.Controls.Add(this.vTabControl1);
			this.Name = "ListeInventaires";
			this.Text = "Liste des Inventaires";
			this.vToolTip.SetToolTip(this, "");
			this.vTabControl1.ResumeLayout(false);
			this.vTabPageCurrent.ResumeLayout(false);
			this.ResumeLayout(false);
		}

	}
}
