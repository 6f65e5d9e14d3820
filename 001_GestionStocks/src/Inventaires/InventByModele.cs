/*
 * Shows, for the models selected on a stock card, each inventory's totals per size: stock and
 * counted quantities, their difference, stock values and average markdown. The form follows the
 * stock card's shop selector and builds a "shop/criteria" key from it. On a context change it
 * regenerates the list only when that key changed; on a shop change it regenerates whenever
 * visible. The list calls _UpdateData, which sends two queries. readData_DatasReady first turns
 * the size query into columns, then fills inventory rows using the size-to-column map both results
 * share.
 */
using AvForm;
using AvTextBox;
using FicheStock;
using IOLicence;
using LienSGBDM;
using Listes;
using LoadResources;
using Parametre;
using RepCommon;
using RepGestionSQL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TemplateObjet;
using TemplateObjet.API;
using VegaControl;


namespace Inventaires
{
	public class InventByModele : AvForm.FormFlottante.TabForm
	{
		/// <summary>
		/// One child row is created per value under each inventory row. The Description text is the
		/// row label and the integer value indexes the seven-slot lignes array.
		/// </summary>
		private enum ListViewLinesType
		{
			[Description("Quantité en stock")]
			StockOrdi,
			[Description("Quantité inventoriée")]
			StockManuel,
			[Description("Différence")]
			StockDiff,
			[Description("Valeur du stock")]
			ValeurOrdi,
			[Description("Valeur inventoriée")]
			ValeurManuel,
			[Description("Différence")]
			ValeurDiff,
			[Description("Décôte moyenne")]
			Decote
		}

		/// <summary>
		/// SQL IN-list text of the current model criteria ids, inserted unquoted into both queries.
		/// </summary>
		private string _noCritmod = "";

		/// <summary>
		/// Key of the last generated list, the shop number (or "0" for all shops), a slash, then
		/// the IN-list, compared to skip needless reloads.
		/// </summary>
		private string _cacheRef = "";

		/// <summary>
		/// Stays empty until the first stock card context arrives, and that emptiness is what gates
		/// the one-time event subscription.
		/// </summary>
		private string _No_Magasin = "";

		private bool _AllMag;

		public IModele infoModele1;

		private IContainer components = null;

		private VPanel vPanel1;

		private ListeAvecBouton listeAvecBouton1;

		private BStyle bStyle2;

		private BStyle bStyle1;

		/// <summary>
		/// The model info panel starts hidden and is sized to the info control plus 4 pixels; it
		/// becomes visible only when the form floats.
		/// </summary>
		public InventByModele()
		{
			InitializeComponent();
			infoModele1 = new IModele();
			vPanel1.Visible = false;
			vPanel1.Controls.Add(infoModele1);
			vPanel1.Height = infoModele1.Height + 4;
			infoModele1.Dock = DockStyle.Top;
			listeAvecBouton1.ThreadStart = _UpdateData;
		}

		private void CurrentMagasin_DataChanged(object sender, EventArgs e)
		{
			// A checked selector means all shops, in which case the previous shop number is kept
			// but ignored by the query.
			_AllMag = (sender as AvMagasin).Checked;
			if (!_AllMag)
			{
				_No_Magasin = (sender as AvMagasin).Choix;
			}
			if (base.Visible)
			{
				// Uses "0" for all shops so the key matches the one built in
				// ContextControlChanged, where _No_Magasin is reset to "0".
				_cacheRef = (_AllMag ? "0" : _No_Magasin) + "/" + _noCritmod;
				listeAvecBouton1.GeneListe();
			}
		}

		public override void ContextControlChanged(Control ContextControl, bool IsVisible)
		{
			if (ContextControl is TabFicheStock)
			{
				TabFicheStock tabFicheStock = ContextControl as TabFicheStock;
				AvMagasin currentMagasin = tabFicheStock.CurrentMagasin;
				// After this block _No_Magasin is set to "0" or a shop number, so the handlers are
				// attached only on the first call.
				if (_No_Magasin == "")
				{
					currentMagasin.DataChanged += CurrentMagasin_DataChanged;
					tabFicheStock.EvEventInfo += delegate(object sender, TabFicheStock.EventInfo e)
					{
						infoModele1.ModifInfo(e.InfoCurrentModele);
					};
				}
				_No_Magasin = "0";
				_AllMag = currentMagasin.Checked;
				if (!_AllMag)
				{
					_No_Magasin = currentMagasin.Choix;
				}
				if (IsVisible)
				{
					infoModele1.BrowseRef = tabFicheStock.BrowseCritmod;
					listeAvecBouton1.Text = infoModele1.NomDuModele();
					// The key is refreshed and the list rebuilt only if shop or criteria differ
					// from the last load, e.g. "0/…" after switching from one shop to all shops.
					_noCritmod = StringSQL.GenerationIN(tabFicheStock.GetNoCritmods());
					if (_No_Magasin + "/" + _noCritmod != _cacheRef)
					{
						_cacheRef = _No_Magasin + "/" + _noCritmod;
						listeAvecBouton1.GeneListe();
					}
				}
			}
			base.ContextControlChanged(ContextControl, IsVisible);
		}

		private void Transfert_EventEncrage(object sender, EventArgs e)
		{
			vPanel1.Visible = false;
		}

		private void Transfert_EventFlottant(object sender, EventArgs e)
		{
			vPanel1.Visible = true;
		}

		private void _UpdateData(ref BListViewItem SelectedItem, BListViewItemCollection ItemsList)
		{
			// Sums are grouped per size order, inventory and currency; quarantined inventories are
			// excluded.
			string requete = $"SELECT lt.ordre, i.no_invent, i.libelle, mon.symbole, SUM(ia.qsr), SUM(ia.qsi), SUM(ia.qsr * ia.pamp), SUM(ia.qsi * ia.pamp), AVG(ia.decote) FROM invnewarticle AS ia LEFT JOIN invmagasin AS im USING(no_invmagasin) LEFT JOIN invent AS i ON (i.no_invent = im.no_invent) LEFT JOIN article AS art ON (art.no_article = ia.no_article) LEFT JOIN libtaille AS lt ON (lt.no_libtaille = art.no_libtaille) LEFT JOIN monnaies AS mon ON (mon.no_monnaies = i.no_monnaies) WHERE art.no_critmod IN({_noCritmod})  and i.quarantaine = 0 ";
			if (!_AllMag)
			{
				// Backslashes are doubled and quotes doubled so the shop number stays inside the
				// string literal.
				requete += $"AND im.no_magasin = '{(_No_Magasin ?? "").Replace("\\", "\\\\").Replace("'", "''")}' ";
			}
			// UID 0 yields the size columns and UID 1 the figures; the items list and an empty
			// order-to-column map travel as context data.
			SQLReader lecteur = new SQLReader(new SQLQuery(0, $"SELECT DISTINCT lt.ordre, lt.libelle FROM libtaille AS lt LEFT JOIN modele AS m ON (m.No_Grille_Taille = lt.No_Grille_Taille) LEFT JOIN critmod AS c ON (c.no_modele = m.no_modele) WHERE c.no_critmod IN({_noCritmod}) ORDER BY lt.ordre"), new SQLQuery(1, requete + "GROUP BY lt.ordre, i.no_invent, i.libelle, mon.symbole ORDER BY i.no_invent"));
			lecteur.DatasReady += readData_DatasReady;
			lecteur.BeginExecute(FindForm(), ItemsList, new Dictionary<int, int>());
		}

		private void readData_DatasReady(SQLReader Reader, SQLReaderResult SqlDataResult)
		{
			// The context array follows the order of the extra arguments given to BeginExecute:
			// items first, then the column map.
			BListViewItemCollection items = (BListViewItemCollection)(Reader.ContextData as object[])[0];
			Dictionary<int, int> colonnes = (Dictionary<int, int>)(Reader.ContextData as object[])[1];
			switch (SqlDataResult.Query.UID)
			{
			case 0:
			{
				// Column 0 holds the tree labels; each size adds a column and records its index
				// under the size order.
				listeAvecBouton1.Columns.Clear();
				BColumnHeader colonneInventaire = new BColumnHeader();
				colonneInventaire.Width = 200;
				colonneInventaire.Text = LoadPack.Translate("Inventaire / Informations");
				colonneInventaire.ColAlign = ContentAlignment.MiddleLeft;
				listeAvecBouton1.Columns.Add(colonneInventaire);
				listeAvecBouton1.TreeColumn = colonneInventaire;
				while (SqlDataResult.DataReader.Read())
				{
					Reader.CancelCheck();
					int ordre = SqlDataResult.DataReader.GetInt32(0);
					BColumnHeader colonneTaille = new BColumnHeader();
					colonneTaille.Width = 40;
					colonneTaille.Text = SqlDataResult.DataReader.GetString(1).ToUpper();
					colonneTaille.ColAlign = ContentAlignment.MiddleRight;
					int colonne = listeAvecBouton1.Columns.Add(colonneTaille);
					colonnes.Add(ordre, colonne);
				}
				break;
			}
			case 1:
			{
				// Indices of the current inventory's child rows; they are rebuilt when no_invent
				// changes, which groups correctly because results are ordered by no_invent.
				int[] lignes = new int[7];
				BListViewItem ligneInventaire = null;
				string dernierNoInvent = "";
				bool droitValeurs = SGBDM.Replicateur.CurrentRights.ContainsAll(CSTRights.STOCK_INFORMATION);
				while (SqlDataResult.DataReader.Read())
				{
					Reader.CancelCheck();
					// Stops filling when the list signals an exit.
					if (listeAvecBouton1.Sortie)
					{
						break;
					}
					int ordre = SqlDataResult.DataReader.GetInt32(0);
					int colonne = colonnes[ordre];
					string noInvent = SqlDataResult.DataReader.GetString(1);
					if (noInvent != dernierNoInvent)
					{
						BListViewItem ligne = new BListViewItem(listeAvecBouton1.Columns.Count);
						ligne.data[0].donnee = FormatString.Style(SqlDataResult.DataReader.GetString(2));
						items.AddTree(ligne, null);
						ligneInventaire = ligne;
						dernierNoInvent = noInvent;
						Array values = Enum.GetValues(typeof(ListViewLinesType));
						foreach (ListViewLinesType typeLigne in values)
						{
							// Value rows are added only with the stock information right; their
							// stale slots in lignes are never read because every value write is
							// also guarded by droitValeurs.
							if ((typeLigne != ListViewLinesType.ValeurDiff && typeLigne != ListViewLinesType.ValeurManuel && typeLigne != ListViewLinesType.ValeurOrdi) || droitValeurs)
							{
								ligne = new BListViewItem(listeAvecBouton1.Columns.Count);
								ligne.data[0].donnee = EnumDescription.ReturnDescription(typeLigne);
								lignes[Convert.ToInt32(typeLigne)] = items.AddTree(ligne, ligneInventaire);
							}
						}
					}
					string symbole = SqlDataResult.DataReader.GetString(3);
					int qteStock = SqlDataResult.DataReader.GetInt32(4);
					int qteInventoriee = SqlDataResult.DataReader.GetInt32(5);
					decimal valeurStock = SqlDataResult.DataReader.GetDecimal(6);
					decimal valeurInventoriee = SqlDataResult.DataReader.GetDecimal(7);
					decimal decote = SqlDataResult.DataReader.GetDecimal(8);
					// Zero cells stay blank. For example, stock 5 and counted 3 give a difference
					// of "2", while 4 and 4 leave the difference empty.
					if (qteStock != 0)
					{
						items[lignes[Convert.ToInt32(ListViewLinesType.StockOrdi)]].data[colonne].donnee = qteStock.ToString();
					}
					if (qteInventoriee != 0)
					{
						items[lignes[Convert.ToInt32(ListViewLinesType.StockManuel)]].data[colonne].donnee = qteInventoriee.ToString();
					}
					if (qteStock - qteInventoriee != 0)
					{
						items[lignes[Convert.ToInt32(ListViewLinesType.StockDiff)]].data[colonne].donnee = (qteStock - qteInventoriee).ToString();
					}
					if (droitValeurs)
					{
						if (valeurStock != 0m)
						{
							items[lignes[Convert.ToInt32(ListViewLinesType.ValeurOrdi)]].data[colonne].donnee = ProcedureFormatage.PPrix(CurrentUser.Params, null, valeurStock, symbole);
						}
						if (valeurInventoriee != 0m)
						{
							items[lignes[Convert.ToInt32(ListViewLinesType.ValeurManuel)]].data[colonne].donnee = ProcedureFormatage.PPrix(CurrentUser.Params, null, valeurInventoriee, symbole);
						}
						if (valeurStock - valeurInventoriee != 0m)
						{
							items[lignes[Convert.ToInt32(ListViewLinesType.ValeurDiff)]].data[colonne].donnee = ProcedureFormatage.PPrix(CurrentUser.Params, null, valeurStock - valeurInventoriee, symbole);
						}
					}
					if (decote != 0m)
					{
						// The p2 format shows an average markdown of 0.125 as 12.50 %, with the
						// layout depending on the current culture.
						items[lignes[Convert.ToInt32(ListViewLinesType.Decote)]].data[colonne].donnee = $"{decote:p2}";
					}
				}
				break;
			}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The list fills the space below the top panel, and the dock and float events are wired
		/// last to toggle that panel.
		/// </summary>
		private void InitializeComponent()
		{
			this.vPanel1 = new VegaControl.VPanel();
			this.bStyle1 = new Listes.BStyle();
			this.bStyle2 = new Listes.BStyle();
			this.listeAvecBouton1 = new Listes.ListeAvecBouton();
			base.SuspendLayout();
			this.vPanel1.BackColor = SystemColors.Control;
			this.vPanel1.Dock = DockStyle.Top;
			this.vPanel1.Location = new Point(0, 0);
			this.vPanel1.Name = "vPanel1";
			this.vPanel1.Size = new Size(932, 25);
			this.vPanel1.TabIndex = 0;
			this.vToolTip.SetToolTip(this.vPanel1, "");
			this.listeAvecBouton1.ActiveLecture = false;
			this.listeAvecBouton1.BackColor_ligne1 = Color.FromArgb(220, 232, 255);
			this.listeAvecBouton1.BackColor_ligne2 = SystemColors.Window;
			this.listeAvecBouton1.BClone = null;
			this.listeAvecBouton1.BCreer = null;
			this.listeAvecBouton1.BModifier = null;
			this.listeAvecBouton1.BSelect = null;
			this.listeAvecBouton1.BSupprimer = null;
			this.listeAvecBouton1.ColorDisable = SystemColors.GrayText;
			this.listeAvecBouton1.ColorFondTotal = SystemColors.Window;
			this.listeAvecBouton1.ColorGrille = Color.LightGray;
			this.listeAvecBouton1.ColorPreSelectFond = Color.FromArgb(233, 242, 250);
			this.listeAvecBouton1.ColorSelectContour = SystemColors.Highlight;
			this.listeAvecBouton1.ColorSelectFond = Color.FromArgb(189, 219, 248);
			this.listeAvecBouton1.ColorTotal = SystemColors.WindowText;
			this.listeAvecBouton1.Dock = DockStyle.Fill;
			this.listeAvecBouton1.EnteteTreeView = true;
			this.listeAvecBouton1.ForeColor_ligne1 = SystemColors.WindowText;
			this.listeAvecBouton1.ForeColor_ligne2 = SystemColors.WindowText;
			this.listeAvecBouton1.HeaderCliquable = false;
			this.listeAvecBouton1.Location = new Point(0, 25);
			this.listeAvecBouton1.Metro = false;
			this.listeAvecBouton1.Name = "listeAvecBouton1";
			this.listeAvecBouton1.SelectNiveauTree = 0;
			this.listeAvecBouton1.Size = new Size(932, 288);
			this.listeAvecBouton1.TabIndex = 4;
			this.listeAvecBouton1.TailleHeader = 6;
			this.listeAvecBouton1.Tailleligne = 4;
			this.listeAvecBouton1.TailleSupHeader = 6;
			this.listeAvecBouton1.Text = "listeAvecBouton1";
			this.vToolTip.SetToolTip(this.listeAvecBouton1, "");
			this.listeAvecBouton1.TreeColumn = null;
			this.listeAvecBouton1.TypeFormSaisie = "";
			this.bStyle2.BackColor = Color.White;
			this.bStyle2.CadreColor = Color.Black;
			this.bStyle2.EcritureStyleDefaut = false;
			this.bStyle2.FixFont = true;
			this.bStyle2.Font = new Font("Arial", 8.25f, FontStyle.Italic, GraphicsUnit.Point, 0);
			this.bStyle2.ForeColor = SystemColors.ControlDarkDark;
			this.bStyle2.IconPackImg = null;
			this.bStyle2.IconSize = 32;
			this.bStyle2.SelectBackColor = SystemColors.Highlight;
			this.bStyle2.SelectFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Italic, GraphicsUnit.Point, 0);
			this.bStyle2.SelectForeColor = SystemColors.ControlText;
			this.bStyle1.BackColor = Color.White;
			this.bStyle1.Bordure = AnchorStyles.Top;
			this.bStyle1.CadreColor = SystemColors.ControlDarkDark;
			this.bStyle1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.bStyle1.ForeColor = SystemColors.ControlText;
			this.bStyle1.IconPackImg = null;
			this.bStyle1.IconSize = 32;
			this.bStyle1.SelectBackColor = SystemColors.Highlight;
			this.bStyle1.SelectFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.bStyle1.SelectForeColor = SystemColors.ControlText;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScroll = true;
			base.AutoScrollMinSize = new Size(200, 200);
			this.BackColor = SystemColors.Control;
			base.Controls.Add(this.listeAvecBouton1);
			base.Controls.Add(this.vPanel1);
			base.FormHeight = 300;
			base.FormMinimumSize = new Size(624, 300);
			base.FormSize = new Size(624, 300);
			base.FormWidth = 624;
			base.Name = "InventByModele";
			base.Size = new Size(932, 313);
			base.Titre = "Inventaires";
			this.vToolTip.SetToolTip(this, "");
			base.EventEncrage += Transfert_EventEncrage;
			base.EventFlottant += Transfert_EventFlottant;
			base.ResumeLayout(false);
		}
	}
}
