/*
 * Runs the edit screen for one stock inventory. The top browse lists the inventory's models, and
 * the selected model drives a photo slideshow and two direct-entry grids. listeSaisieDirecte1
 * edits counted quantities (QSI) and listeSaisieDirecte2 edits adjustments (QSA). Grid 1 saves by
 * sending per-store replication jobs that write barcode lines into an entinvbar record, which
 * LookOrCreateFichierInventaire finds or creates; grid 2 saves through
 * Inventaire.AjustementAutomatique. Side buttons open dialogs for preparation, barcode entry,
 * automatic adjustment, markdowns, closing, reports and moving or cancelling barcode entries, and
 * most handlers refresh the stats browse and grids when a dialog returns. The grids and dialogs
 * share the Inventaire field and the _UserIndexChange flag, and the form must be built with the
 * MetierInventaire constructor so the SQL filters get the inventory number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using AvForm;
using AvSaisie.Lieur;
using Browse;
using DesignProgress;
using ExtractionWindow;
using static Filters.Extractor.Filters;
using LectureCodeBarres;
using Listes;
using LoadResources;
using MReportDesigner.UI.Manager;
using NetworkLayer.Comm;
using Parametre;
using RepClient;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepGestionSQL;
using SaisieCodeBarres.Inventaire;
using SqlPhotosCollection;
using SqlPhotosCollection.MiniPhoto;
using TemplateObjet;
using VegaControl;
using VegaControl.Templates;
using norteRo;
using norteRo.QueVeuxTu;
using norteRo.Utilitaire.Inventaires;
using LienSGBDM;
using logger;

namespace Inventaires
{
	/// <summary>
	/// Implements IFormLier. All state lives in the Inventaire field, the two grids and the
	/// _UserIndexChange flag, so the handlers below depend on each other only through these.
	/// </summary>
	class SaisieInventaire : VForm, IFormLier
	{
		const int _FichierCodeBarreMaxDetParInstructions = 50;

		/// <summary>
		/// The inventory being edited. vButtonAjust_Click and vButtonCloture_Click replace it with
		/// a freshly loaded instance, so handlers read it at call time rather than keeping their
		/// own copy.
		/// </summary>
		public MetierInventaire Inventaire;
		private GenericLieurFiche _GenericLieurFiche;
		private System.ComponentModel.IContainer components;
		private VButtonTemplate vButtonTemplateClose;
		private VSplitContainer vSplitContainer1;
		private VTabControl vTabControl2;
		private VTabPage vTabPageStats;
		private VTabPage vTabPageSaisie;
		private Browse.Browse browseListArticle;
		private Browse.Browse browseStatsPerMag;
		private VButton vButtonPrepa;
		private VButton vButtonSaisie;
		private VButton vButtonAjust;
		private BrowseColumnHeader bModele;
		private BrowseColumnHeader bRfs;
		private BrowseColumnHeader bMarque;
		private BrowseColumnHeader bModLib;
		private BrowseColumnHeader bCritLib;
		private BrowseColumnHeader bCollect;
		private BrowseColumnHeader bSaison;
		private BrowseColumnHeader bDateLiv;
		private BrowseColumnHeader bCategorie1;
		private BrowseColumnHeader bCategorie2;
		private BrowseColumnHeader bCategorie3;
		private BrowseColumnHeader bCategorie4;
		private VSplitContainer vSplitContainer3;
		private DiaporamaModele diaporamaModele1;
		private string _MonnaieDefaut = "";
		private BrowseColumnHeader browseColumnHeaderMagasin;
		private BrowseColumnHeader browseColumnHeaderSociete;
		private BrowseColumnHeader browseColumnHeaderStock;
		private BrowseColumnHeader browseColumnHeaderInvent;
		private BrowseColumnHeader browseColumnHeaderDiff;
		private BrowseColumnHeader browseColumnHeaderPStock;
		private BrowseColumnHeader browseColumnHeaderPInvent;
		private BrowseColumnHeader browseColumnHeaderPDiff;
		private VButton vButtonDecote;
		private VButton vButtonCloture;
		private BrowseColumnHeader browseColumnHeaderDecote;
		private BStyle bStyle1;
		private BStyle bStyle2;
		private BStyle bStyle3;
		private VContextMenu vContextMenuSaisie;
		private VMenuItem menuItem1;
		private VMenuItem menuItem2;
		/// <summary>
		/// Is false only between a NavNext/NavPrevious handler moving the article selection and
		/// browseListArticle_SelectedIndexChanged consuming it. That handler passes
		/// !_UserIndexChange to the grids and then sets the flag back to true.
		/// </summary>
		private bool _UserIndexChange = true;
		private VTabPage vTabPageAjust;
		private ListeSaisieDirecte listeSaisieDirecte1;
		private ListeSaisieDirecte listeSaisieDirecte2;
		private ControlCode controlCode1;
		private LienSGBDM.UIs.FileSchema fcode;
		private BrowseColumnHeader bTransit;
		private BrowseColumnHeader bCodeRef;
		private VButton vAide;
		private VPanel vPanel1;
		private VSeparator vSeparator2;
		private VSeparator vSeparator1;
		private VSeparator vSeparator4;
		private VSeparator vSeparator3;
		private VButton vDif;
		private VSeparator vSeparator5;
		private VButton vInvV;
		private VButton vDemI;
		private VButton vButton2;
		private VButton vButton1;
		private VSeparator vSeparator6;

		#region Init et load de la page

		/// <summary>
		/// Designer-level setup shared by both constructors, which chain to it with this(). It
		/// builds the controls, forces column formats, hides valuation columns without the
		/// reporting right, and hooks closing and tree-row construction.
		/// </summary>
		public SaisieInventaire()
		{
			InitializeComponent();

			// The string arguments passed to ForceFormat are the table aliases the browses' SQL
			// uses (_view_critere for the article list, mag for the store stats). They must stay
			// in step with SqlAddTable and the ChampSQL values.
			AutoFormat.ForceFormat(bRfs, FormatHeaderType.ProductRfs, "");
			AutoFormat.ForceFormat(bSaison, FormatHeaderType.ProductSaison, "");
			AutoFormat.ForceFormat(bCategorie1, FormatHeaderType.ProductCategorie1, "");
			AutoFormat.ForceFormat(bCategorie2, FormatHeaderType.ProductCategorie2, "");
			AutoFormat.ForceFormat(bCategorie3, FormatHeaderType.ProductCategorie3, "");
			AutoFormat.ForceFormat(bCategorie4, FormatHeaderType.ProductCategorie4, "");
			AutoFormat.ForceFormat(bModLib, FormatHeaderType.ModeleLib, "");
			AutoFormat.ForceFormat(bCritLib, FormatHeaderType.CritereLib, "");
			AutoFormat.ForceFormat(bCollect, FormatHeaderType.CollectionLib, "");
			AutoFormat.ForceFormat(bMarque, FormatHeaderType.MarqueName, "");
			AutoFormat.ForceFormat(bModele, FormatHeaderType.ModeleRef, "_view_critere");
			AutoFormat.ForceFormat(bCodeRef, FormatHeaderType.ArticleCode, "_view_critere", "_view_critere");

			AutoFormat.ForceFormat(browseColumnHeaderMagasin, FormatHeaderType.MagCode, "mag");
			AutoFormat.ForceFormat(browseColumnHeaderPStock, FormatHeaderType.MonnaieCode, "mag");
			AutoFormat.ForceFormat(browseColumnHeaderPInvent, FormatHeaderType.MonnaieCode, "mag");
			AutoFormat.ForceFormat(browseColumnHeaderPDiff, FormatHeaderType.MonnaieCode, "mag");

			// The three hidden columns are the value columns, whose ChampSQL multiplies quantities
			// by ia.pamp. Users without the Reporting_GTS right still see the plain quantity
			// columns.
			if (!SGBDM.Replicateur.CurrentRights.ContainsAll(IOLicence.CSTRights.Reporting_GTS))
			{
				browseColumnHeaderPStock.NonVisible = true;
				browseColumnHeaderPInvent.NonVisible = true;
				browseColumnHeaderPDiff.NonVisible = true;
			}

			_GenericLieurFiche = new GenericLieurFiche(browseListArticle);

			this.Closing += new System.ComponentModel.CancelEventHandler(SaisieInventaire_Closing);
			_MonnaieDefaut = Parametre.CurrentUser.Params.LocalComportement.MonnaieDefaut;
			// Both OrderDefault slots get the same column layout string, so either slot opens with
			// identical ordering.
			browseListArticle.OrderDefault[0] = "16;0;90;0;5;90;-1;6;90;-1;7;0;-1;8;0;-1;9;90;-1;10;90;-1;11;100;-1;12;100;-1;13;80;-1;14;50;-1;15;90;-1;1;0;-1;2;0;0;3;0;-1;4;0;-1;";
			browseListArticle.OrderDefault[1] = "16;0;90;0;5;90;-1;6;90;-1;7;0;-1;8;0;-1;9;90;-1;10;90;-1;11;100;-1;12;100;-1;13;80;-1;14;50;-1;15;90;-1;1;0;-1;2;0;0;3;0;-1;4;0;-1;";
			// Each grid gets its own row builder because the inventory grid shows two child rows
			// per store and the adjustment grid shows five.
			listeSaisieDirecte1.ConstructMagLine += new BrowseMem<MetierInventaire.SaisieDirecteEnteteInfos>.TAppelLigneParLigneArbre(listeSaisieDirecte1_ConstructMagLine);
			listeSaisieDirecte2.ConstructMagLine += new BrowseMem<MetierInventaire.SaisieDirecteEnteteInfos>.TAppelLigneParLigneArbre(listeSaisieDirecte2_ConstructMagLine);
		}

		/// <summary>
		/// Each grid is asked about independently, and answering No simply drops its pending edits.
		/// The handler never sets e.Cancel, so the form closes whatever the answers are.
		/// </summary>
		private void SaisieInventaire_Closing(object sender, CancelEventArgs e)
		{
			if (listeSaisieDirecte1.NeedSaving())
			{
				if (MessageBox.Show(LoadPack.Translate("Vous avez saisi des données d'inventaire pour cette référence, souhaitez-vous les sauvegarder ?"), LoadPack.Translate("Attention !"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					listeSaisieDirecte1.Sauve();
				}
			}
			if (listeSaisieDirecte2.NeedSaving())
			{
				if (MessageBox.Show(LoadPack.Translate("Vous avez saisi des données d'ajustement pour cette référence, souhaitez-vous les sauvegarder ?"), LoadPack.Translate("Attention !"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					listeSaisieDirecte2.Sauve();
				}
			}
		}

		/// <summary>
		/// This is the constructor to use. The designer leaves a literal {0} in both SqlAddWhere
		/// templates, and the string.Format calls below fill it with the inventory number. Without
		/// this constructor the browses would filter on the placeholder text.
		/// </summary>
		public SaisieInventaire(MetierInventaire Inventaire)
			: this()
		{
			this.Inventaire = Inventaire;
			listeSaisieDirecte1.Inventaire = this.Inventaire;
			listeSaisieDirecte2.Inventaire = this.Inventaire;
			// Only grid 2 is switched to load adjustment data. The designer leaves LoadAjust false
			// for both grids, and this line is what makes listeSaisieDirecte2 the adjustment grid.
			listeSaisieDirecte2.LoadAjust = true;
			browseListArticle.SqlAddWhere = string.Format(browseListArticle.SqlAddWhere, this.Inventaire.GetInventNoInvent());
			browseStatsPerMag.SqlAddWhere = string.Format(browseStatsPerMag.SqlAddWhere, this.Inventaire.GetInventNoInvent());
			Text = LoadPack.StringFormat("Modification de l'inventaire «{0}»", Inventaire.GetInventLibelle());
			// A closed inventory loses the entry tab and the action buttons. The Informations and
			// Ajustements tabs stay visible, and the report and barcode-transfer buttons stay
			// enabled.
			if (Inventaire.GetInventState() == InventaireStates.EnCloture)
			{
				vButtonAjust.Enabled = false;
				vButtonCloture.Enabled = false;
				vButtonPrepa.Enabled = false;
				vButtonSaisie.Enabled = false;
				vTabControl2.TabPages.Remove(vTabPageSaisie);
			}

			// A read-only profile keeps the entry button and tabs but loses the four buttons that
			// change the inventory's lifecycle or valuations.
			if (SGBDM.Replicateur.CurrentUser.ProfilToken == IOLicence.TokenKind.Lecture)
			{
				vButtonPrepa.Enabled = false;
				vButtonAjust.Enabled = false;
				vButtonDecote.Enabled = false;
				vButtonCloture.Enabled = false;
			}
		}

		private void vButtonTemplateClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		#endregion Init et load de la page

		#region Saisie Stats

		/// <summary>
		/// Passed as the completion callback of listeSaisieDirecte2.Sauve, so the inventory grid
		/// reloads only after the adjustment save has finished. The argument is ignored.
		/// </summary>
		private void reloadListeSaisie(object argNull)
		{
			listeSaisieDirecte1.Reload();
		}

		/// <summary>
		/// Mirror of reloadListeSaisie. It reloads the adjustment grid after the inventory grid's
		/// save completes.
		/// </summary>
		private void reloadListeAjust(object argNull)
		{
			listeSaisieDirecte2.Reload();
		}

		/// <summary>
		/// Selecting the Informations tab regenerates the stats browse. Entering one grid's tab
		/// while the other grid has unsaved edits asks about saving them. Yes saves the other grid
		/// and reloads the target grid in the save callback; No reloads the target at once and
		/// leaves the other grid's edits pending. If nothing is pending, the target grid is not
		/// reloaded at all.
		/// </summary>
		private void vTabControl2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (vTabControl2.SelectedTab == vTabPageStats)
			{
				browseStatsPerMag.GeneListe();
			}
			else
			{
				string NoCritBase = listeSaisieDirecte1.NoCritmod;
				if (vTabControl2.SelectedTab == vTabPageAjust && listeSaisieDirecte1.NeedSaving())
				{
					if (MessageBox.Show(LoadPack.Translate("Vous avez saisi des données d'inventaire pour cette référence, souhaitez-vous les sauvegarder ?"), LoadPack.Translate("Attention !"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						listeSaisieDirecte1.Sauve(reloadListeAjust, null);
					}
					else
					{
						listeSaisieDirecte2.Reload();
					}
				}
				else
					if (vTabControl2.SelectedTab == vTabPageSaisie && listeSaisieDirecte2.NeedSaving())
				{
					if (MessageBox.Show(LoadPack.Translate("Vous avez saisi des données d'ajustement pour cette référence, souhaitez-vous les sauvegarder ?"), LoadPack.Translate("Attention !"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						listeSaisieDirecte2.Sauve(reloadListeSaisie, null);
					}
					else
					{
						listeSaisieDirecte1.Reload();
					}
				}
			}
		}

		/// <summary>
		/// Runs whenever the model selection changes. For each grid, unsaved edits are either saved
		/// before loading the new model (SauveAndLoad) or dropped (ChangeCritmod). The second
		/// argument is true only when the move came from a grid's NavNext/NavPrevious.
		/// </summary>
		private void browseListArticle_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (browseListArticle.SelectValide())
			{
				// The reference value is the browse's SqlChampDeReference,
				// _view_critere.no_critmod, as text. Both grids and the slideshow are keyed on it.
				string NoCritmodRef = browseListArticle.GetChampDeReference(browseListArticle.Selected).ToString();

				if (listeSaisieDirecte1.NeedSaving())
				{
					if (MessageBox.Show(LoadPack.Translate("Vous avez saisi des données d'inventaire pour cette référence, souhaitez-vous les sauvegarder ?"), LoadPack.Translate("Attention !"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						listeSaisieDirecte1.SauveAndLoad(NoCritmodRef, !_UserIndexChange);
					}
					else
					{
						listeSaisieDirecte1.ChangeCritmod(NoCritmodRef, !_UserIndexChange);
					}
				}
				else
				{
					listeSaisieDirecte1.ChangeCritmod(NoCritmodRef, !_UserIndexChange);
				}

				if (listeSaisieDirecte2.NeedSaving())
				{
					if (MessageBox.Show(LoadPack.Translate("Vous avez saisi des données d'ajustement pour cette référence, souhaitez-vous les sauvegarder ?"), LoadPack.Translate("Attention !"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						listeSaisieDirecte2.SauveAndLoad(NoCritmodRef, !_UserIndexChange);
					}
					else
					{
						listeSaisieDirecte2.ChangeCritmod(NoCritmodRef, !_UserIndexChange);
					}
				}
				else
				{
					listeSaisieDirecte2.ChangeCritmod(NoCritmodRef, !_UserIndexChange);
				}

				// Convert.ToString turns a null or DBNull custom value into an empty string, so a
				// model with no slideshow number falls back to 0 before Convert.ToInt64.
				string Nodiaporama = Convert.ToString(browseListArticle.GetCustomData(browseListArticle.Selected, 0));
				if (Nodiaporama == "" || Nodiaporama == null)
				{
					Nodiaporama = "0";
				}
				diaporamaModele1.SetNoDiaporama(Convert.ToInt64(Nodiaporama));
				diaporamaModele1.SetCritmodReference(NoCritmodRef);

			}
			// The flag is reset even when SelectValide fails, so a navigation that lands on an
			// invalid row does not mark the next user click as navigation.
			_UserIndexChange = true;
		}

		#endregion Saisie Stats

		#region Actions sur le Menu

		/// <summary>
		/// The Saisie button only pops up its two-item menu at its own top-left corner. The real
		/// actions are SaisieCB and MaJDiff.
		/// </summary>
		private void vButtonSaisie_Click(object sender, System.EventArgs e)
		{
			vContextMenuSaisie.Show((VButton)sender, new Point(0, 0));
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			MaJDiff();
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			SaisieCB();
		}

		#endregion Actions sur le Menu

		#region Cloture et Control de l'inventaire

		/// <summary>
		/// Closing requires an adjustment movement number. When it is missing, the user is told,
		/// the automatic-adjustment dialog opens, and on its return the stats and grids are
		/// refreshed and the inventory is reloaded in the background. The user is then asked again
		/// before cloture if the movement number is still missing. With a movement number already
		/// present, cloture starts directly.
		/// </summary>
		private void vButtonCloture_Click(object sender, EventArgs e)
		{
			if (Inventaire.GetInventNoEntMvt() == null)
			{
				MessageBox.Show(FindForm(), LoadPack.Translate("L'inventaire n'est pas ajusté.\nFaites le maintenant !"), LoadPack.Translate("Vous êtes sûr ?"), MessageBoxButtons.OK, MessageBoxIcon.Question);
				AjustementsAuto AjustDialog = new AjustementsAuto();
				AjustDialog.Inventaire = Inventaire;
				AjustDialog.ApresParentReactive += delegate(object sender2, EventArgs ee)
				{
					browseStatsPerMag.GeneListe();
					listeSaisieDirecte1.ChangeCritmod(listeSaisieDirecte1.NoCritmod, false);
					listeSaisieDirecte2.ChangeCritmod(listeSaisieDirecte2.NoCritmod, false);
					MetierInventaire invent = null;
					// The inventory number is read on the UI thread before SGBDM.Action, so the
					// background delegate works on a plain long and not on the Inventaire field it
					// is about to replace.
					long NoInvent = Inventaire.GetInventNoInvent().Value;
					SGBDM.Action(FindForm(),
						delegate(ContexteFrontEnd c)
						{
							invent = MetierInventaire.LoadInvent(c, NoInvent.ToString());
							// LoadCompatibleInventaire is needed because cloture and other
							// handlers use Inventaire.CompatibleInventaire (HaveBeenModified,
							// Preparation).
							invent.LoadCompatibleInventaire(c);
						},
						delegate(Traitment t)
						{
							Inventaire = invent;
							if (Inventaire.GetInventNoEntMvt() == null)
							{
								if (MessageBox.Show(FindForm(), LoadPack.Translate("L'inventaire n'est toujours pas ajusté.\nÊtes-vous sûr de vouloir le clôturer ?"), LoadPack.Translate("Vous êtes sûr ?"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
								{
									return;
								}
							}
							cloture();
						}
					);
				};
				AjustDialog.ShowOwned(this);
			}
			else
			{
				cloture();
			}
		}

		/// <summary>
		/// Confirms through AlertMessage, then in the background sets the state to EnCloture and
		/// saves. Only the success delegate sets DialogResult.OK, flags CompatibleInventaire as
		/// modified and closes the form. The error delegate logs the exception and returns true,
		/// and the form stays open.
		/// </summary>
		private void cloture()
		{
			AlertMessage alm = new AlertMessage();
			alm.ApresParentReactive += delegate(object sender2, EventArgs e2)
			{
				if (alm.DialogResult == DialogResult.OK)
				{
					SGBDM.Action(FindForm(),
						delegate(ContexteFrontEnd c)
						{
							// The state is changed on the in-memory object before Sauvegarde runs,
							// so a failed save leaves this instance marked EnCloture even though
							// the form stays open.
							Inventaire.SetInventState(InventaireStates.EnCloture);
							Inventaire.Sauvegarde(c);
						},
						delegate(Traitment t)
						{
							DialogResult = DialogResult.OK;
							Inventaire.CompatibleInventaire.HaveBeenModified = true;
							Close();
						},
						delegate(Traitment t, Exception Error)
						{
							ULog.AppLog.Error(Error);
							return true;
						}
					);
				}
			};
			alm.ShowOwned(FindForm());
		}

		/// <summary>
		/// The preparation dialog works on CompatibleInventaire. When it returns,
		/// prepa_ApresParentReactive closes this form whatever the dialog's result, so the
		/// inventory must be reopened to see the prepared data.
		/// </summary>
		private void vButtonPrepa_Click(object sender, EventArgs e)
		{
			Preparation Prepa = new Preparation(Inventaire.CompatibleInventaire);
			Prepa.ApresParentReactive += new EventHandler(prepa_ApresParentReactive);
			Prepa.Owner = this;
			Prepa.ShowOwned();
		}

		private void prepa_ApresParentReactive(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Markdowns only affect the stats browse (its Décôte column averages ia.decote), so only
		/// that browse is regenerated when the dialog returns.
		/// </summary>
		private void vButtonDecote_Click(object sender, EventArgs e)
		{
			SaisieDecote decoteWin = new SaisieDecote(Inventaire);
			decoteWin.Owner = this;
			decoteWin.ApresParentReactive += new EventHandler(decoteWin_ApresParentReactive);
			decoteWin.ShowOwned();
		}

		private void decoteWin_ApresParentReactive(object sender, EventArgs e)
		{
			browseStatsPerMag.GeneListe();
		}

		#endregion Cloture et Control de l'inventaire

		/// <summary>
		/// First step of barcode entry. It asks for a store, then askmag_ApresParentReactive starts
		/// a Traitment that finds or creates the store's entinvbar.
		/// rechercheFichSaisie_TraitmentComplete then opens the barcode form, and
		/// saisieCBInventaire_ApresParentReactive applies the scans through MAJInventaire.
		/// </summary>
		private void SaisieCB()
		{
			AskMagasin askmag = new AskMagasin();
			askmag.ApresParentReactive += new EventHandler(askmag_ApresParentReactive);
			askmag.Owner = this;
			askmag.ShowOwned();
		}

		/// <summary>
		/// Only an OK answer continues. DatasInv carries the store, the inventory number and the
		/// label into the Traitment through ContextData.
		/// </summary>
		private void askmag_ApresParentReactive(object sender, System.EventArgs e)
		{
			if (((AskMagasin)sender).DialogResult == DialogResult.OK)
			{
				DatasInv threadDatas = new DatasInv();
				threadDatas.No_Magasin = ((AskMagasin)sender).No_Magasin;
				threadDatas.No_Inventaire = Inventaire.GetInventNoInvent().ToString();
				threadDatas.Libelle = Inventaire.GetInventLibelle();
				Traitment trait = new Traitment();
				trait.Title = LoadPack.Translate("Création du fichier de code barres");
				trait.ContextData = threadDatas;
				trait.TraitmentProc += new Traitment.TraitmentEventHandler(rechercheFichSaisie_TraitmentProc);
				trait.TraitmentComplete += new Traitment.TraitmentCompleteEventHandler(rechercheFichSaisie_TraitmentComplete);
				trait.BeginExecute(this);
			}
		}

		/// <summary>
		/// The barcode form opens only on success. On error nothing happens here and
		/// ExceptionHandled is left as received, so reporting is up to Traitment.
		/// </summary>
		private void rechercheFichSaisie_TraitmentComplete(Traitment Source, Exception Error, ref bool ExceptionHandled)
		{
			DatasInv threadData = (DatasInv)Source.ContextReturnData;
			if (Error == null)
			{
				global::SaisieCodeBarres.Inventaire.SaisieInventaire SaisieCB = new global::SaisieCodeBarres.Inventaire.SaisieInventaire(threadData);
				SaisieCB.Owner = this;
				SaisieCB.ApresParentReactive += new System.EventHandler(saisieCBInventaire_ApresParentReactive);
				SaisieCB.ShowOwned();
			}
		}

		/// <summary>
		/// Runs when the barcode entry form returns. MAJInventaire is started on that form's
		/// NoEntInvBar, and maj_TraitmentCompleteEventHandler refreshes the views when it
		/// completes.
		/// </summary>
		private void saisieCBInventaire_ApresParentReactive(object sender, EventArgs e)
		{
			SaisieCodeBarres.MajBar.MAJInventaire majInventaire =
				new SaisieCodeBarres.MajBar.MAJInventaire();
			majInventaire.TraitmentCompleteEventHandler += new Traitment.TraitmentCompleteEventHandler(maj_TraitmentCompleteEventHandler);
			majInventaire.Run(this.FindForm(), ((global::SaisieCodeBarres.Inventaire.SaisieInventaire)sender).NoEntInvBar);
		}

		/// <summary>
		/// Refreshes the stats and both grids after MAJInventaire, with or without an error. Grid 1
		/// reloads with true and grid 2 with false, and both use grid 1's current model.
		/// </summary>
		private void maj_TraitmentCompleteEventHandler(Traitment Source, Exception Error, ref bool ExceptionHandled)
		{
			browseStatsPerMag.GeneListe();
			listeSaisieDirecte1.ChangeCritmod(listeSaisieDirecte1.NoCritmod, true);
			listeSaisieDirecte2.ChangeCritmod(listeSaisieDirecte1.NoCritmod, false);
		}

		/// <summary>
		/// Procedure of the Traitment started in askmag_ApresParentReactive. It stores the
		/// entinvbar number in ThreadData.Reference and hands the same object back through
		/// ContextReturnData for the completion handler.
		/// </summary>
		private void rechercheFichSaisie_TraitmentProc(Traitment Source, ProgressStats Stats)
		{
			DatasInv ThreadData = (DatasInv)Source.ContextData;
			ThreadData.Reference = LookOrCreateFichierInventaire(Source, ThreadData.No_Inventaire, ThreadData.Libelle, Convert.ToInt64(ThreadData.No_Magasin));
			Source.ContextReturnData = ThreadData;
		}

		/// <summary>
		/// The label becomes "s:" plus its lowercase first 125 characters. For example "Printemps"
		/// becomes "s:printemps", and a 200-character label becomes "s:" plus 125 characters.
		/// Because the same key is rebuilt on every call, barcode entry and direct-entry saves for
		/// one inventory and store reuse one entinvbar record.
		/// </summary>
		private string LookOrCreateFichierInventaire(ProgressTraitment OperationTraitment, string No_Invent, string LibelleInvent, Nullable<long> No_Magasin)
		{
			LibelleInvent = "s:" + LibelleInvent.ToLower().Substring(0, Math.Min(125/*Libelle tt275s_fichierbarre */, LibelleInvent.Length));
			{
				// The label is passed through StringSQL.AddSlash before being embedded in the
				// quoted literal. ORDER BY date DESC makes the single row kept by
				// directReader_DatasTraitment the most recent matching record.
				SQLDirectReader sdr = new SQLDirectReader(SGBDM.ListeConnexions, String.Format("SELECT no_entinvbar FROM entinvbar WHERE no_invent = '{0}' AND no_magasin = '{1}' AND libelle = '{2}'  ORDER BY date DESC", No_Invent, No_Magasin, StringSQL.AddSlash(LibelleInvent.ToLower())));
				sdr.DatasTraitment += new SQLDirectReader.DataTraitmentEventHandler(directReader_DatasTraitment);
				sdr.Execute(OperationTraitment);
				if (sdr.ContextReturnData == null)
				{
					// With no match, an EntInvBar is created through an Admin replication job for
					// that store at user priority. A non-OK answer throws RepException, so a
					// failed creation never returns a number.
					RepJob job = new RepJob(GestionBase.Add.EntInvBar(LibelleInvent.ToLower(), No_Invent, No_Magasin == null ? null : No_Magasin.ToString(), DateTime.Now, "", 0));
					job.Priority = RepCommon.Constantes.RepPriorities.User;
					job.No_Magasins = new string[] { No_Magasin == null ? null : No_Magasin.ToString() };
					job.JobType = Constantes.JobTypes.Admin;
					RepMessage rep = SGBDM.SendToReplicateur(OperationTraitment, job);
					if (rep.AnswerCode != Constantes.JobAnswers.JobExcuteOk)
						throw new RepException(rep);
					// On success the new internal number comes back inside the reply's StrErr XML,
					// read as a NoReturns list and looked up under "entinvbar".
					return SerializableXml<NoReturns>.LoadFromXML(rep.StrErr).ReturnNo_Interne("entinvbar");
				}
				return (string)sdr.ContextReturnData;
			}
		}

		/// <summary>
		/// Clears ContextReturnData first, so an empty result leaves null and sends
		/// LookOrCreateFichierInventaire down the creation branch. Only column 0 of the first row
		/// is kept; the break stops the loop after one row.
		/// </summary>
		private void directReader_DatasTraitment(SQLDirectReader Reader, SQLReaderResult SqlDataResult)
		{
			Reader.ContextReturnData = null;
			while (SqlDataResult.DataReader.Read())
			{
				// CancelCheck lets a user cancel of the surrounding Traitment interrupt the read.
				Reader.CancelCheck();
				Reader.ContextReturnData = SqlDataResult.DataReader.GetString(0);
				break;
			}
		}

		/// <summary>
		/// The deferred-update route: lists this inventory's barcode sessions with a selection
		/// button. On return, stats and both grids are refreshed as after MAJInventaire.
		/// </summary>
		private void MaJDiff()
		{
			SaisieCodeBarres.ListeSaisieInv listeinv = new SaisieCodeBarres.ListeSaisieInv();
			listeinv.NoInvent = Inventaire.GetInventNoInvent().ToString();
			listeinv.InvSelectionButton = true;
			listeinv.Owner = this;
			listeinv.ApresParentReactive += new System.EventHandler(listeInv_ApresParentReactive);
			listeinv.ShowOwned();
		}

		private void listeInv_ApresParentReactive(object sender, System.EventArgs e)
		{
			browseStatsPerMag.GeneListe();
			listeSaisieDirecte1.ChangeCritmod(listeSaisieDirecte1.NoCritmod, true);
			listeSaisieDirecte2.ChangeCritmod(listeSaisieDirecte1.NoCritmod, false);
		}

		#region Editions

		/// <summary>
		/// Builds a report filter that excludes every inventory and then includes this one.
		/// Quarantined data follows the default rule. The XML is passed to each ReportBuilder
		/// below.
		/// </summary>
		private string GetFilterForThisInvent()
		{
			FrontEndFilterComponent fcTmp = new FrontEndFilterComponent();
			fcTmp.FilterQuery("FROM invent");
			fcTmp.ExcludeAll("Invent");
			fcTmp.Include("Invent", Inventaire.GetInventNoInvent().ToString());
			fcTmp.IncludeQuarantineDatas = QuarantineState.Default;
			fcTmp.Invalidate();
			return fcTmp.XMLFilter;
		}

		/// <summary>
		/// The inventory label is added on a new line under the report's own title, so the three
		/// reports name the inventory they were filtered on.
		/// </summary>
		private void rb_AfterFirstReportLoad(ReportBuilder.AfterFirstReportLoadEventArgs e)
		{
			e.Report.Parametres.Title.Append("\n" + Inventaire.GetInventLibelle());
		}

		/// <summary>
		/// Dessine les cellules des fiches de réassortdans la grille de la grille de l'inventaire
		/// </summary>
		private void listeSaisieDirecte1_ConstructMagLine(BrowseMem<MetierInventaire.SaisieDirecteEnteteInfos> BrowseMem, List<MetierInventaire.SaisieDirecteEnteteInfos> Liste, MetierInventaire.SaisieDirecteEnteteInfos DonneeDansListe, BListViewItem Ligne, BListViewItemCollection Items)
		{
			// Runs for each store line of grid 1 and adds two child rows under it, stock (QSR)
			// then counted (QSI). Column 0 holds labels, column 1 row totals, and from column 2
			// each column whose Tag holds a size position gets a cell. The row marked Tag = true,
			// ligneInvent, is the second child, the same number the designer sets as EditableLine
			// for this grid.
			MetierInventaire.SaisiesDirectes infosMag = BrowseMem.Tag as MetierInventaire.SaisiesDirectes;
			if (infosMag == null)
				return;

			int nbrCol = Ligne.data.Length;
			BListViewItem ligneStock = new BListViewItem(nbrCol);
			BListViewItem ligneInvent = new BListViewItem(nbrCol);

			// Colonne du magasin //
			Ligne.data[0].donnee = DonneeDansListe.Nom_Magasin;
			ligneStock.data[0].donnee = LoadPack.Translate("Quantité en stock");
			ligneStock.data[0].Apparence = 3;
			ligneInvent.data[0].donnee = LoadPack.Translate("Quantité inventoriée");
			ligneStock.data[1].Apparence = 3;
			ligneInvent.data[1].Apparence = 2;
			ligneInvent.Tag = true;

			//Ajoute les cellules des articles
			int l = 0, k = 0;
			for (int i1 = 2; i1 < BrowseMem.Columns.Count; i1++)
			{
				if (BrowseMem.Columns[i1].Tag != null)
				{
					int No_CollMod = (int)BrowseMem.Columns[i1].Tag;
					MetierInventaire.SaisieDirecteInfos infos = null;

					// Saved data for the position is used first. Otherwise, if the store has a
					// barcode for that position, a zeroed entry is built so the cell can still be
					// edited. That entry lives only in the cell Tag and is not added to
					// DonneeDansListe.Datas. Positions without a barcode show 0 with a null Tag.
					if (DonneeDansListe.Datas.ContainsKey(No_CollMod))
					{
						infos = DonneeDansListe.Datas[No_CollMod];
					}
					else
					if (infosMag.CodesBarres.ContainsKey(No_CollMod))
					{
						infos = new MetierInventaire.SaisieDirecteInfos(DonneeDansListe);
						infos.Code_barres = infosMag.CodesBarres[No_CollMod];
						infos.No_Article = null;
						infos.No_Magasin = DonneeDansListe.No_Magasin;
						infos.PositionGrilleTaille = No_CollMod;
						infos.QSI = 0;
						infos.QSR = 0;
					}
					ligneStock.data[i1].Apparence = 4;

					if (infos != null)
					{
						ligneInvent.data[i1].donnee = infos.QSI;
						ligneStock.data[i1].donnee = infos.QSR;
						k += infos.QSI;
						l += infos.QSR;
						ligneInvent.data[i1].Tag = infos;
					}
					else
					{
						ligneInvent.data[i1].donnee = 0;
						ligneStock.data[i1].donnee = 0;
						ligneInvent.data[i1].Tag = null;
					}
				}
			}
			// The totals are sums over the shown positions. For example, counts 2, 0 and 3 give 5
			// in column 1 of the counted row.
			ligneStock.data[1].donnee = l;
			ligneInvent.data[1].donnee = k;
			Items.AddTree(ligneStock, Ligne);
			Items.AddTree(ligneInvent, Ligne);
		}

		/// <summary>
		/// The editor opens on the current QSI, so an edit starts from the last value typed or
		/// loaded.
		/// </summary>
		private void listeSaisieDirecte1_SelectToEdit(ListeSaisieDirecte Liste, ListeSaisieDirecte.SelectToEditEventArgs Args)
		{
			Args.ProposeValue = Args.Infos.QSI;
		}

		/// <summary>
		/// Negative counts are refused and QSI keeps its previous value. Zero is accepted. Only a
		/// valid edit changes QSI, which AvantSauvegarde then compares with QSOI.
		/// </summary>
		private void listeSaisieDirecte1_ValideEdit(ListeSaisieDirecte Liste, ListeSaisieDirecte.ValideEditEventArgs Args)
		{
			if (Args.Value < 0)
			{
				Args.Valid = false;
				return;
			}
			else
			{
				Args.Valid = true;
				Args.Infos.QSI = Args.Value;
			}
		}

		/// <summary>
		/// Only entries whose QSI differs from QSOI are sent. Each sends an InvCode line with the
		/// delta QSI − QSOI: QSOI 3 and QSI 5 gives +2, QSI 1 gives −2. noentinvbars caches the
		/// entinvbar per store, so LookOrCreateFichierInventaire runs once per store per save. Maj
		/// groups the lines into one replication job per store.
		/// </summary>
		private void listeSaisieDirecte1_Sauvegarde(ListeSaisieDirecte List, ListeSaisieDirecte.SauvegardeEventArgs Args)
		{
			Dictionary<Nullable<long>, string> noentinvbars = new Dictionary<long?, string>();
			Dictionary<Nullable<long>, Instructions> Maj = new Dictionary<long?, Instructions>();

			foreach (MetierInventaire.SaisieDirecteInfos infos in Args.Saisies)
			{
				if (infos.QSI != infos.QSOI)
				{
					if (!noentinvbars.ContainsKey(infos.No_Magasin))
					{
						noentinvbars.Add(infos.No_Magasin, LookOrCreateFichierInventaire(Args.SavingTraitment, Inventaire.GetInventNoInvent().ToString(), Inventaire.GetInventLibelle(), infos.No_Magasin));
					}
					if (!Maj.ContainsKey(infos.No_Magasin))
					{
						Maj.Add(infos.No_Magasin, new Instructions());
					}
					Maj[infos.No_Magasin].Add(GestionBase.Add.InvCode(infos.Code_barres, infos.QSI - infos.QSOI, noentinvbars[infos.No_Magasin]));
				}
			}

			foreach (KeyValuePair<Nullable<long>, Instructions> item in Maj)
			{
				if (item.Value.Count > 0)
				{
					RepJob job = new RepJob(item.Value);
					job.Priority = RepCommon.Constantes.RepPriorities.User;
					job.No_Magasins = new string[] { item.Key.HasValue ? item.Key.Value.ToString() : null };
					job.JobType = Constantes.JobTypes.Admin;
					// Any non-OK answer throws RepException, which stops the save before QSOI is
					// updated and before the MAJINVBAR requests below are sent.
					RepMessage rep = SGBDM.SendToReplicateur(Args.SavingTraitment, job);
					if (rep.AnswerCode != Constantes.JobAnswers.JobExcuteOk)
						throw new RepException(rep);
				}
			}

			// Once every job has succeeded, QSOI is aligned with QSI for all entries, so a later
			// AvantSauvegarde sees nothing pending.
			foreach (MetierInventaire.SaisieDirecteInfos infos in Args.Saisies)
			{
				infos.QSOI = infos.QSI;
			}

			foreach (string NoEntInvBar in noentinvbars.Values)
			{
				// After the lines are written, one MAJINVBAR request per touched entinvbar is sent
				// as a TRAITMENT query. A non-OK answer throws in the same way as the jobs.
				RepMessage rep = SGBDM.Replicateur.Send(Args.SavingTraitment, VNWPacket.BuildQuery("TRAITMENT", "MAJINVBAR " + NoEntInvBar + " OFF NUR"));
				if (rep.AnswerCode != Constantes.JobAnswers.JobExcuteOk)
					throw new RepException(rep);
			}
			Inventaire.CompatibleInventaire.HaveBeenModified = true;
		}

		/// <summary>
		/// Marks grid 1 as needing a save as soon as one entry has QSI different from QSOI.
		/// NeedSaving and the prompts elsewhere depend on this.
		/// </summary>
		private void listeSaisieDirecte1_AvantSauvegarde(ListeSaisieDirecte List, ListeSaisieDirecte.AvantSauvegardeEventArgs Args)
		{
			foreach (MetierInventaire.SaisieDirecteInfos infos in Args.Saisies)
			{
				if (infos.QSI != infos.QSOI)
				{
					Args.NeedSaving = true;
					break;
				}
			}
		}

		/// <summary>
		/// Moves the article list forward with wrap-around: with 5 rows, Selected 4 goes to 0. The
		/// flag is cleared first so the resulting SelectedIndexChanged knows the move came from the
		/// grid.
		/// </summary>
		private void listeSaisieDirecte1_NavNext(object sender, System.EventArgs e)
		{
			_UserIndexChange = false;
			if (browseListArticle.Selected < browseListArticle.Items.Count - 1)
			{
				browseListArticle.Selected++;
			}
			else
			{
				browseListArticle.Selected = 0;
			}
		}

		/// <summary>
		/// Moves backward with wrap-around: Selected 0 goes to Items.Count − 1.
		/// </summary>
		private void listeSaisieDirecte1_NavPrevious(object sender, System.EventArgs e)
		{
			_UserIndexChange = false;
			if (browseListArticle.Selected > 0)
			{
				browseListArticle.Selected--;
			}
			else
			{
				browseListArticle.Selected = browseListArticle.Items.Count - 1;
			}
		}

		/// <summary>
		/// Same dirty test as for grid 1, but comparing QSA with its last saved value QSOA.
		/// </summary>
		private void listeSaisieDirecte2_AvantSauvegarde(ListeSaisieDirecte List, ListeSaisieDirecte.AvantSauvegardeEventArgs Args)
		{
			foreach (MetierInventaire.SaisieDirecteInfos infos in Args.Saisies)
			{
				if (infos.QSA != infos.QSOA)
				{
					Args.NeedSaving = true;
					break;
				}
			}
		}

		/// <summary>
		/// Same wrap-around as listeSaisieDirecte1_NavNext. Both grids move the one shared article
		/// list, which then reloads both grids.
		/// </summary>
		private void listeSaisieDirecte2_NavNext(object sender, System.EventArgs e)
		{
			_UserIndexChange = false;
			if (browseListArticle.Selected < browseListArticle.Items.Count - 1)
			{
				browseListArticle.Selected++;
			}
			else
			{
				browseListArticle.Selected = 0;
			}
		}

		/// <summary>
		/// Same wrap-around as listeSaisieDirecte1_NavPrevious.
		/// </summary>
		private void listeSaisieDirecte2_NavPrevious(object sender, System.EventArgs e)
		{
			_UserIndexChange = false;
			if (browseListArticle.Selected > 0)
			{
				browseListArticle.Selected--;
			}
			else
			{
				browseListArticle.Selected = browseListArticle.Items.Count - 1;
			}
		}

		/// <summary>
		/// Dessine les cellules des fiches de réassortdans la grille de la grille de l'inventaire
		/// </summary>
		private void listeSaisieDirecte2_ConstructMagLine(BrowseMem<MetierInventaire.SaisieDirecteEnteteInfos> BrowseMem, List<MetierInventaire.SaisieDirecteEnteteInfos> Liste, MetierInventaire.SaisieDirecteEnteteInfos DonneeDansListe, BListViewItem Ligne, BListViewItemCollection Items)
		{
			MetierInventaire.SaisiesDirectes infosMag = BrowseMem.Tag as MetierInventaire.SaisiesDirectes;
			if (infosMag == null)
				return;


			int nbrCol = Ligne.data.Length;
			BListViewItem ligneStock = new BListViewItem(nbrCol);
			BListViewItem ligneStockActuel = new BListViewItem(nbrCol);
			BListViewItem ligneInvent = new BListViewItem(nbrCol);
			BListViewItem ligneAjust = new BListViewItem(nbrCol);
			BListViewItem ligneDif = new BListViewItem(nbrCol);

			// Colonne du magasin //
			Ligne.data[0].donnee = DonneeDansListe.Nom_Magasin;
			ligneStock.data[0].donnee = LoadPack.StringFormat("En stock au {0}", Inventaire.GetInventDate().ToShortDateString());
			ligneStock.data[0].Apparence = 3;
			ligneStockActuel.data[0].donnee = LoadPack.Translate("En stock actuellement");
			ligneStockActuel.data[0].Apparence = 3;
			ligneInvent.data[0].donnee = LoadPack.Translate("Quantité inventoriée");
			ligneStock.data[1].Apparence = 3;
			ligneInvent.data[1].Apparence = 2;
			ligneAjust.data[0].donnee = LoadPack.Translate("Ajustement");
			ligneAjust.data[0].Apparence = 3;
			ligneAjust.data[1].Apparence = 3;
			ligneAjust.Tag = true;
			ligneDif.data[0].donnee = LoadPack.Translate("Différence");
			ligneDif.data[0].Apparence = 3;
			ligneDif.data[1].Apparence = 3;

			//Ajoute les cellules des articles
			int l = 0, k = 0, m = 0, n = 0, o = 0;
			for (int i1 = 2; i1 < BrowseMem.Columns.Count; i1++)
			{
				if (BrowseMem.Columns[i1].Tag != null)
				{
					int No_CollMod = (int)BrowseMem.Columns[i1].Tag;
					MetierInventaire.SaisieDirecteInfos infos = null;

					if (DonneeDansListe.Datas.ContainsKey(No_CollMod))
					{
						infos = DonneeDansListe.Datas[No_CollMod];
					}
					else
					if (infosMag.CodesBarres.ContainsKey(No_CollMod))
					{
						// A barcode-only position gets zeroed QSI, QSR and QSA. QSB and
						// CurrentStock are not set here and keep whatever the SaisieDirecteInfos
						// constructor gives them.
						infos = new MetierInventaire.SaisieDirecteInfos(DonneeDansListe);
						infos.Code_barres = infosMag.CodesBarres[No_CollMod];
						infos.No_Article = null;
						infos.No_Magasin = DonneeDansListe.No_Magasin;
						infos.PositionGrilleTaille = No_CollMod;
						infos.QSI = 0;
						infos.QSR = 0;
						infos.QSA = 0;
					}
					ligneStock.data[i1].Apparence = 4;

					if (infos != null)
					{
						// Difference = QSB − QSI + QSA. For example, QSB 10, QSI 7 and QSA −3 give
						// 0, while QSA 0 leaves 3. listeSaisieDirecte2_ValideEdit recomputes it
						// the same way after each edit.
						int Dif = infos.QSB - infos.QSI + infos.QSA;

						ligneStockActuel.data[i1].donnee = infos.CurrentStock;
						ligneInvent.data[i1].donnee = infos.QSI;
						ligneStock.data[i1].donnee = infos.QSB;
						ligneAjust.data[i1].donnee = infos.QSA;
						ligneDif.data[i1].donnee = Dif;

						l += infos.CurrentStock;
						k += infos.QSI;
						m += infos.QSB;
						n += infos.QSA;
						o += Dif;

						ligneAjust.data[i1].Tag = infos;
					}
					else
					{
						// For positions without data, the adjustment and difference cells get no
						// value, only a null Tag on the adjustment row.
						ligneInvent.data[i1].donnee = 0;
						ligneStock.data[i1].donnee = 0;
						ligneStockActuel.data[i1].donnee = 0;
						ligneAjust.data[i1].Tag = null;
					}
				}
			}
			ligneStock.data[1].donnee = m;
			ligneInvent.data[1].donnee = k;
			ligneAjust.data[1].donnee = n;
			ligneDif.data[1].donnee = o;
			ligneStockActuel.data[1].donnee = l;
			Items.AddTree(ligneStockActuel, Ligne);
			Items.AddTree(ligneStock, Ligne);
			Items.AddTree(ligneInvent, Ligne);
			Items.AddTree(ligneAjust, Ligne);
			Items.AddTree(ligneDif, Ligne);
		}

		/// <summary>
		/// An adjustment that would make the difference negative is replaced by the last saved
		/// value QSOA instead of being refused; Valid is always true. For example, QSB 2, QSI 5 and
		/// a new value 1 give −2, so QSA reverts to QSOA.
		/// </summary>
		private void listeSaisieDirecte2_ValideEdit(ListeSaisieDirecte Liste, ListeSaisieDirecte.ValideEditEventArgs Args)
		{
			if (Args.Infos.QSB - Args.Infos.QSI + Args.Value < 0)
			{
				Args.Value = Args.Infos.QSOA;
			}
			Args.Valid = true;
			Args.Infos.QSA = Args.Value;

			// Affichage du total pour l'edition //
			int y = 0;
			// Items[x − 1] is the edited adjustment row and Items[x] the row right after it, which
			// ConstructMagLine2 adds as the difference row. Changing the child row order there
			// breaks this refresh.
			int x = Args.IndexLigne + 1;
			for (int i1 = 2; i1 < Args.TreeViewList.Columns.Count; i1++)
			{
				if (Args.TreeViewList.Items[x - 1].data[i1].Tag != null)
				{
					MetierInventaire.SaisieDirecteInfos infos = (MetierInventaire.SaisieDirecteInfos)Args.TreeViewList.Items[x - 1].data[i1].Tag;
					int Dif = infos.QSB - infos.QSI + infos.QSA;
					Args.TreeViewList.Items[x].data[i1].donnee = Dif;
					y += Dif;

				}
			}
			Args.TreeViewList.Items[x].data[1].donnee = y;
		}

		/// <summary>
		/// The editor opens on the current QSA.
		/// </summary>
		private void listeSaisieDirecte2_SelectToEdit(ListeSaisieDirecte Liste, ListeSaisieDirecte.SelectToEditEventArgs Args)
		{
			Args.ProposeValue = Args.Infos.QSA;
		}

		/// <summary>
		/// Grid 2 saves through Inventaire.AjustementAutomatique on a context built from the saving
		/// Traitment, keyed by the grid's NoCritmod. Convert.ToInt64 needs that value to be
		/// numeric.
		/// </summary>
		private void listeSaisieDirecte2_Sauvegarde(ListeSaisieDirecte List, ListeSaisieDirecte.SauvegardeEventArgs Args)
		{
			ContexteFrontEnd Connexion = new ContexteFrontEnd(Args.SavingTraitment);
			List<MetierInventaire.SaisieDirecteInfos> Saisies = new List<MetierInventaire.SaisieDirecteInfos>();
			Saisies.AddRange(Args.Saisies);
			Inventaire.AjustementAutomatique(Connexion, Convert.ToInt64(List.NoCritmod), Saisies);

			// Runs only if AjustementAutomatique returned without throwing. It aligns QSOA with
			// QSA so AvantSauvegarde reports nothing pending.
			foreach (MetierInventaire.SaisieDirecteInfos infos in Args.Saisies)
			{
				infos.QSOA = infos.QSA;
			}
		}

		/// <summary>
		/// After automatic adjustment, the views are refreshed and the inventory is reloaded in the
		/// background. Later reads, such as the GetInventNoEntMvt test in vButtonCloture_Click,
		/// then use the reloaded object.
		/// </summary>
		private void vButtonAjust_Click(object sender, EventArgs e)
		{
			AjustementsAuto AjustDialog = new AjustementsAuto();
			AjustDialog.Inventaire = Inventaire;
			AjustDialog.ApresParentReactive += delegate(object sender2, EventArgs ee)
			{
				browseStatsPerMag.GeneListe();
				listeSaisieDirecte1.ChangeCritmod(listeSaisieDirecte1.NoCritmod, false);
				listeSaisieDirecte2.ChangeCritmod(listeSaisieDirecte2.NoCritmod, false);
				MetierInventaire invent = null;
				long NoInvent = Inventaire.GetInventNoInvent().Value;
				SGBDM.Action(FindForm(),
					delegate(ContexteFrontEnd c)
					{
						invent = MetierInventaire.LoadInvent(c, NoInvent.ToString());
						invent.LoadCompatibleInventaire(c);
					},
					delegate(Traitment t)
					{
						Inventaire = invent;
					}
				);
			};
			AjustDialog.ShowOwned(this);
		}

		/// <summary>
		/// A barcode search result selects its model in the list. If the model is not among the
		/// loaded rows (index &lt; 0), the filter is reset and the list is regenerated around that
		/// model; otherwise the existing row is selected and focused.
		/// </summary>
		private void controlCode1_EvRechercheTerminee(object sender, EventArgsSelect e)
		{
			RetourArticle Art = (RetourArticle)e.Parametre;
			int Index = browseListArticle.IndexReference(Art.No_CritMod.ToString());
			if (Index < 0)
			{
				browseListArticle.CurrentFilter.ResetFilter();
				browseListArticle.UpdateForFilter();
				browseListArticle.ActiveFocus = true;
				browseListArticle.GeneListe(Art.No_CritMod);
			}
			else
			{
				browseListArticle.Selected = Index;
				browseListArticle.Focus();
			}
		}

		#endregion Editions

		public void SelectModele(string No_CritMod)
		{
		}

		/// <summary>
		/// Opens the documentation page through Process.Start, which hands the address to the
		/// system's default handler.
		/// </summary>
		private void vAide_Click(object sender, EventArgs e)
		{
			Process.Start("https://docs.example/doc-polaris/" + "NF14915_%E2%80%94_Inventaire");
		}

		/// <summary>
		/// The three report buttons differ only in the report identifier. Each uses the filter for
		/// this inventory and appends its label to the title.
		/// </summary>
		private void vDif_Click(object sender, EventArgs e)
		{
			ReportBuilder Rb = new ReportBuilder("{f5dda2eb-b5fc-4101-8da8-3014c64bc354}", GetFilterForThisInvent(), true);
			Rb.AfterFirstReportLoad += new ReportBuilder.AfterFirstReportLoadEventHandler(rb_AfterFirstReportLoad);
			Rb.ShowOwned(this);
		}

		private void vInvV_Click(object sender, EventArgs e)
		{
			ReportBuilder Rb = new ReportBuilder("{b57326c2-a3bd-4dfc-a9f4-8c4b1e4b9669}", GetFilterForThisInvent(), true);
			Rb.AfterFirstReportLoad += new ReportBuilder.AfterFirstReportLoadEventHandler(rb_AfterFirstReportLoad);
			Rb.ShowOwned(this);
		}

		private void vDemI_Click(object sender, EventArgs e)
		{
			ReportBuilder Rb = new ReportBuilder("{9e4934ac-45ce-416c-a397-17a617181e48}", GetFilterForThisInvent(), true);
			Rb.AfterFirstReportLoad += new ReportBuilder.AfterFirstReportLoadEventHandler(rb_AfterFirstReportLoad);
			Rb.ShowOwned(this);
		}

		/// <summary>
		/// ListBon is built with 1 here and 2 in vButton2_Click, with this inventory's number. On
		/// OK, MoveEntInvBar runs in the background on the chosen NoEntInvBars. Neither grid nor
		/// the stats browse is refreshed afterwards.
		/// </summary>
		private void vButton1_Click(object sender, EventArgs e)
		{
			ListBon listb = new ListBon(1, Inventaire.GetInventNoInvent().Value);
			listb.ApresParentReactive += delegate(object sender2, EventArgs e2)
			{
				if (listb.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					SGBDM.Action(FindForm(),
						delegate(ContexteFrontEnd c)
						{
							MetierInventaire.MoveEntInvBar(c, Inventaire.GetInventNoInvent().Value, listb.NoEntInvBars);
						},
						delegate(Traitment t)
						{
							MessageBox.Show(FindForm(), "Traitement terminé");
						}
					);
				}
			};
			listb.ShowOwned(FindForm());
		}

		/// <summary>
		/// Same flow as vButton1_Click but with ListBon mode 2 and AnnuleEntInvBar on the selected
		/// entinvbar records.
		/// </summary>
		private void vButton2_Click(object sender, EventArgs e)
		{
			ListBon listb = new ListBon(2, Inventaire.GetInventNoInvent().Value);
			listb.ApresParentReactive += delegate(object sender2, EventArgs e2)
			{
				if (listb.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					SGBDM.Action(FindForm(),
						delegate(ContexteFrontEnd c)
						{
							MetierInventaire.AnnuleEntInvBar(c, Inventaire.GetInventNoInvent().Value, listb.NoEntInvBars);
						},
						delegate(Traitment t)
						{
							MessageBox.Show(FindForm(), "Traitement terminé");
						}
					);
				}
			};
			listb.ShowOwned(FindForm());
		}

		/// <summary>
		/// Disposes the designer's component container, which holds fcode, before the base form's
		/// own disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaisieInventaire));
			this.bStyle1 = new BStyle();
			this.bStyle2 = new BStyle();
			this.bStyle3 = new BStyle();
			this.vButtonTemplateClose = new VButtonTemplate();
			this.vSplitContainer1 = new VSplitContainer();
			this.vSplitContainer3 = new VSplitContainer();
			this.diaporamaModele1 = new DiaporamaModele();
			this.browseListArticle = new Browse.Browse();
			this.browseStatsPerMag = new Browse.Browse();
			this.browseColumnHeaderMagasin = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderSociete = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderStock = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderInvent = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderDiff = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderPStock = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderPInvent = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderPDiff = new Browse.BrowseColumnHeader();
			this.browseColumnHeaderDecote = new Browse.BrowseColumnHeader();
			this.bTransit = new Browse.BrowseColumnHeader();
			this.bModele = new Browse.BrowseColumnHeader();
			this.bRfs = new Browse.BrowseColumnHeader();
			this.bCategorie1 = new Browse.BrowseColumnHeader();
			this.bCategorie2 = new Browse.BrowseColumnHeader();
			this.bCategorie3 = new Browse.BrowseColumnHeader();
			this.bCategorie4 = new Browse.BrowseColumnHeader();
			this.bMarque = new Browse.BrowseColumnHeader();
			this.bModLib = new Browse.BrowseColumnHeader();
			this.bCritLib = new Browse.BrowseColumnHeader();
			this.bCollect = new Browse.BrowseColumnHeader();
			this.bSaison = new Browse.BrowseColumnHeader();
			this.bDateLiv = new Browse.BrowseColumnHeader();
			this.bCodeRef = new Browse.BrowseColumnHeader();
			this.vTabControl2 = new VTabControl();
			this.vTabPageStats = new VTabPage();
			this.vTabPageSaisie = new VTabPage();
			this.listeSaisieDirecte1 = new ListeSaisieDirecte();
			this.vTabPageAjust = new VTabPage();
			this.listeSaisieDirecte2 = new ListeSaisieDirecte();
			this.controlCode1 = new LectureCodeBarres.ControlCode();
			this.fcode = new LienSGBDM.UIs.FileSchema(this.components);
			this.vButtonPrepa = new VButton();
			this.vButtonSaisie = new VButton();
			this.vButtonAjust = new VButton();
			this.vButtonDecote = new VButton();
			this.vButtonCloture = new VButton();
			this.vContextMenuSaisie = new VegaControl.VContextMenu();
			this.menuItem1 = new VMenuItem();
			this.menuItem2 = new VMenuItem();
			this.vAide = new VButton();
			this.vPanel1 = new VPanel();
			this.vButton2 = new VButton();
			this.vButton1 = new VButton();
			this.vSeparator6 = new VSeparator();
			this.vSeparator5 = new VSeparator();
			this.vDemI = new VButton();
			this.vInvV = new VButton();
			this.vSeparator2 = new VSeparator();
			this.vSeparator1 = new VSeparator();
			this.vDif = new VButton();
			this.vSeparator4 = new VSeparator();
			this.vSeparator3 = new VSeparator();
			((System.ComponentModel.ISupportInitialize)(this.vSplitContainer1)).BeginInit();
			this.vSplitContainer1.Panel1.SuspendLayout();
			this.vSplitContainer1.Panel2.SuspendLayout();
			this.vSplitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.vSplitContainer3)).BeginInit();
			this.vSplitContainer3.Panel1.SuspendLayout();
			this.vSplitContainer3.Panel2.SuspendLayout();
			this.vSplitContainer3.SuspendLayout();
			this.vTabControl2.SuspendLayout();
			this.vTabPageStats.SuspendLayout();
			this.vTabPageSaisie.SuspendLayout();
			this.vTabPageAjust.SuspendLayout();
			this.vPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// bStyle1
			// 
			this.bStyle1.BackColor = System.Drawing.Color.White;
			this.bStyle1.CadreColor = System.Drawing.Color.Black;
			this.bStyle1.EcritureStyleDefaut = false;
			this.bStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bStyle1.IconPackImg = null;
			this.bStyle1.IconSize = 32;
			this.bStyle1.SelectBackColor = System.Drawing.SystemColors.Highlight;
			this.bStyle1.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bStyle1.SelectForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// bStyle2
			// 
			this.bStyle2.BackColor = System.Drawing.Color.White;
			this.bStyle2.CadreColor = System.Drawing.Color.Black;
			this.bStyle2.EcritureStyleDefaut = false;
			this.bStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bStyle2.IconPackImg = null;
			this.bStyle2.IconSize = 32;
			this.bStyle2.SelectBackColor = System.Drawing.SystemColors.Highlight;
			this.bStyle2.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bStyle2.SelectForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// bStyle3
			// 
			this.bStyle3.BackColor = System.Drawing.Color.White;
			this.bStyle3.CadreColor = System.Drawing.Color.Black;
			this.bStyle3.EcritureStyleDefaut = false;
			this.bStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bStyle3.IconPackImg = null;
			this.bStyle3.IconSize = 32;
			this.bStyle3.SelectBackColor = System.Drawing.SystemColors.Highlight;
			this.bStyle3.SelectFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bStyle3.SelectForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// vButtonTemplateClose
			// 
			this.vButtonTemplateClose.ButtonTemplate = VegaControl.Templates.VButtonTemplateType.AnnulerFermer;
			this.vButtonTemplateClose.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.vButtonTemplateClose.Location = new System.Drawing.Point(0, 486);
			this.vButtonTemplateClose.Name = "vButtonTemplateClose";
			this.vButtonTemplateClose.TabIndex = 6;
			this.vToolTip.SetToolTip(this.vButtonTemplateClose, "Ferme la fenêtre");
			this.vButtonTemplateClose.UseVisualStyleBackColor = true;
			this.vButtonTemplateClose.Click += new System.EventHandler(this.vButtonTemplateClose_Click);
			// 
			// vSplitContainer1
			// 
			this.vSplitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.vSplitContainer1.BackColor = System.Drawing.SystemColors.Control;
			this.vSplitContainer1.Location = new System.Drawing.Point(168, 5);
			this.vSplitContainer1.Name = "vSplitContainer1";
			this.vSplitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// vSplitContainer1.Panel1
			// 
			this.vSplitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.vSplitContainer1.Panel1.Controls.Add(this.vSplitContainer3);
			this.vToolTip.SetToolTip(this.vSplitContainer1.Panel1, "");
			// 
			// vSplitContainer1.Panel2
			// 
			this.vSplitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.vSplitContainer1.Panel2.Controls.Add(this.vTabControl2);
			this.vToolTip.SetToolTip(this.vSplitContainer1.Panel2, "");
			this.vSplitContainer1.Size = new System.Drawing.Size(619, 503);
			this.vSplitContainer1.SplitterDistance = 247;
			this.vSplitContainer1.TabIndex = 1;
			this.vSplitContainer1.TabStop = false;
			this.vToolTip.SetToolTip(this.vSplitContainer1, "");
			// 
			// vSplitContainer3
			// 
			this.vSplitContainer3.BackColor = System.Drawing.SystemColors.Control;
			this.vSplitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vSplitContainer3.Location = new System.Drawing.Point(0, 0);
			this.vSplitContainer3.Name = "vSplitContainer3";
			// 
			// vSplitContainer3.Panel1
			// 
			this.vSplitContainer3.Panel1.BackColor = System.Drawing.SystemColors.Control;
			this.vSplitContainer3.Panel1.Controls.Add(this.diaporamaModele1);
			this.vToolTip.SetToolTip(this.vSplitContainer3.Panel1, "");
			// 
			// vSplitContainer3.Panel2
			// 
			this.vSplitContainer3.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.vSplitContainer3.Panel2.Controls.Add(this.browseListArticle);
			this.vToolTip.SetToolTip(this.vSplitContainer3.Panel2, "");
			this.vSplitContainer3.Size = new System.Drawing.Size(619, 247);
			this.vSplitContainer3.SplitterDistance = 155;
			this.vSplitContainer3.TabIndex = 1;
			this.vSplitContainer3.TabStop = false;
			this.vToolTip.SetToolTip(this.vSplitContainer3, "");
			// 
			// diaporamaModele1
			// 
			this.diaporamaModele1.AllowDrop = true;
			this.diaporamaModele1.BackColor = System.Drawing.SystemColors.Window;
			this.diaporamaModele1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.diaporamaModele1.Location = new System.Drawing.Point(0, 0);
			this.diaporamaModele1.Modifiable = SqlPhotosCollection.DiaporamaModifiableState.True;
			this.diaporamaModele1.Name = "diaporamaModele1";
			this.diaporamaModele1.PhotosSizeMax = 0;
			this.diaporamaModele1.RepPriorities = RepCommon.Constantes.RepPriorities.Normal;
			this.diaporamaModele1.Size = new System.Drawing.Size(155, 247);
			this.diaporamaModele1.SlideTime = 2000;
			this.diaporamaModele1.TabIndex = 0;
			this.diaporamaModele1.TitleDiaporamaByDefault = "Diaporama";
			this.vToolTip.SetToolTip(this.diaporamaModele1, "");
			// 
			// browseListArticle
			// 
			this.browseListArticle.AutorisationDeModification = false;
			this.browseListArticle.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
			this.browseListArticle.BackColor_ligne2 = System.Drawing.SystemColors.Window;
			this.browseListArticle.BClone = null;
			this.browseListArticle.BCreer = null;
			this.browseListArticle.BLien = this.browseStatsPerMag;
			this.browseListArticle.BModifier = null;
			this.browseListArticle.BSelect = null;
			this.browseListArticle.BSupprimer = null;
			this.browseListArticle.ColorDisable = System.Drawing.SystemColors.GrayText;
			this.browseListArticle.ColorFondTotal = System.Drawing.Color.Wheat;
			this.browseListArticle.ColorGrille = System.Drawing.Color.LightGray;
			this.browseListArticle.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(238)))), ((int)(((byte)(249)))));
			this.browseListArticle.ColorSelectContour = System.Drawing.SystemColors.Highlight;
			this.browseListArticle.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(208)))), ((int)(((byte)(246)))));
			this.browseListArticle.ColorTotal = System.Drawing.SystemColors.WindowText;
			this.browseListArticle.Columns.AddRange(new Listes.BColumnHeader[] {
            this.bModele,
            this.bRfs,
            this.bCategorie1,
            this.bCategorie2,
            this.bCategorie3,
            this.bCategorie4,
            this.bMarque,
            this.bModLib,
            this.bCritLib,
            this.bCollect,
            this.bSaison,
            this.bDateLiv,
            this.bCodeRef});
			this.browseListArticle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.browseListArticle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseListArticle.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
			this.browseListArticle.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
			this.browseListArticle.GuidBrowse = "{FADB0CD6-2BFF-4308-89CD-2800B2E983A3}";
			this.browseListArticle.LinkedTabForms = null;
			this.browseListArticle.Location = new System.Drawing.Point(0, 0);
			this.browseListArticle.Metro = false;
			this.browseListArticle.MultiSelect = true;
			this.browseListArticle.Name = "browseListArticle";
			this.browseListArticle.SelectNiveauTree = 0;
			this.browseListArticle.Size = new System.Drawing.Size(460, 247);
			this.browseListArticle.SqlAddColSelect = "no_sequencephoto";
			this.browseListArticle.SqlAddTable = "_view_critere LEFT JOIN InvnewCritmod AS i ON (i.no_critmod = _view_critere.no_cri" +
    "tmod)";
			this.browseListArticle.SqlAddWhere = "i.no_invent = \'{0}\'";
			this.browseListArticle.SqlChampDeReference = "_view_critere.no_critmod";
			this.browseListArticle.SQLLien = "art.no_critmod";
			this.browseListArticle.SqlLimite = 10;
			this.browseListArticle.SupportLocalization = false;
			this.browseListArticle.TabIndex = 0;
			this.browseListArticle.TailleHeader = 20;
			this.browseListArticle.Tailleligne = 18;
			this.browseListArticle.TailleSupHeader = 20;
			this.browseListArticle.Text = "Liste des modèles de l\'inventaire";
			this.vToolTip.SetToolTip(this.browseListArticle, "");
			this.browseListArticle.TreeColumn = null;
			this.browseListArticle.TypeFormSaisie = "";
			this.browseListArticle.SelectedIndexChanged += new Listes.BListView.PSelectedIndexChanged(this.browseListArticle_SelectedIndexChanged);
			// 
			// browseStatsPerMag
			// 
			this.browseStatsPerMag.ActiveGroupeBy = true;
			this.browseStatsPerMag.ActiveLecture = false;
			this.browseStatsPerMag.BackColor_ligne1 = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(232)))), ((int)(((byte)(255)))));
			this.browseStatsPerMag.BackColor_ligne2 = System.Drawing.SystemColors.Window;
			this.browseStatsPerMag.BClone = null;
			this.browseStatsPerMag.BCreer = null;
			this.browseStatsPerMag.BLien = null;
			this.browseStatsPerMag.BModifier = null;
			this.browseStatsPerMag.BSelect = null;
			this.browseStatsPerMag.BSupprimer = null;
			this.browseStatsPerMag.ColorDisable = System.Drawing.SystemColors.GrayText;
			this.browseStatsPerMag.ColorFondTotal = System.Drawing.SystemColors.Window;
			this.browseStatsPerMag.ColorGrille = System.Drawing.Color.LightGray;
			this.browseStatsPerMag.ColorPreSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(238)))), ((int)(((byte)(249)))));
			this.browseStatsPerMag.ColorSelectContour = System.Drawing.SystemColors.Highlight;
			this.browseStatsPerMag.ColorSelectFond = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(208)))), ((int)(((byte)(246)))));
			this.browseStatsPerMag.ColorTotal = System.Drawing.SystemColors.WindowText;
			this.browseStatsPerMag.Columns.AddRange(new Listes.BColumnHeader[] {
            this.browseColumnHeaderMagasin,
            this.browseColumnHeaderSociete,
            this.browseColumnHeaderStock,
            this.browseColumnHeaderInvent,
            this.browseColumnHeaderDiff,
            this.browseColumnHeaderPStock,
            this.browseColumnHeaderPInvent,
            this.browseColumnHeaderPDiff,
            this.browseColumnHeaderDecote,
            this.bTransit});
			this.browseStatsPerMag.Dock = System.Windows.Forms.DockStyle.Fill;
			this.browseStatsPerMag.FenetrePop = false;
			this.browseStatsPerMag.ForeColor_ligne1 = System.Drawing.SystemColors.WindowText;
			this.browseStatsPerMag.ForeColor_ligne2 = System.Drawing.SystemColors.WindowText;
			this.browseStatsPerMag.GuidBrowse = "{4BDBD3FE-87AD-4FBC-9D95-B571DE0EF1D3}";
			this.browseStatsPerMag.LinkedTabForms = null;
			this.browseStatsPerMag.Location = new System.Drawing.Point(0, 0);
			this.browseStatsPerMag.Metro = false;
			this.browseStatsPerMag.Name = "browseStatsPerMag";
			this.browseStatsPerMag.SelectNiveauTree = 0;
			this.browseStatsPerMag.Size = new System.Drawing.Size(611, 226);
			this.browseStatsPerMag.SqlAddTable = resources.GetString("browseStatsPerMag.SqlAddTable");
			this.browseStatsPerMag.SqlAddWhere = "(im.no_invent = \'{0}\'  OR im.no_invent IS NULL) AND (im2.no_invent = \'{0}\')  ";
			this.browseStatsPerMag.SqlChampDeReference = "art.no_magasin";
			this.browseStatsPerMag.SQLLien = "";
			this.browseStatsPerMag.SupportLocalization = false;
			this.browseStatsPerMag.TabIndex = 0;
			this.browseStatsPerMag.TailleHeader = 20;
			this.browseStatsPerMag.Tailleligne = 18;
			this.browseStatsPerMag.TailleSupHeader = 20;
			this.browseStatsPerMag.Text = "Statistique pour le critère sélectionné";
			this.vToolTip.SetToolTip(this.browseStatsPerMag, "");
			this.browseStatsPerMag.TreeColumn = null;
			this.browseStatsPerMag.TypeFormSaisie = "";
			// 
			// browseColumnHeaderMagasin
			// 
			this.browseColumnHeaderMagasin.AutoGt = true;
			this.browseColumnHeaderMagasin.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderMagasin.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderMagasin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderMagasin.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderMagasin.IconPackImg = null;
			this.browseColumnHeaderMagasin.ImageIndex = 0;
			this.browseColumnHeaderMagasin.ListView = this.browseStatsPerMag;
			this.browseColumnHeaderMagasin.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderMagasin.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderMagasin.Text = "Magasin";
			this.browseColumnHeaderMagasin.Width = 120;
			// 
			// browseColumnHeaderSociete
			// 
			this.browseColumnHeaderSociete.AutoGt = true;
			this.browseColumnHeaderSociete.ChampSQL = "mag.t_nomsociete";
			this.browseColumnHeaderSociete.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderSociete.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderSociete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderSociete.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderSociete.IconPackImg = null;
			this.browseColumnHeaderSociete.ListView = this.browseStatsPerMag;
			this.browseColumnHeaderSociete.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderSociete.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderSociete.Text = "Société";
			this.browseColumnHeaderSociete.Width = 100;
			// 
			// browseColumnHeaderStock
			// 
			this.browseColumnHeaderStock.AutoGt = true;
			this.browseColumnHeaderStock.ChampSQL = "SUM(ia.qsr)";
			this.browseColumnHeaderStock.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderStock.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderStock.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderStock.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderStock.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderStock.FormatChamp = RepCommon.ColumnCasing.nombre;
			this.browseColumnHeaderStock.IconPackImg = null;
			this.browseColumnHeaderStock.InfoToolTip = "Quantité en stock selon l\'ordinateur";
			this.browseColumnHeaderStock.ListView = this.browseStatsPerMag;
			this.browseColumnHeaderStock.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderStock.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderStock.Text = "Stock";
			this.browseColumnHeaderStock.Width = 80;
			// 
			// browseColumnHeaderInvent
			// 
			this.browseColumnHeaderInvent.AutoGt = true;
			this.browseColumnHeaderInvent.ChampSQL = "SUM(ia.qsi)";
			this.browseColumnHeaderInvent.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderInvent.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderInvent.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderInvent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderInvent.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderInvent.FormatChamp = RepCommon.ColumnCasing.nombre;
			this.browseColumnHeaderInvent.IconPackImg = null;
			this.browseColumnHeaderInvent.InfoToolTip = "Quantité inventorié manuellement";
			this.browseColumnHeaderInvent.ListView = this.browseStatsPerMag;
			this.browseColumnHeaderInvent.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderInvent.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderInvent.Text = "Inventorié";
			this.browseColumnHeaderInvent.Width = 80;
			// 
			// browseColumnHeaderDiff
			// 
			this.browseColumnHeaderDiff.AutoGt = true;
			this.browseColumnHeaderDiff.ChampSQL = "SUM(ia.qsr-ia.qsi)";
			this.browseColumnHeaderDiff.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderDiff.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderDiff.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderDiff.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderDiff.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderDiff.FormatChamp = RepCommon.ColumnCasing.nombre;
			this.browseColumnHeaderDiff.IconPackImg = null;
			this.browseColumnHeaderDiff.ListView = this.browseStatsPerMag;
			this.browseColumnHeaderDiff.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderDiff.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderDiff.Text = "Différence";
			this.browseColumnHeaderDiff.Width = 80;
			// 
			// browseColumnHeaderPStock
			// 
			this.browseColumnHeaderPStock.AutoGt = true;
			this.browseColumnHeaderPStock.ChampSQL = "SUM(ia.qsr * ia.pamp)";
			this.browseColumnHeaderPStock.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderPStock.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderPStock.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderPStock.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderPStock.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderPStock.FormatChamp = RepCommon.ColumnCasing.monnaie;
			this.browseColumnHeaderPStock.IconPackImg = null;
			this.browseColumnHeaderPStock.InfoToolTip = "Valeur du stock supposé par la machine";
			this.browseColumnHeaderPStock.ListView = this.browseStatsPerMag;
			this.browseColumnHeaderPStock.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderPStock.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderPStock.Text = "Valeur du stock";
			this.browseColumnHeaderPStock.Width = 90;
			// 
			// browseColumnHeaderPInvent
			// 
			this.browseColumnHeaderPInvent.AutoGt = true;
			this.browseColumnHeaderPInvent.ChampSQL = "SUM(ia.qsi * ia.pamp)";
			this.browseColumnHeaderPInvent.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderPInvent.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderPInvent.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderPInvent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderPInvent.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderPInvent.FormatChamp = RepCommon.ColumnCasing.monnaie;
			this.browseColumnHeaderPInvent.IconPackImg = null;
			this.browseColumnHeaderPInvent.InfoToolTip = "Valeur du stock inventorié";
			this.browseColumnHeaderPInvent.ListView = this.browseStatsPerMag;
			this.browseColumnHeaderPInvent.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderPInvent.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderPInvent.Text = "Valeur inventorié";
			this.browseColumnHeaderPInvent.Width = 90;
			// 
			// browseColumnHeaderPDiff
			// 
			this.browseColumnHeaderPDiff.AutoGt = true;
			this.browseColumnHeaderPDiff.ChampSQL = "SUM((ia.qsr-ia.qsi) * ia.pamp)";
			this.browseColumnHeaderPDiff.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderPDiff.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderPDiff.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderPDiff.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderPDiff.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderPDiff.FormatChamp = RepCommon.ColumnCasing.monnaie;
			this.browseColumnHeaderPDiff.IconPackImg = null;
			this.browseColumnHeaderPDiff.ListView = this.browseStatsPerMag;
			this.browseColumnHeaderPDiff.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderPDiff.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderPDiff.Text = "Différence de valeur";
			this.browseColumnHeaderPDiff.Width = 90;
			// 
			// browseColumnHeaderDecote
			// 
			this.browseColumnHeaderDecote.AutoGt = true;
			this.browseColumnHeaderDecote.ChampSQL = "AVG(ia.decote)";
			this.browseColumnHeaderDecote.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.browseColumnHeaderDecote.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderDecote.ColForeColor = System.Drawing.Color.Black;
			this.browseColumnHeaderDecote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderDecote.ForeColor = System.Drawing.SystemColors.ControlText;
			this.browseColumnHeaderDecote.FormatChamp = RepCommon.ColumnCasing.decimaux;
			this.browseColumnHeaderDecote.IconPackImg = null;
			this.browseColumnHeaderDecote.InfoToolTip = "Moyenne de la décôte";
			this.browseColumnHeaderDecote.ListView = this.browseStatsPerMag;
			this.browseColumnHeaderDecote.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.browseColumnHeaderDecote.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.browseColumnHeaderDecote.Text = "Décôte";
			this.browseColumnHeaderDecote.Width = 60;
			// 
			// bTransit
			// 
			this.bTransit.AutoGt = true;
			this.bTransit.ChampSQL = "SUM(ia.qtransit)";
			this.bTransit.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bTransit.ColForeColor = System.Drawing.Color.Black;
			this.bTransit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bTransit.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bTransit.FormatChamp = RepCommon.ColumnCasing.nombre;
			this.bTransit.IconPackImg = null;
			this.bTransit.InfoToolTip = "Quantité en transit- à la date de l\'inventaire. Cette quantité sera ajoutée à la " +
    "valorisation de stock dans les analyses d\'inventaire";
			this.bTransit.ListView = this.browseStatsPerMag;
			this.bTransit.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bTransit.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bTransit.Text = "Transit-";
			this.bTransit.Width = 60;
			// 
			// bModele
			// 
			this.bModele.AutoGt = true;
			this.bModele.ChampSQL = "code_modele";
			this.bModele.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.bModele.ColForeColor = System.Drawing.Color.Black;
			this.bModele.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bModele.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bModele.IconPackImg = null;
			this.bModele.ImageIndex = 0;
			this.bModele.ListView = this.browseListArticle;
			this.bModele.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bModele.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bModele.Text = "Modèles";
			this.bModele.Width = 90;
			// 
			// bRfs
			// 
			this.bRfs.AutoGt = true;
			this.bRfs.ChampSQL = "code_rfs";
			this.bRfs.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.bRfs.ColForeColor = System.Drawing.Color.Black;
			this.bRfs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bRfs.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bRfs.IconPackImg = null;
			this.bRfs.ListView = this.browseListArticle;
			this.bRfs.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bRfs.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bRfs.Text = "Sous-Familles";
			this.bRfs.Width = 90;
			// 
			// bCategorie1
			// 
			this.bCategorie1.AutoGt = true;
			this.bCategorie1.ChampSQL = "categorie1";
			this.bCategorie1.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie1.ColForeColor = System.Drawing.Color.Black;
			this.bCategorie1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bCategorie1.IconPackImg = null;
			this.bCategorie1.ListView = this.browseListArticle;
			this.bCategorie1.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bCategorie1.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie1.Text = "Catégorie 1";
			this.bCategorie1.Width = 90;
			// 
			// bCategorie2
			// 
			this.bCategorie2.AutoGt = true;
			this.bCategorie2.ChampSQL = "categorie2";
			this.bCategorie2.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie2.ColForeColor = System.Drawing.Color.Black;
			this.bCategorie2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bCategorie2.IconPackImg = null;
			this.bCategorie2.ListView = this.browseListArticle;
			this.bCategorie2.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bCategorie2.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie2.Text = "Catégorie 2";
			this.bCategorie2.Width = 90;
			// 
			// bCategorie3
			// 
			this.bCategorie3.AutoGt = true;
			this.bCategorie3.ChampSQL = "categorie3";
			this.bCategorie3.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie3.ColForeColor = System.Drawing.Color.Black;
			this.bCategorie3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bCategorie3.IconPackImg = null;
			this.bCategorie3.ListView = this.browseListArticle;
			this.bCategorie3.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bCategorie3.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie3.Text = "Catégorie 3";
			this.bCategorie3.Width = 90;
			// 
			// bCategorie4
			// 
			this.bCategorie4.AutoGt = true;
			this.bCategorie4.ChampSQL = "categorie4";
			this.bCategorie4.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie4.ColForeColor = System.Drawing.Color.Black;
			this.bCategorie4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bCategorie4.IconPackImg = null;
			this.bCategorie4.ListView = this.browseListArticle;
			this.bCategorie4.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bCategorie4.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCategorie4.Text = "Catégorie 4";
			this.bCategorie4.Width = 90;
			// 
			// bMarque
			// 
			this.bMarque.AutoGt = true;
			this.bMarque.ChampSQL = "marque_nom";
			this.bMarque.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.bMarque.ColForeColor = System.Drawing.Color.Black;
			this.bMarque.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bMarque.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bMarque.IconPackImg = null;
			this.bMarque.ImageIndex = 0;
			this.bMarque.ListView = this.browseListArticle;
			this.bMarque.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bMarque.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bMarque.Text = "Marque";
			this.bMarque.Width = 90;
			// 
			// bModLib
			// 
			this.bModLib.AutoGt = true;
			this.bModLib.ChampSQL = "mod_libelle";
			this.bModLib.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.bModLib.ColForeColor = System.Drawing.Color.Black;
			this.bModLib.ColonneEdit = true;
			this.bModLib.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bModLib.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bModLib.IconPackImg = null;
			this.bModLib.ListView = this.browseListArticle;
			this.bModLib.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bModLib.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bModLib.Text = "Libellés modèles";
			this.bModLib.Width = 100;
			// 
			// bCritLib
			// 
			this.bCritLib.AutoGt = true;
			this.bCritLib.ChampSQL = "crit_libelle";
			this.bCritLib.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.bCritLib.ColForeColor = System.Drawing.Color.Black;
			this.bCritLib.ColonneEdit = true;
			this.bCritLib.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCritLib.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bCritLib.IconPackImg = null;
			this.bCritLib.ListView = this.browseListArticle;
			this.bCritLib.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bCritLib.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCritLib.Text = "Libellés critères";
			this.bCritLib.Width = 100;
			// 
			// bCollect
			// 
			this.bCollect.AutoGt = true;
			this.bCollect.ChampSQL = "col_libelle";
			this.bCollect.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.bCollect.ColForeColor = System.Drawing.Color.Black;
			this.bCollect.ColonneEdit = true;
			this.bCollect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCollect.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bCollect.IconPackImg = null;
			this.bCollect.ListView = this.browseListArticle;
			this.bCollect.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bCollect.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCollect.Text = "Collection";
			this.bCollect.Width = 80;
			// 
			// bSaison
			// 
			this.bSaison.AutoGt = true;
			this.bSaison.ChampSQL = "saison";
			this.bSaison.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.bSaison.ColForeColor = System.Drawing.Color.Black;
			this.bSaison.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bSaison.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bSaison.IconPackImg = null;
			this.bSaison.ListView = this.browseListArticle;
			this.bSaison.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bSaison.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bSaison.Text = "Saison";
			this.bSaison.Width = 50;
			// 
			// bDateLiv
			// 
			this.bDateLiv.AutoGt = true;
			this.bDateLiv.ChampSQL = "Derniere_Date_Liv";
			this.bDateLiv.ColAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.bDateLiv.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.bDateLiv.ColForeColor = System.Drawing.Color.Black;
			this.bDateLiv.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bDateLiv.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bDateLiv.FormatChamp = RepCommon.ColumnCasing.date_jjmmyyyy;
			this.bDateLiv.IconPackImg = null;
			this.bDateLiv.ListView = this.browseListArticle;
			this.bDateLiv.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bDateLiv.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bDateLiv.Text = "Der Date Liv";
			this.bDateLiv.Width = 90;
			// 
			// bCodeRef
			// 
			this.bCodeRef.AutoGt = true;
			this.bCodeRef.ColFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCodeRef.ColForeColor = System.Drawing.Color.Black;
			this.bCodeRef.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.bCodeRef.ForeColor = System.Drawing.SystemColors.ControlText;
			this.bCodeRef.IconPackImg = null;
			this.bCodeRef.ListView = this.browseListArticle;
			this.bCodeRef.MargeColumn = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.bCodeRef.SFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			// 
			// vTabControl2
			// 
			this.vTabControl2.Controls.Add(this.vTabPageStats);
			this.vTabControl2.Controls.Add(this.vTabPageSaisie);
			this.vTabControl2.Controls.Add(this.vTabPageAjust);
			this.vTabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vTabControl2.Location = new System.Drawing.Point(0, 0);
			this.vTabControl2.Name = "vTabControl2";
			this.vTabControl2.SelectedIndex = 0;
			this.vTabControl2.Size = new System.Drawing.Size(619, 252);
			this.vTabControl2.TabIndex = 0;
			this.vToolTip.SetToolTip(this.vTabControl2, "");
			this.vTabControl2.SelectedIndexChanged += new System.EventHandler(this.vTabControl2_SelectedIndexChanged);
			// 
			// vTabPageStats
			// 
			this.vTabPageStats.Controls.Add(this.browseStatsPerMag);
			this.vTabPageStats.Location = new System.Drawing.Point(4, 22);
			this.vTabPageStats.Name = "vTabPageStats";
			this.vTabPageStats.Size = new System.Drawing.Size(611, 226);
			this.vTabPageStats.TabIndex = 0;
			this.vTabPageStats.Text = "Informations";
			this.vToolTip.SetToolTip(this.vTabPageStats, "");
			// 
			// vTabPageSaisie
			// 
			this.vTabPageSaisie.Controls.Add(this.listeSaisieDirecte1);
			this.vTabPageSaisie.Location = new System.Drawing.Point(4, 22);
			this.vTabPageSaisie.Name = "vTabPageSaisie";
			this.vTabPageSaisie.Size = new System.Drawing.Size(611, 226);
			this.vTabPageSaisie.TabIndex = 1;
			this.vTabPageSaisie.Text = "Saisie directe";
			this.vToolTip.SetToolTip(this.vTabPageSaisie, "");
			// 
			// listeSaisieDirecte1
			// 
			this.listeSaisieDirecte1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listeSaisieDirecte1.BackColor = System.Drawing.SystemColors.Control;
			this.listeSaisieDirecte1.EditableLine = 2;
			this.listeSaisieDirecte1.Inventaire = null;
			this.listeSaisieDirecte1.LoadAjust = false;
			this.listeSaisieDirecte1.Location = new System.Drawing.Point(0, 0);
			this.listeSaisieDirecte1.MinValue = 0;
			this.listeSaisieDirecte1.Name = "listeSaisieDirecte1";
			this.listeSaisieDirecte1.NoCritmod = "";
			this.listeSaisieDirecte1.Size = new System.Drawing.Size(611, 226);
			this.listeSaisieDirecte1.TabIndex = 0;
			this.vToolTip.SetToolTip(this.listeSaisieDirecte1, "");
			this.listeSaisieDirecte1.AvantSauvegarde += new Inventaires.ListeSaisieDirecte.AvantSauvegardeEventHandler(this.listeSaisieDirecte1_AvantSauvegarde);
			this.listeSaisieDirecte1.Sauvegarde += new Inventaires.ListeSaisieDirecte.SauvegardeEventHandler(this.listeSaisieDirecte1_Sauvegarde);
			this.listeSaisieDirecte1.NavNext += new System.EventHandler(this.listeSaisieDirecte1_NavNext);
			this.listeSaisieDirecte1.NavPrevious += new System.EventHandler(this.listeSaisieDirecte1_NavPrevious);
			this.listeSaisieDirecte1.SelectToEdit += new Inventaires.ListeSaisieDirecte.SelectToEditEventHandler(this.listeSaisieDirecte1_SelectToEdit);
			this.listeSaisieDirecte1.ValideEdit += new Inventaires.ListeSaisieDirecte.ValideEditEventHandler(this.listeSaisieDirecte1_ValideEdit);
			// 
			// vTabPageAjust
			// 
			this.vTabPageAjust.Controls.Add(this.listeSaisieDirecte2);
			this.vTabPageAjust.Location = new System.Drawing.Point(4, 22);
			this.vTabPageAjust.Name = "vTabPageAjust";
			this.vTabPageAjust.Size = new System.Drawing.Size(611, 226);
			this.vTabPageAjust.TabIndex = 2;
			this.vTabPageAjust.Text = "Ajustements";
			this.vToolTip.SetToolTip(this.vTabPageAjust, "");
			// 
			// listeSaisieDirecte2
			// 
			this.listeSaisieDirecte2.BackColor = System.Drawing.SystemColors.Control;
			this.listeSaisieDirecte2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listeSaisieDirecte2.EditableLine = 4;
			this.listeSaisieDirecte2.Inventaire = null;
			this.listeSaisieDirecte2.LoadAjust = false;
			this.listeSaisieDirecte2.Location = new System.Drawing.Point(0, 0);
			this.listeSaisieDirecte2.MinValue = 0;
			this.listeSaisieDirecte2.Name = "listeSaisieDirecte2";
			this.listeSaisieDirecte2.NoCritmod = "";
			this.listeSaisieDirecte2.Size = new System.Drawing.Size(611, 226);
			this.listeSaisieDirecte2.TabIndex = 0;
			this.vToolTip.SetToolTip(this.listeSaisieDirecte2, "");
			this.listeSaisieDirecte2.AvantSauvegarde += new Inventaires.ListeSaisieDirecte.AvantSauvegardeEventHandler(this.listeSaisieDirecte2_AvantSauvegarde);
			this.listeSaisieDirecte2.Sauvegarde += new Inventaires.ListeSaisieDirecte.SauvegardeEventHandler(this.listeSaisieDirecte2_Sauvegarde);
			this.listeSaisieDirecte2.NavNext += new System.EventHandler(this.listeSaisieDirecte2_NavNext);
			this.listeSaisieDirecte2.NavPrevious += new System.EventHandler(this.listeSaisieDirecte2_NavPrevious);
			this.listeSaisieDirecte2.SelectToEdit += new Inventaires.ListeSaisieDirecte.SelectToEditEventHandler(this.listeSaisieDirecte2_SelectToEdit);
			this.listeSaisieDirecte2.ValideEdit += new Inventaires.ListeSaisieDirecte.ValideEditEventHandler(this.listeSaisieDirecte2_ValideEdit);
			// 
			// controlCode1
			// 
			this.controlCode1.Champs = "code";
			this.controlCode1.Dock = System.Windows.Forms.DockStyle.Top;
			this.controlCode1.FileSchema = this.fcode;
			this.controlCode1.ForceColor = false;
			this.controlCode1.KeepDisplay = false;
			this.controlCode1.Location = new System.Drawing.Point(0, 311);
			this.controlCode1.Name = "controlCode1";
			this.controlCode1.Size = new System.Drawing.Size(160, 20);
			this.controlCode1.SupportTransparency = false;
			this.controlCode1.TabIndex = 1;
			this.controlCode1.TextInterieur = "Rechercher par codes...";
			this.vToolTip.SetToolTip(this.controlCode1, "");
			this.controlCode1.TypeRecherche = LectureCodeBarres.TypeRecherche.Modele;
			this.controlCode1.EvRechercheTerminee += new System.EventHandler<norteRo.EventArgsSelect>(this.controlCode1_EvRechercheTerminee);
			// 
			// fcode
			// 
			this.fcode.Table = "code";
			// 
			// vButtonPrepa
			// 
			this.vButtonPrepa.Dock = System.Windows.Forms.DockStyle.Top;
			this.vButtonPrepa.IconSize = 32;
			this.vButtonPrepa.ImageFromIconPack = null;
			this.vButtonPrepa.Location = new System.Drawing.Point(0, 39);
			this.vButtonPrepa.MultiLineLabel = true;
			this.vButtonPrepa.Name = "vButtonPrepa";
			this.vButtonPrepa.Size = new System.Drawing.Size(160, 29);
			this.vButtonPrepa.TabIndex = 0;
			this.vButtonPrepa.Text = " 1 - &Refaire la préparation";
			this.vButtonPrepa.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vButtonPrepa, "");
			this.vButtonPrepa.UseVisualStyleBackColor = true;
			this.vButtonPrepa.Click += new System.EventHandler(this.vButtonPrepa_Click);
			// 
			// vButtonSaisie
			// 
			this.vButtonSaisie.Dock = System.Windows.Forms.DockStyle.Top;
			this.vButtonSaisie.IconSize = 32;
			this.vButtonSaisie.ImageFromIconPack = null;
			this.vButtonSaisie.Location = new System.Drawing.Point(0, 78);
			this.vButtonSaisie.MultiLineLabel = true;
			this.vButtonSaisie.Name = "vButtonSaisie";
			this.vButtonSaisie.Size = new System.Drawing.Size(160, 29);
			this.vButtonSaisie.TabIndex = 1;
			this.vButtonSaisie.Text = " 2 - &Saisie";
			this.vButtonSaisie.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vButtonSaisie, "");
			this.vButtonSaisie.UseVisualStyleBackColor = true;
			this.vButtonSaisie.Click += new System.EventHandler(this.vButtonSaisie_Click);
			// 
			// vButtonAjust
			// 
			this.vButtonAjust.Dock = System.Windows.Forms.DockStyle.Top;
			this.vButtonAjust.IconSize = 32;
			this.vButtonAjust.ImageFromIconPack = null;
			this.vButtonAjust.Location = new System.Drawing.Point(0, 136);
			this.vButtonAjust.MultiLineLabel = true;
			this.vButtonAjust.Name = "vButtonAjust";
			this.vButtonAjust.Size = new System.Drawing.Size(160, 29);
			this.vButtonAjust.TabIndex = 2;
			this.vButtonAjust.Text = " 4 - &Ajustements auto.";
			this.vButtonAjust.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vButtonAjust, "");
			this.vButtonAjust.UseVisualStyleBackColor = true;
			this.vButtonAjust.Click += new System.EventHandler(this.vButtonAjust_Click);
			// 
			// vButtonDecote
			// 
			this.vButtonDecote.Dock = System.Windows.Forms.DockStyle.Top;
			this.vButtonDecote.IconSize = 32;
			this.vButtonDecote.ImageFromIconPack = null;
			this.vButtonDecote.Location = new System.Drawing.Point(0, 175);
			this.vButtonDecote.MultiLineLabel = true;
			this.vButtonDecote.Name = "vButtonDecote";
			this.vButtonDecote.Size = new System.Drawing.Size(160, 29);
			this.vButtonDecote.TabIndex = 3;
			this.vButtonDecote.Text = " &Décôtes";
			this.vButtonDecote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vButtonDecote, "");
			this.vButtonDecote.UseVisualStyleBackColor = true;
			this.vButtonDecote.Click += new System.EventHandler(this.vButtonDecote_Click);
			// 
			// vButtonCloture
			// 
			this.vButtonCloture.Dock = System.Windows.Forms.DockStyle.Top;
			this.vButtonCloture.IconSize = 32;
			this.vButtonCloture.ImageFromIconPack = null;
			this.vButtonCloture.Location = new System.Drawing.Point(0, 214);
			this.vButtonCloture.MultiLineLabel = true;
			this.vButtonCloture.Name = "vButtonCloture";
			this.vButtonCloture.Size = new System.Drawing.Size(160, 29);
			this.vButtonCloture.TabIndex = 4;
			this.vButtonCloture.Text = " 5 - Clôture et archivage";
			this.vButtonCloture.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vButtonCloture, "");
			this.vButtonCloture.UseVisualStyleBackColor = true;
			this.vButtonCloture.Click += new System.EventHandler(this.vButtonCloture_Click);
			// 
			// vContextMenuSaisie
			// 
			this.vContextMenuSaisie.ColorBar = System.Drawing.SystemColors.Highlight;
			this.vContextMenuSaisie.IconMenu = null;
			this.vContextMenuSaisie.MenuItems.AddRange(new VegaControl.VMenuItem[] {
            this.menuItem1,
            this.menuItem2});
			// 
			// menuItem1
			// 
			this.menuItem1.Image = null;
			this.menuItem1.ImageFromIconPack = null;
			this.menuItem1.Index = 0;
			this.menuItem1.OwnerDraw = true;
			this.menuItem1.Text = "Saisie par codes barres";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Image = null;
			this.menuItem2.ImageFromIconPack = null;
			this.menuItem2.Index = 1;
			this.menuItem2.OwnerDraw = true;
			this.menuItem2.Text = "Mise à jour en différée";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// vAide
			// 
			this.vAide.Dock = System.Windows.Forms.DockStyle.Top;
			this.vAide.IconSize = 32;
			this.vAide.ImageFromIconPack = null;
			this.vAide.Location = new System.Drawing.Point(0, 0);
			this.vAide.MultiLineLabel = true;
			this.vAide.Name = "vAide";
			this.vAide.Size = new System.Drawing.Size(160, 29);
			this.vAide.TabIndex = 7;
			this.vAide.Text = " &Aide et documentation";
			this.vAide.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vAide, "");
			this.vAide.UseVisualStyleBackColor = true;
			this.vAide.Click += new System.EventHandler(this.vAide_Click);
			// 
			// vPanel1
			// 
			this.vPanel1.Controls.Add(this.vButton2);
			this.vPanel1.Controls.Add(this.vButton1);
			this.vPanel1.Controls.Add(this.vSeparator6);
			this.vPanel1.Controls.Add(this.controlCode1);
			this.vPanel1.Controls.Add(this.vSeparator5);
			this.vPanel1.Controls.Add(this.vDemI);
			this.vPanel1.Controls.Add(this.vInvV);
			this.vPanel1.Controls.Add(this.vButtonTemplateClose);
			this.vPanel1.Controls.Add(this.vButtonCloture);
			this.vPanel1.Controls.Add(this.vSeparator2);
			this.vPanel1.Controls.Add(this.vButtonDecote);
			this.vPanel1.Controls.Add(this.vSeparator1);
			this.vPanel1.Controls.Add(this.vButtonAjust);
			this.vPanel1.Controls.Add(this.vDif);
			this.vPanel1.Controls.Add(this.vButtonSaisie);
			this.vPanel1.Controls.Add(this.vSeparator4);
			this.vPanel1.Controls.Add(this.vButtonPrepa);
			this.vPanel1.Controls.Add(this.vSeparator3);
			this.vPanel1.Controls.Add(this.vAide);
			this.vPanel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.vPanel1.Location = new System.Drawing.Point(2, 2);
			this.vPanel1.Name = "vPanel1";
			this.vPanel1.Size = new System.Drawing.Size(160, 509);
			this.vPanel1.TabIndex = 8;
			this.vToolTip.SetToolTip(this.vPanel1, "");
			// 
			// vButton2
			// 
			this.vButton2.Dock = System.Windows.Forms.DockStyle.Top;
			this.vButton2.IconSize = 32;
			this.vButton2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vButton2.ImageFromIconPack = "propa_out32off";
			this.vButton2.Location = new System.Drawing.Point(0, 390);
			this.vButton2.MultiLineLabel = true;
			this.vButton2.Name = "vButton2";
			this.vButton2.Size = new System.Drawing.Size(160, 46);
			this.vButton2.TabIndex = 24;
			this.vButton2.Text = "Retirer des saisies par code barres";
			this.vButton2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.vToolTip.SetToolTip(this.vButton2, "");
			this.vButton2.UseVisualStyleBackColor = true;
			this.vButton2.Click += new System.EventHandler(this.vButton2_Click);
			// 
			// vButton1
			// 
			this.vButton1.Dock = System.Windows.Forms.DockStyle.Top;
			this.vButton1.IconSize = 32;
			this.vButton1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vButton1.ImageFromIconPack = "propa_in32on";
			this.vButton1.Location = new System.Drawing.Point(0, 341);
			this.vButton1.MultiLineLabel = true;
			this.vButton1.Name = "vButton1";
			this.vButton1.Size = new System.Drawing.Size(160, 49);
			this.vButton1.TabIndex = 23;
			this.vButton1.Text = "Reprendre la saisie d\'un autre inventaire";
			this.vButton1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.vToolTip.SetToolTip(this.vButton1, "");
			this.vButton1.UseVisualStyleBackColor = true;
			this.vButton1.Click += new System.EventHandler(this.vButton1_Click);
			// 
			// vSeparator6
			// 
			this.vSeparator6.BackColor = System.Drawing.SystemColors.Control;
			this.vSeparator6.ColorEnd = System.Drawing.SystemColors.Control;
			this.vSeparator6.ColorStart = System.Drawing.SystemColors.Control;
			this.vSeparator6.Dock = System.Windows.Forms.DockStyle.Top;
			this.vSeparator6.Location = new System.Drawing.Point(0, 331);
			this.vSeparator6.Name = "vSeparator6";
			this.vSeparator6.Size = new System.Drawing.Size(160, 10);
			this.vSeparator6.TabIndex = 22;
			this.vSeparator6.TabStop = false;
			this.vToolTip.SetToolTip(this.vSeparator6, "");
			// 
			// vSeparator5
			// 
			this.vSeparator5.BackColor = System.Drawing.SystemColors.Control;
			this.vSeparator5.ColorEnd = System.Drawing.SystemColors.Control;
			this.vSeparator5.ColorStart = System.Drawing.SystemColors.Control;
			this.vSeparator5.Dock = System.Windows.Forms.DockStyle.Top;
			this.vSeparator5.Location = new System.Drawing.Point(0, 301);
			this.vSeparator5.Name = "vSeparator5";
			this.vSeparator5.Size = new System.Drawing.Size(160, 10);
			this.vSeparator5.TabIndex = 18;
			this.vSeparator5.TabStop = false;
			this.vToolTip.SetToolTip(this.vSeparator5, "");
			// 
			// vDemI
			// 
			this.vDemI.Dock = System.Windows.Forms.DockStyle.Top;
			this.vDemI.IconSize = 32;
			this.vDemI.ImageFromIconPack = null;
			this.vDemI.Location = new System.Drawing.Point(0, 272);
			this.vDemI.MultiLineLabel = true;
			this.vDemI.Name = "vDemI";
			this.vDemI.Size = new System.Drawing.Size(160, 29);
			this.vDemI.TabIndex = 21;
			this.vDemI.Text = " 7 - Démarque inconnue";
			this.vDemI.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vDemI, "");
			this.vDemI.UseVisualStyleBackColor = true;
			this.vDemI.Click += new System.EventHandler(this.vDemI_Click);
			// 
			// vInvV
			// 
			this.vInvV.Dock = System.Windows.Forms.DockStyle.Top;
			this.vInvV.IconSize = 32;
			this.vInvV.ImageFromIconPack = null;
			this.vInvV.Location = new System.Drawing.Point(0, 243);
			this.vInvV.MultiLineLabel = true;
			this.vInvV.Name = "vInvV";
			this.vInvV.Size = new System.Drawing.Size(160, 29);
			this.vInvV.TabIndex = 20;
			this.vInvV.Text = " 6 - Inventaire valorisé";
			this.vInvV.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vInvV, "");
			this.vInvV.UseVisualStyleBackColor = true;
			this.vInvV.Click += new System.EventHandler(this.vInvV_Click);
			// 
			// vSeparator2
			// 
			this.vSeparator2.BackColor = System.Drawing.SystemColors.Control;
			this.vSeparator2.ColorEnd = System.Drawing.SystemColors.Control;
			this.vSeparator2.ColorStart = System.Drawing.SystemColors.Control;
			this.vSeparator2.Dock = System.Windows.Forms.DockStyle.Top;
			this.vSeparator2.Location = new System.Drawing.Point(0, 204);
			this.vSeparator2.Name = "vSeparator2";
			this.vSeparator2.Size = new System.Drawing.Size(160, 10);
			this.vSeparator2.TabIndex = 16;
			this.vSeparator2.TabStop = false;
			this.vToolTip.SetToolTip(this.vSeparator2, "");
			// 
			// vSeparator1
			// 
			this.vSeparator1.BackColor = System.Drawing.SystemColors.Control;
			this.vSeparator1.ColorEnd = System.Drawing.SystemColors.Control;
			this.vSeparator1.ColorStart = System.Drawing.SystemColors.Control;
			this.vSeparator1.Dock = System.Windows.Forms.DockStyle.Top;
			this.vSeparator1.Location = new System.Drawing.Point(0, 165);
			this.vSeparator1.Name = "vSeparator1";
			this.vSeparator1.Size = new System.Drawing.Size(160, 10);
			this.vSeparator1.TabIndex = 15;
			this.vSeparator1.TabStop = false;
			this.vToolTip.SetToolTip(this.vSeparator1, "");
			// 
			// vDif
			// 
			this.vDif.Dock = System.Windows.Forms.DockStyle.Top;
			this.vDif.IconSize = 32;
			this.vDif.ImageFromIconPack = null;
			this.vDif.Location = new System.Drawing.Point(0, 107);
			this.vDif.MultiLineLabel = true;
			this.vDif.Name = "vDif";
			this.vDif.Size = new System.Drawing.Size(160, 29);
			this.vDif.TabIndex = 19;
			this.vDif.Text = " 3 - Différence d\'inventaire";
			this.vDif.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.vToolTip.SetToolTip(this.vDif, "");
			this.vDif.UseVisualStyleBackColor = true;
			this.vDif.Click += new System.EventHandler(this.vDif_Click);
			// 
			// vSeparator4
			// 
			this.vSeparator4.BackColor = System.Drawing.SystemColors.Control;
			this.vSeparator4.ColorEnd = System.Drawing.SystemColors.Control;
			this.vSeparator4.ColorStart = System.Drawing.SystemColors.Control;
			this.vSeparator4.Dock = System.Windows.Forms.DockStyle.Top;
			this.vSeparator4.Location = new System.Drawing.Point(0, 68);
			this.vSeparator4.Name = "vSeparator4";
			this.vSeparator4.Size = new System.Drawing.Size(160, 10);
			this.vSeparator4.TabIndex = 14;
			this.vSeparator4.TabStop = false;
			this.vToolTip.SetToolTip(this.vSeparator4, "");
			// 
			// vSeparator3
			// 
			this.vSeparator3.BackColor = System.Drawing.SystemColors.Control;
			this.vSeparator3.ColorEnd = System.Drawing.SystemColors.Control;
			this.vSeparator3.ColorStart = System.Drawing.SystemColors.Control;
			this.vSeparator3.Dock = System.Windows.Forms.DockStyle.Top;
			this.vSeparator3.Location = new System.Drawing.Point(0, 29);
			this.vSeparator3.Name = "vSeparator3";
			this.vSeparator3.Size = new System.Drawing.Size(160, 10);
			this.vSeparator3.TabIndex = 17;
			this.vSeparator3.TabStop = false;
			this.vToolTip.SetToolTip(this.vSeparator3, "");
			// 
			// SaisieInventaire
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(782, 513);
			this.Controls.Add(this.vSplitContainer1);
			this.Controls.Add(this.vPanel1);
			this.MinimumSize = new System.Drawing.Size(790, 450);
			this.Name = "SaisieInventaire";
			this.NomDeSauveGarde = "SaisieInventaire";
			this.Text = "Saisie de l\'Inventaire";
			this.vToolTip.SetToolTip(this, "");
			this.vSplitContainer1.Panel1.ResumeLayout(false);
			this.vSplitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.vSplitContainer1)).EndInit();
			this.vSplitContainer1.ResumeLayout(false);
			this.vSplitContainer3.Panel1.ResumeLayout(false);
			this.vSplitContainer3.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.vSplitContainer3)).EndInit();
			this.vSplitContainer3.ResumeLayout(false);
			this.vTabControl2.ResumeLayout(false);
			this.vTabPageStats.ResumeLayout(false);
			this.vTabPageSaisie.ResumeLayout(false);
			this.vTabPageAjust.ResumeLayout(false);
			this.vPanel1.ResumeLayout(false);
			this.vPanel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
