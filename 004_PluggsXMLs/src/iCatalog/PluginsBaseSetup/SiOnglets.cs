/*
 * Tabs that edit a record's per-site Internet data. The user picks a site, and each field control
 * added with AddTexte or AddCase shows and writes one column of that site's row. SiOnglet holds
 * the controls and their display delegates, while subclasses supply the plugin and the row access:
 * SiTableOnglet through PMSiTable on si_<table>, CategorieOnglet through PMSiCategorie by category
 * number. Reloading the record or choosing a site refreshes every field with _Affichage set, so
 * display does not write back. A field edit writes its value to the site's row, which is created
 * if needed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AvTextBox;
using LoadResources;
using Parametre;
using RepGestionBase.Replication;
using RepMetier;
using sydaZo.PluginMetier.PluginTable;
using VegaControl;

namespace iCatalog.PluginsBaseSetup
{
    /// <summary>
    /// Onglet des données Internet d'une fiche pour le site choisi : chaque contrôle écrit sa colonne dans la ligne du site
    /// </summary>
    public abstract class SiOnglet : AvForm.FormFlottante.TabForm, IPluginMetier
    {
        protected readonly AvRechFile avRechFileSite = new AvRechFile { TableToUse = AvRechFile.table.si_site, Width = 300 };
        private readonly FlowLayoutPanel _Champs = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        /// <summary>
        /// One delegate per field. Each one shows that field's value for a given row.
        /// </summary>
        private readonly List<Action<MagicNumber>> _Affiche = new List<Action<MagicNumber>>();
        private bool _Affichage;

        protected abstract PluginMetier Metier { get; }

        protected abstract MagicNumber AddSiSite(long NoSiSite);

        protected abstract object GetValeur(MagicNumber MagicSi, string Champ);

        protected abstract void SetValeur(MagicNumber MagicSi, string Champ, object Valeur);

        public List<PluginMetier> PluginMetiers
        {
            get { return new List<PluginMetier> { Metier }; }
        }

        protected SiOnglet(string Titre)
        {
            this.Titre = Titre;
            _Champs.Controls.Add(new VLabel { Text = LoadPack.Translate("Site Internet :"), AutoSize = true });
            _Champs.Controls.Add(avRechFileSite);
            Controls.Add(_Champs);
            avRechFileSite.DataValidated += (s, e) => RefreshUI();
            // Metier is first read here, inside the base constructor, so the subclass getter
            // creates its plugin at this point. Table and Numero must not depend on the subclass
            // constructor.
            Metier.EvSetData += (s, e) =>
            {
                // An empty site choice is replaced by the user's default website.
                if (avRechFileSite.Choix == "")
                    avRechFileSite.Choix = CurrentUser.Params.LocalComportement.NoWebsiteDefaut;
                RefreshUI();
            };
        }

        /// <summary>
        /// Saisie d'un texte (colonne texte)
        /// </summary>
        protected void AddTexte(string Titre, string Champ, bool Multiligne = false)
        {
            var texte = new VTextBox { Name = Champ, Width = 500, Multiline = Multiligne, Height = Multiligne ? 100 : 20, ScrollBars = Multiligne ? ScrollBars.Vertical : ScrollBars.None };
            _Champs.Controls.Add(new VLabel { Text = Titre, AutoSize = true });
            _Champs.Controls.Add(texte);
            // A null value displays as "".
            _Affiche.Add(m => texte.Text = Convert.ToString(GetValeur(m, Champ)));
            // Every keystroke is written to the row.
            texte.TextChanged += (s, e) => Ecrit(Champ, texte.Text);
        }

        /// <summary>
        /// Case à cocher (colonne entière 0/1)
        /// </summary>
        protected void AddCase(string Titre, string Champ)
        {
            var coche = new VCheckBox { Name = Champ, Text = Titre, AutoSize = true };
            _Champs.Controls.Add(coche);
            // Null counts as 0. Any positive value is shown checked, and the case writes back 1 or
            // 0.
            _Affiche.Add(m => coche.Checked = Convert.ToInt32(GetValeur(m, Champ) ?? 0) > 0);
            coche.CheckedChanged += (s, e) => Ecrit(Champ, coche.Checked ? 1 : 0);
        }

        private void Ecrit(string Champ, object Valeur)
        {
            // For SiTableOnglet, site 0 gives a null row and the write is ignored.
            if (!_Affichage)
                SetValeur(AddSiSite(avRechFileSite.ChoixNo), Champ, Valeur);
        }

        private void RefreshUI()
        {
            // For a chosen site this creates the site's row if it is missing. The fields are
            // enabled only when a row exists; the site picker and the labels always stay enabled.
            MagicNumber magic = AddSiSite(avRechFileSite.ChoixNo);
            _Affichage = true;
            foreach (var affiche in _Affiche)
                affiche(magic);
            _Affichage = false;
            _Champs.Enabled = true;
            foreach (Control champ in _Champs.Controls)
                if (champ != avRechFileSite && !(champ is VLabel))
                    champ.Enabled = magic != null;
        }
    }

    /// <summary>
    /// Onglet d'une table si_&lt;table&gt;
    /// </summary>
    public abstract class SiTableOnglet : SiOnglet
    {
        private PMSiTable _PMSiTable;

        protected SiTableOnglet(string Titre) : base(Titre)
        {
        }

        protected abstract string Table { get; }

        protected override PluginMetier Metier
        {
            get { return _PMSiTable ?? (_PMSiTable = new PMSiTable(Table)); }
        }

        protected override MagicNumber AddSiSite(long NoSiSite)
        {
            // _PMSiTable is non-null here because the base constructor already read Metier.
            return _PMSiTable.AddSiSite(NoSiSite);
        }

        protected override object GetValeur(MagicNumber MagicSi, string Champ)
        {
            return _PMSiTable.GetValeur(MagicSi, Champ);
        }

        protected override void SetValeur(MagicNumber MagicSi, string Champ, object Valeur)
        {
            _PMSiTable.SetValeur(MagicSi, Champ, Valeur);
        }
    }

    /// <summary>
    /// Onglet d'une catégorie (1 à 4), par PMSiCategorie
    /// </summary>
    public abstract class CategorieOnglet : SiOnglet
    {
        private PMSiCategorie _PMSiCategorie;

        protected CategorieOnglet() : base(LoadPack.Translate("Internet"))
        {
            AddTexte(LoadPack.Translate("Libellé"), "libelle");
            AddTexte(LoadPack.Translate("URL simplifiée"), "smart_url");
            AddTexte(LoadPack.Translate("Résumé"), "summary");
            AddTexte(LoadPack.Translate("Description"), "description", true);
        }

        protected abstract byte Numero { get; }

        protected override PluginMetier Metier
        {
            get { return _PMSiCategorie ?? (_PMSiCategorie = new PMSiCategorie(Numero)); }
        }

        protected override MagicNumber AddSiSite(long NoSiSite)
        {
            return _PMSiCategorie.AddSiCategorie(NoSiSite);
        }

        protected override object GetValeur(MagicNumber MagicSi, string Champ)
        {
            if (MagicSi == null)
                return null;
            // Any name other than the three listed is treated as the description, whose lines are
            // joined with "\r\n".
            switch (Champ)
            {
                case "libelle": return _PMSiCategorie.GetSiCategorieLibelle(MagicSi);
                case "smart_url": return _PMSiCategorie.GetSiCategorieSmartURL(MagicSi);
                case "summary": return _PMSiCategorie.GetSiCategorieSummary(MagicSi);
                default: return string.Join("\r\n", _PMSiCategorie.GetSiCategorieDescription(MagicSi));
            }
        }

        protected override void SetValeur(MagicNumber MagicSi, string Champ, object Valeur)
        {
            // Values are cast to string, so only AddTexte fields fit here; an AddCase value (an
            // int) would fail the cast.
            switch (Champ)
            {
                case "libelle": _PMSiCategorie.SetSiCategorieLibelle(MagicSi, (string)Valeur); break;
                case "smart_url": _PMSiCategorie.SetSiCategorieSmartURL(MagicSi, (string)Valeur); break;
                case "summary": _PMSiCategorie.SetSiCategorieSummary(MagicSi, (string)Valeur); break;
                default: _PMSiCategorie.SetSiCategorieDescription(MagicSi, (string)Valeur); break;
            }
        }
    }

    /// <summary>
    /// Each class only chooses the category number given to PMSiCategorie.
    /// </summary>
    public class Categorie1 : CategorieOnglet { protected override byte Numero => 1; }
    public class Categorie2 : CategorieOnglet { protected override byte Numero => 2; }
    public class Categorie3 : CategorieOnglet { protected override byte Numero => 3; }
    public class Categorie4 : CategorieOnglet { protected override byte Numero => 4; }

    /// <summary>
    /// Onglet d'un niveau (1 à 4) : libellé, nom générique et couleur sur le site
    /// </summary>
    public abstract class NiveauOnglet : SiTableOnglet
    {
        protected NiveauOnglet() : base(LoadPack.Translate("Internet"))
        {
            AddTexte(LoadPack.Translate("Libellé"), "libelle");
            AddTexte(LoadPack.Translate("Nom générique"), "generic_name");
            AddTexte(LoadPack.Translate("Code couleur (#RRVVBB)"), "code_couleur");
        }
    }

    /// <summary>
    /// Each class only chooses the parent table, whose rows live in si_niveauN.
    /// </summary>
    public class Niveau1 : NiveauOnglet { protected override string Table => "niveau1"; }
    public class Niveau2 : NiveauOnglet { protected override string Table => "niveau2"; }
    public class Niveau3 : NiveauOnglet { protected override string Table => "niveau3"; }
    public class Niveau4 : NiveauOnglet { protected override string Table => "niveau4"; }

    /// <summary>
    /// Onglet d'un magasin : son stock est-il publié sur le site
    /// </summary>
    public class Magasin : SiTableOnglet
    {
        public Magasin() : base(LoadPack.Translate("Internet"))
        {
            // Stored as 0 or 1 in the published column of si_magasin.
            AddCase(LoadPack.Translate("Publier le stock de ce magasin"), "published");
        }

        protected override string Table => "magasin";
    }

    /// <summary>
    /// Site label and multiline description of a brand, in si_marque.
    /// </summary>
    public class Marque : SiTableOnglet
    {
        public Marque() : base(LoadPack.Translate("Internet"))
        {
            AddTexte(LoadPack.Translate("Libellé"), "libelle");
            AddTexte(LoadPack.Translate("Description"), "description", true);
        }

        protected override string Table => "marque";
    }

    /// <summary>
    /// Site label of a theme, in si_theme.
    /// </summary>
    public class Theme : SiTableOnglet
    {
        public Theme() : base(LoadPack.Translate("Internet"))
        {
            AddTexte(LoadPack.Translate("Libellé"), "libelle");
        }

        protected override string Table => "theme";
    }

    /// <summary>
    /// Site label, summary and multiline description of a model, in si_modele.
    /// </summary>
    public class Modele : SiTableOnglet
    {
        public Modele() : base(LoadPack.Translate("Internet"))
        {
            AddTexte(LoadPack.Translate("Libellé"), "libelle");
            AddTexte(LoadPack.Translate("Résumé"), "summary");
            AddTexte(LoadPack.Translate("Description"), "description", true);
        }

        protected override string Table => "modele";
    }
}
