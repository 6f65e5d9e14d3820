/*
 * Barcode tools for inventories. ControlCode turns a typed or scanned code into a model-criterion
 * and raises an event carrying it. SaisieInventaire collects codes for one barcode file, either
 * scanned one by one or imported from a terminal file, and on Validate sends them to the
 * replicator as lines of that file. ListeSaisieInv lists an inventory's files with their line
 * counts. Its update button hands the selected file to MAJInventaire, which asks the replicator to
 * run the MAJINVBAR treatment on it and then refreshes the list when that finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AvForm;
using DesignProgress;
using LienSGBDM;
using LoadResources;
using RepClient;
using RepGestionBase;
using RepGestionBase.Replication;
using VegaControl;
using VegaControl.Templates;
using static RepCommon.Constantes;

namespace LectureCodeBarres
{
    public enum TypeRecherche
    {
        Modele
    }

    /// <summary>
    /// Recherche par code (code barres lu par un lecteur clavier, ou référence du modèle) : Entrée lance la recherche,
    /// EvRechercheTerminee rend le modèle-critère trouvé (RetourArticle)
    /// </summary>
    public class ControlCode : UserControl
    {
        public event EventHandler<norteRo.EventArgsSelect> EvRechercheTerminee;

        private readonly VTextBox _Code = new VTextBox { Dock = DockStyle.Fill };

        public string Champs { get; set; } = "";
        public LienSGBDM.UIs.FileSchema FileSchema { get; set; }
        public bool ForceColor { get; set; }
        public bool KeepDisplay { get; set; }
        public bool SupportTransparency { get; set; }
        public string TextInterieur { get; set; } = "";
        public TypeRecherche TypeRecherche { get; set; }

        public ControlCode()
        {
            Controls.Add(_Code);
            Height = _Code.Height;
            _Code.KeyDown += (s, e) =>
            {
                // Other keys and blank text are ignored, so a scanner that types the code and then
                // Enter starts one search per scan.
                if (e.KeyCode != Keys.Enter || _Code.Text.Trim() == "")
                    return;
                // Keeps the Enter from reaching the text box once it has been handled.
                e.SuppressKeyPress = true;
                Recherche(_Code.Text.Trim());
            };
        }

        private void Recherche(string Code)
        {
            // The code is upper-cased and passed through AddSlash before it goes into the query;
            // with upper() on the columns as well, the match ignores case.
            string code = RepCommon.StringSQL.AddSlash(Code.ToUpper());
            // Barcodes and model references are both searched. LIMIT 1 applies to the whole union,
            // so at most one number comes back; for a reference, the branch is ordered so it gives
            // the model's lowest critmod.
            List<long> trouves = new ContexteFrontEnd(null).SqlQueryListInt64("SELECT cc.no_critmod FROM code AS co JOIN critcode AS cc USING(no_code) WHERE upper(co.code) = '" + code +
                "' UNION ALL (SELECT cm.no_critmod FROM critmod AS cm JOIN modele AS m USING(no_modele) WHERE upper(m.code_modele) = '" + code + "' ORDER BY cm.no_critmod) LIMIT 1");
            // On no match the typed text is kept, so the user can correct it.
            if (trouves.Count == 0)
            {
                MessageBox.Show(FindForm(), LoadPack.StringFormat("Aucun modèle pour le code « {0} »", Code), LoadPack.Translate("Recherche"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // On success the box is emptied, ready for the next scan, unless KeepDisplay is set.
            if (!KeepDisplay)
                _Code.Text = "";
            // Listeners find the result as a RetourArticle in EventArgsSelect.Parametre.
            EvRechercheTerminee?.Invoke(this, new norteRo.EventArgsSelect { Parametre = new norteRo.QueVeuxTu.RetourArticle { No_CritMod = trouves[0] } });
        }
    }
}

namespace SaisieCodeBarres.Inventaire
{
    /// <summary>
    /// Fichier de codes barres d'un inventaire pour un magasin (Reference : son no_entinvbar)
    /// </summary>
    public class DatasInv
    {
        public string No_Magasin = "";
        public string No_Inventaire = "";
        public string Libelle = "";
        /// <summary>
        /// The barcode file number (no_entinvbar); every line sent is attached to it.
        /// </summary>
        public string Reference = "";
    }

    /// <summary>
    /// Saisie par codes barres dans un fichier d'inventaire : codes lus un à un (lecteur clavier) ou fichier d'un terminal
    /// (une ligne "code" ou "code;quantité" par article) ; Valider enregistre les lignes dans le fichier NoEntInvBar
    /// </summary>
    public class SaisieInventaire : VForm
    {
        private readonly DatasInv _Datas;
        private readonly VTextBox _Code = new VTextBox { Dock = DockStyle.Top };
        private readonly ListBox _Lignes = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        /// <summary>
        /// Entries are kept in reading order with duplicates. Scanning the same code twice gives
        /// two lines of 1, which are summed when the file is integrated.
        /// </summary>
        private readonly List<KeyValuePair<string, int>> _Saisies = new List<KeyValuePair<string, int>>();

        public SaisieInventaire(DatasInv Datas)
        {
            _Datas = Datas;
            Text = LoadPack.StringFormat("Saisie par codes barres : {0}", Datas.Libelle);
            Size = new System.Drawing.Size(420, 420);
            var bas = new VPanel { Dock = DockStyle.Bottom, Height = 34 };
            var importer = new VButton { Text = LoadPack.Translate("Importer un fichier..."), Dock = DockStyle.Left, Width = 140 };
            var valider = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Valider, Dock = DockStyle.Right, Width = 90 };
            var annuler = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Annuler, Dock = DockStyle.Right, Width = 90 };
            bas.Controls.AddRange(new Control[] { importer, valider, annuler });
            // _Lignes comes first in the collection, so it is laid out last and fills what the top
            // box and bottom strip leave.
            Controls.AddRange(new Control[] { _Lignes, _Code, bas });
            _Code.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.Enter || _Code.Text.Trim() == "")
                    return;
                e.SuppressKeyPress = true;
                // A scanned code always counts for one piece.
                Ajoute(_Code.Text.Trim(), 1);
                _Code.Text = "";
            };
            importer.Click += delegate
            {
                using (var choix = new OpenFileDialog { Title = LoadPack.Translate("Fichier du terminal") })
                    if (choix.ShowDialog(this) == DialogResult.OK)
                        Importe(choix.FileName);
            };
            valider.Click += delegate { Enregistre(); };
            // Closes without sending anything, so the scanned codes are lost.
            annuler.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
        }

        public string NoEntInvBar
        {
            get { return _Datas.Reference; }
        }

        private void Ajoute(string Code, int Qte)
        {
            _Saisies.Add(new KeyValuePair<string, int>(Code, Qte));
            // Inserted at the top so the latest read is visible, shown as "quantity x code".
            _Lignes.Items.Insert(0, Qte + " x " + Code);
        }

        /// <summary>
        /// Lignes du fichier d'un terminal : "code" ou "code;quantité" (ou séparés par une tabulation)
        /// </summary>
        public void Importe(string Fichier)
        {
            // Each line is trimmed and blank lines are skipped.
            foreach (string ligne in File.ReadAllLines(Fichier).Select(l => l.Trim()).Where(l => l != ""))
            {
                // Semicolon, tab and comma all split a line: "1234;3" gives code 1234 with
                // quantity 3.
                string[] champs = ligne.Split(';', '\t', ',');
                int qte;
                // A missing or non-numeric quantity counts as 1, so "1234" and "1234;x" both add
                // one; a parsed quantity, even 0 or negative, is kept as written.
                Ajoute(champs[0].Trim(), champs.Length > 1 && int.TryParse(champs[1].Trim(), out qte) ? qte : 1);
            }
        }

        private void Enregistre()
        {
            // One InvCode instruction per entry, tied to this file's reference.
            var instructions = new Instructions();
            instructions.AddRange(_Saisies.Select(s => GestionBase.Add.InvCode(s.Key, s.Value, _Datas.Reference)));
            SGBDM.Action(this, c =>
            {
                // With no entries nothing is sent, but the window still closes with OK.
                if (instructions.Count > 0)
                    c.SendToReplicateur(100, instructions, RepPriorities.User, JobTypes.Admin, new[] { _Datas.No_Magasin });
            }, t =>
            {
                // Only the success callback closes the window; no error callback is given here.
                DialogResult = DialogResult.OK;
                Close();
            }, null, LoadPack.Translate("Enregistrement des codes barres"));
        }
    }
}

namespace SaisieCodeBarres.MajBar
{
    /// <summary>
    /// Intégration d'un fichier de codes barres à son inventaire par le réplicateur (traitement MAJINVBAR)
    /// </summary>
    public class MAJInventaire
    {
        /// <summary>
        /// Relays the completion of the underlying Traitment so the caller can react, for example
        /// by refreshing a list.
        /// </summary>
        public event Traitment.TraitmentCompleteEventHandler TraitmentCompleteEventHandler;

        public void Run(IWin32Window Owner, string NoEntInvBar)
        {
            var t = new Traitment(LoadPack.Translate("Mise à jour de l'inventaire"));
            // Runs inside the traitment. It sends a TRAITMENT query naming MAJINVBAR, the file
            // number and fixed OFF NUR options. Any answer other than OK is thrown as a
            // RepException and reaches the completion handler as Error.
            t.TraitmentProc += (Source, Stats) =>
            {
                RepMessage rep = SGBDM.Replicateur.Send(Source, VNWPacket.BuildQuery("TRAITMENT", "MAJINVBAR " + NoEntInvBar + " OFF NUR"));
                if (rep.AnswerCode != Codes.OK)
                    throw new RepException(rep);
            };
            // The ref flag is passed through so a listener can mark the exception as handled.
            t.TraitmentComplete += (Traitment Source, Exception Error, ref bool ExceptionHandled) => TraitmentCompleteEventHandler?.Invoke(Source, Error, ref ExceptionHandled);
            t.BeginExecute(Owner);
        }
    }
}

namespace SaisieCodeBarres
{
    /// <summary>
    /// Fichiers de codes barres d'un inventaire, avec leurs lignes non intégrées ; "Mettre à jour" les intègre (InvSelectionButton)
    /// </summary>
    public class ListeSaisieInv : VForm
    {
        /// <summary>
        /// The LEFT JOIN keeps files that have no line yet. Grouping is needed for the COUNT and
        /// SUM columns, and each row's reference is the file number.
        /// </summary>
        private readonly Browse.Browse _Fichiers = new Browse.Browse { Dock = DockStyle.Fill, SqlChampDeReference = "eb.no_entinvbar", ActiveGroupeBy = true,
            SqlAddTable = "entinvbar AS eb JOIN magasin AS m ON (m.no_magasin = eb.no_magasin) LEFT JOIN invcode AS ic USING(no_entinvbar)" };
        private readonly VButton _MettreAJour = new VButton { Text = LoadPack.Translate("Mettre à jour"), Dock = DockStyle.Bottom, Visible = false };
        private string _NoInvent = "";

        public ListeSaisieInv()
        {
            Text = LoadPack.Translate("Mise à jour en différé des saisies par codes barres");
            Size = new System.Drawing.Size(640, 360);
            _Fichiers.Columns.AddRange(new Listes.BColumnHeader[]
            {
                new Browse.BrowseColumnHeader { ChampSQL = "eb.date", Text = LoadPack.Translate("Date"), Width = 130 },
                new Browse.BrowseColumnHeader { ChampSQL = "m.nom", Text = LoadPack.Translate("Magasin"), Width = 150 },
                new Browse.BrowseColumnHeader { ChampSQL = "eb.libelle", Text = LoadPack.Translate("Fichier"), Width = 180 },
                new Browse.BrowseColumnHeader { ChampSQL = "COUNT(ic.no_invcode)", Text = LoadPack.Translate("Lignes"), Width = 60 },
                new Browse.BrowseColumnHeader { ChampSQL = "COUNT(ic.no_invcode) - SUM(COALESCE(ic.integre, 0))", Text = LoadPack.Translate("A intégrer"), Width = 70 }
            });
            Controls.AddRange(new Control[] { _Fichiers, _MettreAJour });
            _MettreAJour.Click += delegate
            {
                // Does nothing unless a row is selected.
                if (!_Fichiers.SelectValide())
                    return;
                var maj = new MajBar.MAJInventaire();
                // The list is regenerated when the treatment ends, whether it succeeded or failed.
                maj.TraitmentCompleteEventHandler += (Traitment Source, Exception Error, ref bool ExceptionHandled) => _Fichiers.GeneListe();
                maj.Run(this, Convert.ToString(_Fichiers.ChampDeReference));
            };
            // The list is generated on Load, so NoInvent must be set before the window is shown
            // for the filter to apply.
            Load += delegate { _Fichiers.GeneListe(); };
        }

        public string NoInvent
        {
            get { return _NoInvent; }
            set
            {
                _NoInvent = value;
                // Convert.ToInt64 gives 0 for a null value and throws on an empty or non-numeric
                // string.
                _Fichiers.SqlAddWhere = "eb.no_invent = " + Convert.ToInt64(value);
            }
        }

        /// <summary>
        /// The update button is hidden unless a caller sets this.
        /// </summary>
        public bool InvSelectionButton
        {
            get { return _MettreAJour.Visible; }
            set { _MettreAJour.Visible = value; }
        }
    }
}
