/*
 * Provides edit forms for base reference tables. Each subclass names a table and the SQL
 * expression used as its label, and the shared constructor fills a combo with the table's
 * non-quarantined rows, sorted by that label. Loading the form or choosing a row makes every
 * business plug-in on the plug-in tabs load that row's number and show it. The Valider button asks
 * each plug-in to save. Reading and saving each open their own front-end context, and both do
 * nothing while no row is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AvForm;
using LienSGBDM;
using LoadResources;
using Npgsql;
using PlugIns;
using RepMetier;
using VegaControl;
using VegaControl.Templates;

namespace BaseSetup
{
    /// <summary>
    /// Fiche d'une table de base : la fiche choisie et les onglets des plug-ins (vContainer), dont les plug-ins métier
    /// sont lus avec elle et enregistrés par Valider
    /// </summary>
    public abstract class ParamFicheModif : VForm
    {
        public readonly string Table;
        /// <summary>
        /// Items are key/value pairs: Key is the row number that SelectedValue returns, and Value
        /// is the label shown.
        /// </summary>
        public readonly ComboBox Fiche = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300, DisplayMember = "Value", ValueMember = "Key" };
        protected readonly VTabControl vContainer = new VTabControl { Name = "vContainer", Dock = DockStyle.Fill };
        public readonly List<Control> Onglets;

        protected ParamFicheModif(string Table, string Libelle)
        {
            this.Table = Table;
            // Every concrete subclass must carry a DisplayNameAttribute; without one,
            // GetCustomAttribute returns null and the constructor throws.
            Text = LoadPack.Translate(GetType().GetCustomAttribute<DisplayNameAttribute>().DisplayName);
            Width = 640;
            Height = 520;
            var valider = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Valider, Dock = DockStyle.Right };
            var haut = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            haut.Controls.Add(Fiche);
            var bas = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            bas.Controls.Add(valider);
            // Adding the Fill container first makes WinForms dock it last, so it takes only the
            // space left between the top and bottom panels.
            Controls.Add(vContainer);
            Controls.Add(haut);
            Controls.Add(bas);
            // Onglets holds the tabs the plug-ins added, and PluginMetiers draws its business
            // objects from them.
            Onglets = PluginHost.AddTabs(this);

            var fiches = new List<KeyValuePair<long, string>>();
            using (var cnx = new NpgsqlConnection(SGBDM.ListeConnexions))
            {
                cnx.Open();
                // The key column is no_ followed by the table name. For example, table theme with
                // label libelle gives SELECT no_theme, libelle FROM theme. ORDER BY 2 sorts on the
                // label, which can be an expression.
                using (var reader = new NpgsqlCommand(string.Format("SELECT no_{0}, {1} FROM {0} WHERE quarantaine = 0 ORDER BY 2", Table, Libelle), cnx).ExecuteReader())
                    while (reader.Read())
                        fiches.Add(new KeyValuePair<long, string>(reader.GetInt64(0), Convert.ToString(reader.GetValue(1))));
            }
            // The handler is attached after DataSource is set, so the initial selection does not
            // trigger a read. The Load handler does that first read instead.
            Fiche.DataSource = fiches;
            Fiche.SelectedIndexChanged += (s, e) => Lit();
            Load += (s, e) => Lit();
            valider.Click += (s, e) => Enregistre();
        }

        public IEnumerable<PluginMetier> PluginMetiers
        {
            // Only tabs implementing IPluginMetier contribute, and each tab's objects are
            // flattened into one sequence. The sequence is rebuilt on every call, so it follows
            // the current tabs.
            get { return Onglets.OfType<IPluginMetier>().SelectMany(o => o.PluginMetiers); }
        }

        private void Lit()
        {
            if (Fiche.SelectedValue == null)
                return;
            using (var ctx = new ContexteFrontEnd(new DesignProgress.Traitment()))
                foreach (var metier in PluginMetiers)
                {
                    // Load comes before SetData: each object first reads the chosen row, then
                    // copies its values to its controls.
                    metier.Load(ctx, (long)Fiche.SelectedValue);
                    metier.SetData();
                }
        }

        public void Enregistre()
        {
            // There is nothing to save while the list is empty or no row is chosen.
            if (Fiche.SelectedValue == null)
                return;
            using (var ctx = new ContexteFrontEnd(new DesignProgress.Traitment()))
                foreach (var metier in PluginMetiers)
                    metier.Sauvegarde(ctx);
        }
    }

    [DisplayName("Catégorie 1")]
    public class ParamCategorie1Modif : ParamFicheModif { public ParamCategorie1Modif() : base("categorie1", "libelle") { } }

    [DisplayName("Catégorie 2")]
    public class ParamCategorie2Modif : ParamFicheModif { public ParamCategorie2Modif() : base("categorie2", "libelle") { } }

    [DisplayName("Catégorie 3")]
    public class ParamCategorie3Modif : ParamFicheModif { public ParamCategorie3Modif() : base("categorie3", "libelle") { } }

    [DisplayName("Catégorie 4")]
    public class ParamCategorie4Modif : ParamFicheModif { public ParamCategorie4Modif() : base("categorie4", "libelle") { } }

    [DisplayName("Niveau 1")]
    public class ParamNiveau1Modif : ParamFicheModif { public ParamNiveau1Modif() : base("niveau1", "libelle") { } }

    [DisplayName("Niveau 2")]
    public class ParamNiveau2Modif : ParamFicheModif { public ParamNiveau2Modif() : base("niveau2", "libelle") { } }

    [DisplayName("Niveau 3")]
    public class ParamNiveau3Modif : ParamFicheModif { public ParamNiveau3Modif() : base("niveau3", "libelle") { } }

    [DisplayName("Niveau 4")]
    public class ParamNiveau4Modif : ParamFicheModif { public ParamNiveau4Modif() : base("niveau4", "libelle") { } }

    /// <summary>
    /// The label joins code and name, so code 12 with name Nord shows as "12 - Nord".
    /// </summary>
    [DisplayName("Magasins")]
    public class ParamMagasinsModif : ParamFicheModif { public ParamMagasinsModif() : base("magasin", "code_magasin || ' - ' || nom") { } }

    [DisplayName("Marques")]
    public class ParamMarquesModif : ParamFicheModif { public ParamMarquesModif() : base("marque", "nom") { } }

    [DisplayName("Thèmes")]
    public class ParamThemesModif : ParamFicheModif { public ParamThemesModif() : base("theme", "libelle") { } }
}
