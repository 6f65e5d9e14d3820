/*
 * Small modal choice windows for the inventory screens, all built on one base form whose bottom
 * strip holds Validate and Cancel. Validate goes through the overridable Valide, which by default
 * closes with OK; Cancel closes with Cancel at once. Most subclasses only collect a choice, a
 * store or a set of barcode files, and expose it as a property that the caller reads after the
 * window closes. The automatic adjustments dialog instead does its work inside Valide and closes
 * only when that work succeeds, so its Inventaire field must be set before it is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AvForm;
using LienSGBDM;
using LoadResources;
using norteRo.Utilitaire.Inventaires;
using VegaControl;
using VegaControl.Templates;

namespace Inventaires
{
    /// <summary>
    /// Fenêtre de choix avec Valider et Annuler, qui se ferme sur son résultat
    /// </summary>
    internal class DialogueInventaire : VForm
    {
        /// <summary>
        /// Protected so that subclasses can reach the button strip.
        /// </summary>
        protected readonly VPanel Bas = new VPanel { Dock = DockStyle.Bottom, Height = 34 };
        /// <summary>
        /// Protected so that a subclass running long work can disable it while the work runs, as
        /// AjustementsAuto does.
        /// </summary>
        protected readonly VButtonTemplate Valider = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Valider, Dock = DockStyle.Right, Width = 90 };

        public DialogueInventaire(string Titre)
        {
            Text = Titre;
            Size = new Size(420, 320);
            StartPosition = FormStartPosition.CenterParent;
            var annuler = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Annuler, Dock = DockStyle.Right, Width = 90 };
            Bas.Controls.AddRange(new Control[] { Valider, annuler });
            Controls.Add(Bas);
            // Validate goes through the virtual Valide so a subclass can run work first or delay
            // the OK close; Cancel needs no such hook.
            Valider.Click += delegate { Valide(); };
            annuler.Click += delegate { Termine(DialogResult.Cancel); };
        }

        protected virtual void Valide()
        {
            Termine(DialogResult.OK);
        }

        /// <summary>
        /// DialogResult is set before Close so that a ShowDialog caller reads the user's choice.
        /// </summary>
        protected void Termine(DialogResult Resultat)
        {
            DialogResult = Resultat;
            Close();
        }
    }

    /// <summary>
    /// Choix du magasin d'une saisie par codes barres
    /// </summary>
    internal class AskMagasin : DialogueInventaire
    {
        /// <summary>
        /// The items are KeyValuePair values: the Value text is displayed and the Key, the store
        /// number as a string, is the selected value.
        /// </summary>
        private readonly ComboBox _Magasins = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Value", ValueMember = "Key" };

        public AskMagasin()
            : base(LoadPack.Translate("Magasin de la saisie"))
        {
            Height = 110;
            Controls.Add(_Magasins);
            var magasins = new List<KeyValuePair<string, string>>();
            // Only stores not in quarantine are listed, ordered by code, each labelled "code -
            // name".
            new ContexteFrontEnd(null).SQLReader("SELECT no_magasin, code_magasin || ' - ' || nom FROM magasin WHERE quarantaine = 0 ORDER BY code_magasin",
                r => magasins.Add(new KeyValuePair<string, string>(r.DataReader.GetString(0), r.DataReader.GetString(1))));
            _Magasins.DataSource = magasins;
        }

        public string No_Magasin
        {
            // Convert.ToString turns a null SelectedValue into an empty string, which is what the
            // caller gets when no store is listed.
            get { return Convert.ToString(_Magasins.SelectedValue); }
        }
    }

    /// <summary>
    /// Confirmation de la clôture
    /// </summary>
    internal class AlertMessage : DialogueInventaire
    {
        public AlertMessage()
            : base(LoadPack.Translate("Clôture et archivage"))
        {
            Height = 160;
            Controls.Add(new VExplainations { Dock = DockStyle.Fill, ForeColor = Color.DarkRed, Text = LoadPack.Translate(
                "La clôture valide les ajustements : le stock des articles prend les quantités ajustées et l'inventaire ne pourra plus être modifié.\nVoulez-vous clôturer l'inventaire ?") });
        }
    }

    /// <summary>
    /// Ajustements automatiques : pour chaque modèle, l'ajustement de chaque taille amène le stock à la date à la quantité inventoriée
    /// </summary>
    internal class AjustementsAuto : DialogueInventaire
    {
        /// <summary>
        /// Must be set before Valide runs; it supplies the inventory number, the loading of each
        /// model and the writing of its adjustments.
        /// </summary>
        public MetierInventaire Inventaire;

        public AjustementsAuto()
            : base(LoadPack.Translate("Ajustements automatiques"))
        {
            Height = 160;
            Controls.Add(new VExplainations { Dock = DockStyle.Fill, Text = LoadPack.Translate(
                "Les ajustements de tous les modèles de l'inventaire vont être calculés : le stock à la date de l'inventaire prendra les quantités inventoriées.") });
        }

        protected override void Valide()
        {
            // Disabled so a second click cannot start another run while this one is going; the
            // error callback turns it back on and returns false.
            Valider.Enabled = false;
            SGBDM.Action(this, c =>
            {
                // Handles one model-criterion of the inventory at a time, in number order.
                // CancelCheck lets the progress window stop the run between two models, but models
                // already handled have been sent by then.
                foreach (long critmod in c.SqlQueryListInt64("SELECT no_critmod FROM invnewcritmod WHERE no_invent = " + Inventaire.GetInventNoInvent() + " ORDER BY no_critmod"))
                {
                    c.ProgressTraitment.CancelCheck();
                    // LoadAjust true fills QSB with the stock at the inventory date; the size
                    // entries of every store are flattened into one list.
                    var saisies = Inventaire.LoadCritmod(c, critmod.ToString(), true).Entetes.Values.SelectMany(e => e.Datas.Values).ToList();
                    foreach (var saisie in saisies)
                        saisie.QSA = saisie.QSI - saisie.QSB;
                    Inventaire.AjustementAutomatique(c, critmod, saisies);
                }
            }, t => Termine(DialogResult.OK), (t, e) => { Valider.Enabled = true; return false; }, LoadPack.Translate("Ajustements automatiques"));
        }
    }

    /// <summary>
    /// Choix de fichiers de codes barres : ceux des autres inventaires pas encore clôturés (Mode 1), ou ceux de l'inventaire (Mode 2)
    /// </summary>
    internal class ListBon : DialogueInventaire
    {
        /// <summary>
        /// CheckOnClick makes a single click toggle a file.
        /// </summary>
        private readonly CheckedListBox _Fichiers = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };

        public ListBon(int Mode, long NoInvent)
            : base(LoadPack.Translate(Mode == 1 ? "Reprendre la saisie d'un autre inventaire" : "Retirer des saisies par code barres"))
        {
            Controls.Add(_Fichiers);
            // Index 0 is laid out last, so the Fill list takes only the space that the bottom
            // strip leaves.
            Controls.SetChildIndex(_Fichiers, 0);
            // Mode 1 lists files of other inventories not in quarantine whose state is below
            // EnCloture; any other mode lists this inventory's own files. Files are newest first,
            // labelled inventory / store / file (date).
            new ContexteFrontEnd(null).SQLReader("SELECT eb.no_entinvbar, i.libelle || ' / ' || m.nom || ' / ' || eb.libelle || ' (' || to_char(eb.date, 'DD/MM/YYYY HH24:MI') || ')' " +
                "FROM entinvbar AS eb JOIN invent AS i USING(no_invent) JOIN magasin AS m ON (m.no_magasin = eb.no_magasin) WHERE i.quarantaine = 0 AND eb.no_invent " +
                (Mode == 1 ? "<> " + NoInvent + " AND i.state < " + (int)InventaireStates.EnCloture : "= " + NoInvent) + " ORDER BY eb.date DESC",
                r => _Fichiers.Items.Add(new KeyValuePair<string, string>(r.DataReader.GetString(0), r.DataReader.GetString(1))));
            _Fichiers.DisplayMember = "Value";
        }

        public string[] NoEntInvBars
        {
            // Returns the file numbers of the checked items, or an empty array when none is
            // checked.
            get { return _Fichiers.CheckedItems.Cast<KeyValuePair<string, string>>().Select(f => f.Key).ToArray(); }
        }
    }
}
