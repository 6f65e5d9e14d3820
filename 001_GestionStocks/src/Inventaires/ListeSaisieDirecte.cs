/*
 * Edits stock counts in a grid where each row is a store and each size is a column, then saves
 * them through the owner's handlers and moves on. ChangeCritmod loads one criterion in the
 * background and then, back in the completion step, maps its sizes onto grid columns 2 onward and
 * fills the rows. The grid's edit events are routed through SelectToEdit and ValideEdit, and each
 * accepted cell refreshes the row total in column 1. Sauve first asks AvantSauvegarde whether
 * anything must be written, runs Sauvegarde inside a Traitment, and only then calls the
 * continuation that loads, goes to the next item or goes to the previous one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LienSGBDM;
using TemplateObjet;
using Listes;
using Parametre;
using LoadResources;
using AvTextBox;
using RepCommon;
using RepClient;
using RepMetier;
using MReportDesigner;
using DesignProgress;
using VegaControl;
using IOLicence;
using RepGestionBase;
using norteRo.Utilitaire.Inventaires;

namespace Inventaires {
	public class ListeSaisieDirecte : VUserControl {
		private string _NoCritmod = "";
		public MetierInventaire _Inventaire;
		private int _SaisieFirstEditableColumn;
		private int _SaisieLastEditableColumn;
		/// <summary>
		/// Index of the row that is selected and opened for editing once a load completes.
		/// </summary>
		private int _EditableLine;
		private int _MinValue;
		private bool _LoadAjust;

		public MetierInventaire Inventaire {
			get { return _Inventaire; }
			set { _Inventaire = value; }
		}

		public String NoCritmod {
			get { return _NoCritmod; }
			set { _NoCritmod = value; }
		}

		public bool LoadAjust {
			get { return _LoadAjust; }
			set { _LoadAjust = value; }
		}

		#region Component
		[Description("Valeur minimale des saisies"), Category("Comportement")]
		public int MinValue {
			get { return _MinValue; }
			set { _MinValue = value; }
		}

		[Description("Index de la ligne qui est éditable"), Category("Comportement")]
		public int EditableLine {
			get { return _EditableLine; }
			set { _EditableLine = value; }
		}
		#endregion

		#region SHARP_AppelLigneParLigneArbreEvent
		[Description("Interroge pour savoir s'il est nécessaire de sauver les données"), Category("Comportement")]
		public event AvantSauvegardeEventHandler AvantSauvegarde;
		/// <summary>
		/// The handler sets NeedSaving to true to ask for a save; left false, Sauve skips saving.
		/// </summary>
		public class AvantSauvegardeEventArgs {
			public List<MetierInventaire.SaisieDirecteInfos> Saisies;
			public bool NeedSaving;
		}
		public delegate void AvantSauvegardeEventHandler(ListeSaisieDirecte List, AvantSauvegardeEventArgs Args);

		[Description("Etablissement ligne détail magasin"), Category("Comportement")]
		public event BrowseMem<MetierInventaire.SaisieDirecteEnteteInfos>.TAppelLigneParLigneArbre ConstructMagLine {
			add {
				listeSaisie.AppelLigneParLigneArbre += value;
			}
			remove {
				listeSaisie.AppelLigneParLigneArbre -= value;
			}
		}

		[Description("Il est temps de sauver les données"), Category("Comportement")]
		public event SauvegardeEventHandler Sauvegarde;
		public class SauvegardeEventArgs {
			public List<MetierInventaire.SaisieDirecteInfos> Saisies;
			public Traitment SavingTraitment;
		}
		public delegate void SauvegardeEventHandler(ListeSaisieDirecte List, SauvegardeEventArgs Args);

		[Description("L'utilisateur veut passer à la référence suivante"), Category("Comportement")]
		public event EventHandler NavNext;

		[Description("L'utilisateur veut passer à la référence précédente"), Category("Comportement")]
		public event EventHandler NavPrevious;

		[Description("Valeur a éditer"), Category("Comportement")]
		public event SelectToEditEventHandler SelectToEdit;
		/// <summary>
		/// A handler fills ProposeValue, which becomes the starting value of the editor; with no
		/// handler the editor starts at 0.
		/// </summary>
		public class SelectToEditEventArgs {
			public int ProposeValue;
			public MetierInventaire.SaisieDirecteInfos Infos;
		}
		public delegate void SelectToEditEventHandler(ListeSaisieDirecte Liste, SelectToEditEventArgs Args);

		[Description("Valeur a éditer"), Category("Comportement")]
		public event ValideEditEventHandler ValideEdit;
		/// <summary>
		/// Valid starts as false, so a handler must set it to accept the entry, and it may rewrite
		/// Value to replace the typed quantity.
		/// </summary>
		public class ValideEditEventArgs {
			public bool Valid;
			public MetierInventaire.SaisieDirecteInfos Infos;
			public int IndexLigne;
			public int Value;
			public BListView TreeViewList;
		}
		public delegate void ValideEditEventHandler(ListeSaisieDirecte Liste, ValideEditEventArgs Args);
		#endregion

		#region Load Data
		public ListeSaisieDirecte() {
			InitializeComponent();

			// Numeric entry control for the grid, bounded to plus or minus 9999999.
			AvTextBox.AvRControlNumerique ctrlnumrique = new AvTextBox.AvRControlNumerique();
			ctrlnumrique.AvNumerique.Maximum = 9999999;
			ctrlnumrique.AvNumerique.Minimum = -9999999;
			listeSaisie.ControlSaisies.Add(ctrlnumrique);

		}

		/// <summary>
		/// An empty or null criterion clears the grid and stops there, without loading anything.
		/// Loading also stops when the control is not yet on a form, but the new criterion is still
		/// stored, so a later Reload can use it.
		/// </summary>
		public void ChangeCritmod(String NoCritmod, bool Prepositionne) {
			_NoCritmod = NoCritmod;

			if (NoCritmod == null || NoCritmod == "") {
				listeSaisie.Liste = new List<MetierInventaire.SaisieDirecteEnteteInfos>();
				listeSaisie.Tag = null;
				listeSaisie.GeneListeNonThread();
				return;
			}

			if (FindForm() == null) {
				return;
			}

			MetierInventaire.SaisiesDirectes saisies = null;
			SGBDM.Action(FindForm(),
				(c) => {
					// The load runs in the first callback of SGBDM.Action and the grid is filled
					// in the second, which receives the result through the captured local.
					lock (this) {
						saisies = _Inventaire.LoadCritmod(c, NoCritmod, _LoadAjust);
					}
				},
				(t) => {
					try {
						listeSaisie.BeginUpdate();

						try {
							// Every size column is reset first, so no column stays editable or
							// tagged from the previous criterion.
							for (int i = 2; i < 2 + Parametre.CurrentUser.Params.LocalComportement.NombreMaxTaille; i++) {
								listeSaisie.Columns[i].ColonneEdit = false;
								listeSaisie.Columns[i].Tag = null;
							}

							_SaisieFirstEditableColumn = -1;

							foreach (KeyValuePair<int, String> kvpTailleLib in saisies.LibTailles) {
								// Size keys start at 1, so key 1 lands in column 2 and key 3 in
								// column 4. The first column mapped in this loop becomes the one
								// selected after the load.
								int iMappingColumnIndex = 2 + kvpTailleLib.Key - 1;

								if (_SaisieFirstEditableColumn < 0)
									_SaisieFirstEditableColumn = iMappingColumnIndex;

								_SaisieLastEditableColumn = iMappingColumnIndex;
								BColumnHeader hColumn = listeSaisie.Columns[iMappingColumnIndex];
								hColumn.Text = kvpTailleLib.Value.ToUpper();
								hColumn.ColonneEdit = true;
								hColumn.Tag = kvpTailleLib.Key;
							}

							// Size columns left without a tag are renamed "." and hidden; the rest
							// are shown.
							for (int i = 2; i < 2 + Parametre.CurrentUser.Params.LocalComportement.NombreMaxTaille; i++) {
								if (listeSaisie.Columns[i].Tag == null) {
									listeSaisie.Columns[i].Text = ".";
									listeSaisie.Columns[i].Cacher();
								} else {
									listeSaisie.Columns[i].Montrer();
								}
							}

							List<MetierInventaire.SaisieDirecteEnteteInfos> dataSource = new List<MetierInventaire.SaisieDirecteEnteteInfos>();
							// Rows follow the order of NoMagasins, with each header looked up in
							// Entetes by its store number.
							foreach (long lNoMgs in saisies.NoMagasins) {
								dataSource.Add(saisies.Entetes[lNoMgs]);
							}

							listeSaisie.Liste = dataSource;
							listeSaisie.Tag = saisies;

							listeSaisie.GeneListeNonThread();
						} finally {
							listeSaisie.EndUpdate();
						}

						listeSaisie.ColSelect = _SaisieFirstEditableColumn;
						listeSaisie.Selected = _EditableLine;
						listeSaisie.EditPremiereCase();
					} catch {
					} finally {
						if (Prepositionne)
							listeSaisie.Focus();
					}
				},
				null, "");
		}

		/// <summary>
		/// Sums every column from 2 to the end into column 1 and skips empty cells, so a row
		/// holding 3, 5 and nothing gets a total of 8.
		/// </summary>
		private void SaisieTotalize(int Ligne) {
			int iTotal = 0;
			for (int i = 2; i < listeSaisie.Columns.Count; i++) {
				if (listeSaisie.Items[Ligne].data[i].donnee != null)
					iTotal += Convert.ToInt32(listeSaisie.Items[Ligne].data[i].donnee);
			}

			listeSaisie.Items[Ligne].data[1].donnee = iTotal;
		}

		public void Reload() {
			ChangeCritmod(NoCritmod, true);
		}
		#endregion

		#region Gestion des saisies
		private void listeSaisie_CanEditLine(object sender, EventArgsEdit e) {
			e.Valide = false;

			// A cell can be edited only when both its row and the cell itself carry a tag.
			if (e.Ligne >= 0 && listeSaisie.Items[e.Ligne].Tag != null && e.Colonne >= 0 && listeSaisie.Items[e.Ligne].data[e.Colonne].Tag != null) {
				e.Valide = true;
			}
		}

		private void listeSaisie_ValideEdit(object sender, EventArgsEdit e) {
			// When the input fails validation, the edit is rejected and the cell and total are
			// left as they were.
			if (listeSaisie.ControlSaisies[1].OnValidating()) {
				if (listeSaisie.Items[e.Ligne].data[e.Colonne].Tag != null) {
					MetierInventaire.SaisieDirecteInfos info = (MetierInventaire.SaisieDirecteInfos)listeSaisie.Items[e.Ligne].data[e.Colonne].Tag;
					int iQte = Convert.ToInt32(listeSaisie.ControlSaisies[1].Donnee);

					if (ValideEdit != null) {
						var args = new ValideEditEventArgs();
						args.IndexLigne = e.Ligne;
						args.Infos = info;
						args.Value = iQte;
						args.TreeViewList = listeSaisie;
						args.Valid = false;
						// If the handler changed Value, the editor shows the new number and that
						// number is the one stored. A rejection returns before the row total is
						// recomputed.
						ValideEdit(this, args);
						if (args.Value != iQte) {
							listeSaisie.ControlSaisies[1].Donnee = args.Value;
							iQte = args.Value;
						}
						if (!args.Valid) {
							e.Valide = false;
							return;
						}
					}

					listeSaisie.Items[e.Ligne].data[e.Colonne].donnee = iQte;
				} else {
					// A cell without a tag gets 0 and the row total is still recomputed.
					listeSaisie.Items[e.Ligne].data[e.Colonne].donnee = 0;
				}

				SaisieTotalize(e.Ligne);
				e.Valide = true;
			} else {
				e.Valide = false;
			}
		}

		private void listeSaisie_SelectEdit(object sender, EventArgsEdit e) {
			e.Valide = false;

			// Only columns past the total column (index 1) that fall inside the grid and carry a
			// tag can be selected for editing.
			if (e.Ligne >= 0 && e.Ligne < listeSaisie.Items.Count && e.Colonne > 1 && e.Colonne < listeSaisie.Columns.Count && listeSaisie.Items[e.Ligne].data[e.Colonne].Tag != null) {
				e.Valide = true;
				int iProposeVal = 0;

				if (SelectToEdit != null) {
					var args = new SelectToEditEventArgs();
					args.Infos = (MetierInventaire.SaisieDirecteInfos)listeSaisie.Items[e.Ligne].data[e.Colonne].Tag;
					SelectToEdit(this, args);
					iProposeVal = args.ProposeValue;
				}

				listeSaisie.ControlSaisies[1].Donnee = iProposeVal;
			}
		}
		#endregion

		#region Evenement passer au suivant
		private void vButtonPrevious_Click(object sender, EventArgs e) {
			SauveAndPrevious();
		}

		private void vButtonNext_Click(object sender, EventArgs e) {
			SauveAndNext();
		}

		private void vButtonApply_Click(object sender, EventArgs e) {
			SauveAndLoad(NoCritmod, false);
		}
		#endregion

		#region Author process
		/// <summary>
		/// Collects the tagged info of every editable cell in the tree, whether or not it was
		/// edited. When the tree list is null it returns an empty list.
		/// </summary>
		private List<MetierInventaire.SaisieDirecteInfos> GetModifiedData() {
			List<MetierInventaire.SaisieDirecteInfos> istOut = new List<MetierInventaire.SaisieDirecteInfos>();
			if (listeSaisie.Items.ListTree != null) {
				foreach (BListViewItem itm in listeSaisie.Items.ListTree) {
					for (int c = 2; c < listeSaisie.Columns.Count; c++) {
						if (itm.data[c].Tag != null) {
							MetierInventaire.SaisieDirecteInfos itmTag = (MetierInventaire.SaisieDirecteInfos)itm.data[c].Tag;

							istOut.Add(itmTag);
						}
					}
				}
			}

			return istOut;
		}

		/// <summary>
		/// With no AvantSauvegarde handler this returns false, so Sauve does not save and goes
		/// straight to its continuation.
		/// </summary>
		private bool NeedSaving(List<MetierInventaire.SaisieDirecteInfos> Saisies) {
			var args = new AvantSauvegardeEventArgs();
			args.Saisies = Saisies;
			if (AvantSauvegarde != null) {
				AvantSauvegarde(this, args);
			}
			return args.NeedSaving;
		}

		public bool NeedSaving() {
			return NeedSaving(GetModifiedData());
		}

		public void Next() {
			if (NavNext != null) {
				NavNext(this, EventArgs.Empty);
			}
		}

		public void Previous() {
			if (NavPrevious != null) {
				NavPrevious(this, EventArgs.Empty);
			}
		}

		public void SauveAndNext() {
			Sauve(nextCallBack, null);
		}

		public void SauveAndPrevious() {
			Sauve(prevCallBack, null);
		}

		public void SauveAndLoad(String NoCritmod, bool Prepos) {
			// The criterion and the positioning flag are packed in this order, and
			// loadCritCallBack unpacks them in the same order.
			Sauve(loadCritCallBack, new object[2] { NoCritmod, Prepos });
		}

		private void loadCritCallBack(object args) {
			ChangeCritmod((String)((object[])args)[0], (bool)((object[])args)[1]);
		}

		private void nextCallBack(object args) {
			Next();
		}

		private void prevCallBack(object args) {
			Previous();
		}

		public void Sauve() {
			Sauve(null, null);
		}

		/// <summary>
		/// CallBack runs exactly once: right away when nothing is saved, or from
		/// SaveTraitment_TraitmentComplete after the save. It is skipped entirely when no
		/// Sauvegarde handler is attached.
		/// </summary>
		public void Sauve(System.Threading.ParameterizedThreadStart CallBack, Object CallBackArg) {
			bool bHaveSaving = false;

			vButtonApply.Focus();

			if (Sauvegarde != null) {
				List<MetierInventaire.SaisieDirecteInfos> istOut = GetModifiedData();

				if (NeedSaving(istOut)) {
					var args = new SauvegardeEventArgs();
					args.Saisies = istOut;

					Traitment traitment = new Traitment();
					args.SavingTraitment = traitment;

					traitment.Title = LoadPack.Translate("Sauvegarde des données");
					traitment.ContextData = args;
					// The continuation and its argument travel with the Traitment, so they can be
					// read back when the save completes.
					traitment.ContextReturnData = new object[2] { CallBack, CallBackArg };

					traitment.TraitmentProc += SaveTraitment_TraitmentProc;
					traitment.TraitmentComplete += SaveTraitment_TraitmentComplete;

					traitment.BeginExecute(FindForm());

					bHaveSaving = true;
				}
			}

			if (!bHaveSaving && CallBack != null) {
				CallBack(CallBackArg);
			}
		}

		/// <summary>
		/// Sauvegarde receives the same argument object that was built in Sauve, carried in
		/// ContextData.
		/// </summary>
		void SaveTraitment_TraitmentProc(Traitment Source, ProgressStats Stats) {
			if (Sauvegarde != null) {
				Sauvegarde(this, (SauvegardeEventArgs)Source.ContextData);
			}
		}

		/// <summary>
		/// The pending grid edit is cancelled and the continuation runs whether or not Error is
		/// set. Error is left unhandled here.
		/// </summary>
		void SaveTraitment_TraitmentComplete(Traitment Source, Exception Error, ref bool ExceptionHandled) {
			listeSaisie.AnnuleSaisie();

			System.Threading.ParameterizedThreadStart callBack = (System.Threading.ParameterizedThreadStart)((object[])Source.ContextReturnData)[0];
			object callBackArg = ((object[])Source.ContextReturnData)[1];

			if (callBack != null) {
				callBack(callBackArg);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// On a key-down message, F9 acts like the Next button, then normal key handling still
			// runs.
			if (msg.Msg == 0x100 && keyData == Keys.F9) {
				vButtonNext.PerformClick();
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

		#region Component Designer generated code
		private System.ComponentModel.IContainer components = null;
		private BrowseSaisie listeSaisie;
		private VButton vButtonPrevious;
		private VButton vButtonApply;
		private VButton vButtonNext;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Connects the three grid edit events to their handlers, and the Previous, Apply and Next
		/// buttons to the save-then-continue paths.
		/// </summary>
		private void InitializeComponent() {
			this.vButtonPrevious = new VButton();
			this.vButtonApply = new VButton();
			this.vButtonNext = new VButton();
			this.listeSaisie = new BrowseSaisie();
			this.SuspendLayout();
			// 
			// vButtonPrevious
			// 
			this.vButtonPrevious.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.vButtonPrevious.IconSize = 32;
			this.vButtonPrevious.ImageAlign = ContentAlignment.MiddleLeft;
			this.vButtonPrevious.ImageFromIconPack = "invert";
			this.vButtonPrevious.Location = new Point(207, 164);
			this.vButtonPrevious.MultiLineLabel = true;
			this.vButtonPrevious.Name = "vButtonPrevious";
			this.vButtonPrevious.Size = new Size(81, 23);
			this.vButtonPrevious.TabIndex = 2;
			this.vButtonPrevious.Text = "&Précédent";
			this.vButtonPrevious.UseVisualStyleBackColor = true;
			this.vButtonPrevious.Click += new EventHandler(this.vButtonPrevious_Click);
			// 
			// vButtonApply
			// 
			this.vButtonApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.vButtonApply.IconSize = 32;
			this.vButtonApply.ImageAlign = ContentAlignment.MiddleLeft;
			this.vButtonApply.ImageFromIconPack = "Appliquer";
			this.vButtonApply.Location = new Point(294, 164);
			this.vButtonApply.MultiLineLabel = true;
			this.vButtonApply.Name = "vButtonApply";
			this.vButtonApply.Size = new Size(75, 23);
			this.vButtonApply.TabIndex = 3;
			this.vButtonApply.Text = "&Appliquer";
			this.vButtonApply.UseVisualStyleBackColor = true;
			this.vButtonApply.Click += new EventHandler(this.vButtonApply_Click);
			// 
			// vButtonNext
			// 
			this.vButtonNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.vButtonNext.IconSize = 32;
			this.vButtonNext.ImageAlign = ContentAlignment.MiddleRight;
			this.vButtonNext.ImageFromIconPack = "WorkingOn";
			this.vButtonNext.Location = new Point(375, 164);
			this.vButtonNext.MultiLineLabel = true;
			this.vButtonNext.Name = "vButtonNext";
			this.vButtonNext.Size = new Size(100, 23);
			this.vButtonNext.TabIndex = 4;
			this.vButtonNext.Text = "&Suivant (F9)";
			this.vButtonNext.UseVisualStyleBackColor = true;
			this.vButtonNext.Click += new EventHandler(this.vButtonNext_Click);
			// 
			// listeSaisie
			// 
			this.listeSaisie.ActiveLecture = false;
			this.listeSaisie.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listeSaisie.BackColor_ligne1 = Color.FromArgb(220, 232, 255);
			this.listeSaisie.BackColor_ligne2 = SystemColors.Window;
			this.listeSaisie.BClone = null;
			this.listeSaisie.BCreer = null;
			this.listeSaisie.BModifier = null;
			this.listeSaisie.BSelect = null;
			this.listeSaisie.BSupprimer = null;
			this.listeSaisie.ColorDisable = SystemColors.GrayText;
			this.listeSaisie.ColorFondTotal = SystemColors.Window;
			this.listeSaisie.ColorGrille = Color.LightGray;
			this.listeSaisie.ColorPreSelectFond = Color.FromArgb(233, 242, 250);
			this.listeSaisie.ColorSelectContour = SystemColors.Highlight;
			this.listeSaisie.ColorSelectFond = Color.FromArgb(189, 219, 248);
			this.listeSaisie.ColorTotal = SystemColors.WindowText;
			this.listeSaisie.EnteteTreeView = true;
			this.listeSaisie.FenetrePop = false;
			this.listeSaisie.ForeColor_ligne1 = SystemColors.WindowText;
			this.listeSaisie.ForeColor_ligne2 = SystemColors.WindowText;
			this.listeSaisie.HeaderCliquable = false;
			this.listeSaisie.Location = new Point(0, 0);
			this.listeSaisie.Metro = false;
			this.listeSaisie.Name = "listeSaisie";
			this.listeSaisie.SaisieBox = true;
			this.listeSaisie.SelectNiveauTree = 0;
			this.listeSaisie.Size = new Size(475, 158);
			this.listeSaisie.TabIndex = 1;
			this.listeSaisie.TailleHeader = 20;
			this.listeSaisie.Tailleligne = 18;
			this.listeSaisie.TailleSupHeader = 20;
			this.listeSaisie.Text = "Saisie d'inventaire";
			this.listeSaisie.TypeFormSaisie = "";
			this.listeSaisie.SelectEdit += new BListView.PEdit(this.listeSaisie_SelectEdit);
			this.listeSaisie.ValideEdit += new BListView.PEdit(this.listeSaisie_ValideEdit);
			this.listeSaisie.CanEditLine += new BListView.PEdit(this.listeSaisie_CanEditLine);
			// 
			// ListeSaisieDirecte
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.vButtonNext);
			this.Controls.Add(this.vButtonApply);
			this.Controls.Add(this.vButtonPrevious);
			this.Controls.Add(this.listeSaisie);
			this.Name = "ListeSaisieDirecte";
			this.Size = new Size(475, 187);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
