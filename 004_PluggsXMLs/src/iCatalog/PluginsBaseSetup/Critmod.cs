using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using RepGestionBase;
using RepGestionBase.Replication;
using RepMetier;
using RepMetier.CMetier;
using Parametre;
using Listes;

namespace iCatalog.PluginsBaseSetup
{
    public partial class Critmod : AvForm.FormFlottante.TabForm, RepMetier.IPluginMetier
    {
        public List<RepMetier.PluginMetier> PluginMetiers => new List<PluginMetier>() { _PMSiCritmod };
        sydaZo.PMSiCritMod _PMSiCritmod = new sydaZo.PMSiCritMod();

        public Critmod() : base()
        {
            InitializeComponent();
            // Runs SiteDefault through the owner form's message queue rather than directly, so it
            // happens after the current load completes. This requires the form to have an owner
            // when EvApresLoad fires.
            _PMSiCritmod.EvApresLoad += (sender, e) => { FindForm().Owner.BeginInvoke(new ThreadStart(SiteDefault)); };
            _PMSiCritmod.EvSetData += (sender, e) => { RefreshUI(); };
            Load += (sender, e) => { SiteDefault(); };
        }

        /// <summary>
        /// Permet d'afficher les informations du site par défaut si besoin est
        /// </summary>
        private void SiteDefault()
        {
            // Only a non-empty default site replaces the current choice; otherwise the site
            // already chosen is kept.
            if (CurrentUser.Params.LocalComportement.NoWebsiteDefaut != "")
                avRechFileSite.Choix = CurrentUser.Params.LocalComportement.NoWebsiteDefaut;
            RefreshUI();
        }

        /// <summary>
        /// Permet de rafraichir les X champs.
        /// </summary>
        void RefreshUI()
        {
            // With no site chosen or no loaded record, the fields are cleared and the group is
            // disabled, and the date falls back to the default.
            if (avRechFileSite.Choix == "" || avRechFileSite.Choix == null || _PMSiCritmod.MagicCritMod == null)
            {
                vCheckBox1.Checked = false;
                vCheckBoxAlwaysStock.Checked = false;
                schemaTextBoxLibelle.Text = "";
                vTextBoxDescription.Text = "";
                vTextBox1.Text = "";
                vGroupBoxSI.Enabled = false;
                avDateNewUntil.Date = sydaZo.PMSiCritMod.DefaultNewUntil();
            }
            else
            {
                // Assigning the controls below raises their change handlers, which write the same
                // values back to the record of this site.
                var noCS = _PMSiCritmod.AddSiCritMod(avRechFileSite.ChoixNo);
                vGroupBoxSI.Enabled = true;
                vCheckBox1.Checked = _PMSiCritmod.GetSiCritModPublished(noCS);
                vCheckBoxAlwaysStock.Checked = _PMSiCritmod.GetSiCritModIsAlswaysStock(noCS);
                schemaTextBoxLibelle.Text = _PMSiCritmod.GetSiCritModLibelle(noCS);
                // Read as lines, but saved as the full Text by vTextBoxDescription_TextChanged.
                vTextBoxDescription.Lines = _PMSiCritmod.GetSiCritModDescription(noCS);
                vTextBox1.Text = _PMSiCritmod.GetSiCritModSummary(noCS);
                avDateNewUntil.Date = _PMSiCritmod.GetSiCritModNewUntil(noCS);
            }
        }

        /// <summary>
        /// Permet de basculer l'état publié/non publié sur internet d'un critère.
        /// </summary>
        private void vCheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Each handler resolves the number again through AddSiCritMod instead of keeping it,
            // so every edit goes to the site chosen at that moment.
            MagicNumber noCS = _PMSiCritmod.AddSiCritMod(avRechFileSite.ChoixNo);
            _PMSiCritmod.SetSiCritModPublished(noCS, vCheckBox1.Checked);
        }

        /// <summary>
        /// Permet de modifier le libellé d'un critère spécifiquement pour le site internet.
        /// (il sera utilisé en priorité sur celui de la fiche critère)
        /// </summary>
        private void schemaTextBoxLibelle_TextChanged(object sender, EventArgs e)
        {
            MagicNumber noCS = _PMSiCritmod.AddSiCritMod(avRechFileSite.ChoixNo);
            _PMSiCritmod.SetSiCritModLibelle(noCS, schemaTextBoxLibelle.Text);
        }

        /// <summary>
        /// Permet de modifier le contenu du paragraphe sous le titre d'un critère
        /// spécifiquement pour le site internet (il sera utilisé en priorité sur
        /// celui de la fiche critère).
        /// </summary>
        private void vTextBoxDescription_TextChanged(object sender, EventArgs e)
        {
            MagicNumber noCS = _PMSiCritmod.AddSiCritMod(avRechFileSite.ChoixNo);
            _PMSiCritmod.SetSiCritModDescription(noCS, vTextBoxDescription.Text);
        }

        /// <summary>
        /// Permet de basculer l'indication montrant s'il faut toujours ou non
        /// afficher le stock de ce critère.
        /// </summary>
        private void vCheckBoxAlwaysStock_CheckedChanged(object sender, EventArgs e)
        {
            MagicNumber noCS = _PMSiCritmod.AddSiCritMod(avRechFileSite.ChoixNo);
            _PMSiCritmod.SetSiCritModIsAlswaysStock(noCS, vCheckBoxAlwaysStock.Checked);
        }

        /// <summary>
        /// Permet de modifier le texte décrivant les critère. Ce paragraphe est affiché
        /// lors de la recherche pour aider le client à choisir un critère.
        /// </summary>
        private void vTextBox1_TextChanged(object sender, EventArgs e)
        {
            MagicNumber noCS = _PMSiCritmod.AddSiCritMod(avRechFileSite.ChoixNo);
            _PMSiCritmod.SetSiCritModSummary(noCS, vTextBox1.Text);
        }

        /// <summary>
        /// Permet de modifier la date maximum des dernières nouveautés.
        /// </summary>
        private void avDateNewUntil_DataChanged(object sender, EventArgs e)
        {
            // A future date is brought back to now before it is stored. For example, choosing a
            // date next month stores the current date and time.
            if (avDateNewUntil.Date > DateTime.Now)
                avDateNewUntil.Date = DateTime.Now;
            MagicNumber noCS = _PMSiCritmod.AddSiCritMod(avRechFileSite.ChoixNo);
            _PMSiCritmod.SetSiCritModNewUntil(noCS, avDateNewUntil.Date);
        }

        /// <summary>
        /// Permet de rafraichir l'interface quand un site a été sélectionner par la recherche.
        /// </summary>
        private void avRechFileSite_ApresSelectionParBouton(object source, BrowseEventDataArgs e)
        {
            // Both selection paths, the button and validation, reload the fields for the newly
            // chosen site.
            RefreshUI();
        }

        /// <summary>
        /// Permet de rafraichir l'interface quand un site a été sélectionner par la recherche.
        /// </summary>
        private void avRechFileSite_AvValidated(object sender, EventArgs e)
        {
            RefreshUI();
        }

    }

}
