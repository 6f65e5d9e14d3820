/*
 * Window listing the si_site rows with site_type 2 and quarantaine 0, with create, modify and
 * delete buttons. Create and modify open a WebsitePrestaShop record window through Ouvre, and
 * delete sends each selected site to quarantine. The list is rebuilt on Load, after a delete, and
 * when an opened record window reactivates its parent.
 */
using System;
using System.Windows.Forms;
using AvForm;
using Browse;
using LoadResources;
using RepClient;
using VegaControl.Templates;

namespace iCatalog.ManageWebsites
{
    /// <summary>
    /// Gestion des sites Internet : la liste des sites PrestaShop hors quarantaine, leur création, leur modification
    /// et leur mise en quarantaine
    /// </summary>
    public class WebsitesList : VForm
    {
        public readonly Browse.Browse ListeSites = new Browse.Browse { Dock = DockStyle.Fill, SqlAddTable = "si_site", SqlChampDeReference = "no_si_site",
            SqlAddWhere = "site_type = 2 AND quarantaine = 0" };

        public WebsitesList()
        {
            Text = LoadPack.Translate("Gestion des sites Internet");
            Width = 600;
            Height = 400;
            ListeSites.Columns.Add(new BrowseColumnHeader { ChampSQL = "libelle", Text = LoadPack.Translate("Nom du site"), Width = 200 });
            ListeSites.Columns.Add(new BrowseColumnHeader { ChampSQL = "main_domain_name", Text = LoadPack.Translate("Adresse"), Width = 350 });
            var boutons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            ListeSites.BCreer = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Creer };
            ListeSites.BModifier = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Modifier };
            ListeSites.BSupprimer = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Supprimer };
            boutons.Controls.AddRange(new Control[] { ListeSites.BCreer, ListeSites.BModifier, ListeSites.BSupprimer });
            Controls.Add(ListeSites);
            Controls.Add(boutons);
            ListeSites.EventCreation += (s, e) => Ouvre("");
            // The first selected value is passed as the reference of the site to open.
            ListeSites.EventModification += (s, e) => Ouvre(Convert.ToString(e.ChampsDeSelection[0]));
            ListeSites.EventSuppression += (s, e) =>
            {
                // Quarantaines is read at the same index as ChampsDeSelection. A refusal shows its
                // message and the loop goes on with the next site.
                for (int i = 0; i < e.ChampsDeSelection.Length; i++)
                {
                    RepMessage msg = new WebsitePrestaShop().Quarantaine(Convert.ToString(e.ChampsDeSelection[i]), Convert.ToString(e.Quarantaines[i]));
                    if (msg.AnswerCode != Codes.OK)
                        MessageBox.Show(this, msg.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // The list is rebuilt once, after all sites are processed.
                ListeSites.GeneListe();
            };
            Load += (s, e) => ListeSites.GeneListe();
        }

        /// <summary>
        /// Fenêtre du site (en création si la référence est vide) ; la liste est relue à sa fermeture
        /// </summary>
        public VForm Ouvre(string reference)
        {
            VForm fenetre = new WebsitePrestaShop().Fenetre(reference);
            // After a modification the site's reference is passed to GeneListe. After a creation
            // null is passed, since the new reference is not known here.
            fenetre.ApresParentReactive += (s, e) => ListeSites.GeneListe(reference == "" ? null : reference);
            fenetre.ShowOwned(this);
            return fenetre;
        }
    }
}
