/*
 * Finds a record of the table named by TableToUse. The typed text is matched against the code
 * column for stores and salespeople, or against libelle otherwise, and the matching no_<table> key
 * becomes Choix. The button opens a Browse list in a modal window instead. Every lookup reads the
 * replicator database and leaves out quarantined rows and IgnoreRef. Setting Choix fills the text
 * with that record's code or label. DataValidated is raised when the key changes or after a choice
 * made with the button, and AvValidated after every validation of the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Listes;
using Npgsql;
using RepCommon;
using VegaControl.Templates;

namespace AvTextBox
{
    /// <summary>
    /// Recherche d'une fiche d'une table : le code ou libellé saisi, ou choisi dans la liste du bouton ;
    /// Choix est le numéro de la fiche
    /// </summary>
    public class AvRechFile : UserControl
    {
        /// <summary>
        /// Member names are lowercased to form the table name, so SI_SITE, an alias of si_site,
        /// yields "si_site" and the key "no_si_site".
        /// </summary>
        public enum table
        {
            si_site,
            SI_SITE = si_site,
            groupe_client,
            type_carte,
            vendeur,
            magasin,
            sous_famille,
            modele
        }

        public event EventHandler DataValidated;

        public event EventHandler AvValidated;

        public event Templates.ManagingParent.SelectEventHandler ApresSelectionParBouton;

        public table TableToUse { get; set; }

        /// <summary>
        /// Fiche à ne pas proposer
        /// </summary>
        public string IgnoreRef { get; set; } = "";

        /// <summary>
        /// Taille de la fenêtre de choix
        /// </summary>
        public Size FormSize { get; set; }

        private readonly TextBox _Texte = new TextBox { Dock = DockStyle.Fill };
        private readonly Button _Bouton = new Button { Dock = DockStyle.Right, Width = 24, Text = "..." };
        /// <summary>
        /// Holds "" when nothing is chosen, never null.
        /// </summary>
        private string _Choix = "";

        public AvRechFile()
        {
            Controls.Add(_Texte);
            Controls.Add(_Bouton);
            Height = _Texte.Height;
            _Bouton.Click += delegate { ChoixParBouton(); };
            _Texte.Validated += delegate
            {
                // Blank text clears the choice. Otherwise column 0, the key, of a row whose code
                // or label equals the trimmed text is used, or "" when no row matches or there is
                // no database.
                string choix = _Texte.Text.Trim() == "" ? "" : Cherche(Champ() + " = '" + StringSQL.AddSlash(_Texte.Text.Trim()) + "'", 0) ?? "";
                if (choix != _Choix)
                {
                    _Choix = choix;
                    DataValidated?.Invoke(this, EventArgs.Empty);
                }
                AvValidated?.Invoke(this, EventArgs.Empty);
            };
        }

        public int MaxLength
        {
            get { return _Texte.MaxLength; }
            set { _Texte.MaxLength = value; }
        }

        public string Choix
        {
            get { return _Choix; }
            set
            {
                _Choix = value ?? "";
                // Reads column 1, the display field. For magasin, Choix "12" looks up code_magasin
                // where no_magasin = '12'. An unknown key leaves the text empty but keeps the key.
                _Texte.Text = _Choix == "" ? "" : Cherche(Cle() + " = '" + StringSQL.AddSlash(_Choix) + "'", 1) ?? "";
            }
        }

        public long ChoixNo
        {
            // Returns 0 when empty. A key that is not numeric makes Convert.ToInt64 throw.
            get { return _Choix == "" ? 0 : Convert.ToInt64(_Choix); }
        }

        /// <summary>
        /// Vrai si une fiche existante est choisie ; sinon le signale si Message
        /// </summary>
        public bool CheckMustExist(bool Message)
        {
            if (_Choix != "")
                return true;
            if (Message)
                new VegaControl.VCtrlHotSpot(_Texte, 150994945);
            return false;
        }

        private string Table()
        {
            return TableToUse.ToString().ToLower();
        }

        private string Cle()
        {
            return "no_" + Table();
        }

        private string Champ()
        {
            // Stores and salespeople are searched by code_magasin or code_vendeur; the other
            // tables are searched by libelle.
            switch (TableToUse)
            {
                case table.magasin:
                case table.vendeur:
                    return "code_" + Table();
                default:
                    return "libelle";
            }
        }

        private string Condition()
        {
            // For example, IgnoreRef "4" on vendeur gives "quarantaine = 0 AND no_vendeur <> '4'".
            return "quarantaine = 0" + (IgnoreRef != "" ? " AND " + Cle() + " <> '" + StringSQL.AddSlash(IgnoreRef) + "'" : "");
        }

        private string Cherche(string Where, int Colonne)
        {
            if (LienSGBDM.SGBDM.Replicateur == null)
                return null;
            using (var cnx = new NpgsqlConnection(LienSGBDM.SGBDM.Replicateur.ConnectionString))
            {
                cnx.Open();
                // Returns the first row read, or null when none is found. The query has no ORDER
                // BY, so with several matches the row chosen is not fixed.
                using (var reader = new NpgsqlCommand("SELECT " + Cle() + ", " + Champ() + " FROM " + Table() + " WHERE " + Condition() + " AND " + Where, cnx).ExecuteReader())
                    return reader.Read() ? Convert.ToString(reader.GetValue(Colonne)) : null;
            }
        }

        private void ChoixParBouton()
        {
            // Uses the same table, key and condition as the typed lookup, so the list offers the
            // same records.
            var liste = new Browse.Browse { Dock = DockStyle.Fill, SqlAddTable = Table(), SqlChampDeReference = Cle(), SqlAddWhere = Condition() };
            liste.Columns.Add(new Browse.BrowseColumnHeader { ChampSQL = Champ(), Text = LoadResources.LoadPack.Translate("Libellé"), Width = 250 });
            var valider = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Selectionner, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // The client size is 300 x 350 when FormSize is empty.
            using (var fenetre = new AvForm.VForm { Text = LoadResources.LoadPack.Translate("Choix"), StartPosition = FormStartPosition.CenterParent,
                ClientSize = FormSize.IsEmpty ? new Size(300, 350) : FormSize, AcceptButton = valider })
            {
                fenetre.Controls.Add(liste);
                fenetre.Controls.Add(valider);
                liste.DoubleClick += delegate { fenetre.DialogResult = DialogResult.OK; };
                // Generated on Load so that the current choice is preselected. Null lets Browse
                // keep its own fallback.
                fenetre.Load += delegate { liste.GeneListe(_Choix == "" ? null : _Choix); };
                // On cancel or without a valid selection the choice stays unchanged. Otherwise the
                // Choix setter also refreshes the text, and DataValidated is raised even if the
                // same record was chosen again.
                if (fenetre.ShowDialog(FindForm()) != DialogResult.OK || !liste.SelectValide())
                    return;
                Choix = Convert.ToString(liste.ChampDeReference);
                ApresSelectionParBouton?.Invoke(this, new BrowseEventDataArgs { ChampsDeSelection = new[] { liste.ChampDeReference } });
                DataValidated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
