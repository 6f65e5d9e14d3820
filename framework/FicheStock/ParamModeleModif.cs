/*
 * Builds a form that edits a model and one of its criteria through plug-in tabs placed in two tab
 * containers. On Load, each business plug-in found in those tabs is loaded with the criterion
 * number if its ParentTable is "critmod", and with the model number otherwise, and then copies its
 * data into its controls. The Valider button saves every plug-in in one front-end context and then
 * closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AvForm;
using LienSGBDM;
using LoadResources;
using PlugIns;
using RepMetier;
using VegaControl;
using VegaControl.Templates;

namespace FicheStock
{
    /// <summary>
    /// Fiche d'un modèle et d'un de ses critères : les onglets des plug-ins (vContainerModele, vContainerInfoComp) ;
    /// leurs plug-ins métier sont lus avec la fiche (la ligne du modèle ou du critère) et enregistrés avec elle
    /// </summary>
    public class ParamModeleModif : VForm
    {
        public readonly long NoModele;
        public readonly long NoCritmod;

        protected readonly VTabControl vContainerModele = new VTabControl { Name = "vContainerModele", Dock = DockStyle.Top, Height = 300 };
        protected readonly VTabControl vContainerInfoComp = new VTabControl { Name = "vContainerInfoComp", Dock = DockStyle.Fill };

        public readonly List<Control> Onglets;

        public ParamModeleModif(long NoModele, long NoCritmod)
        {
            this.NoModele = NoModele;
            this.NoCritmod = NoCritmod;
            Text = LoadPack.StringFormat("Modèle {0}, critère {1}", NoModele, NoCritmod);
            Width = 640;
            Height = 820;
            var valider = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Valider, Dock = DockStyle.Right };
            var bas = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            bas.Controls.Add(valider);
            // The Fill container is added before the Top and Bottom ones, so WinForms lays it out
            // last and it takes only the space they leave.
            Controls.Add(vContainerInfoComp);
            Controls.Add(vContainerModele);
            Controls.Add(bas);
            // Only entries of this list that implement IPluginMetier supply the plug-ins that are
            // loaded and saved.
            Onglets = PluginHost.AddTabs(this);
            Load += (s, e) =>
            {
                // A single context, disposed once the loop ends, serves every plug-in load.
                using (var ctx = new ContexteFrontEnd(new DesignProgress.Traitment()))
                    foreach (var metier in PluginMetiers)
                    {
                        // The key is chosen per plug-in: a ParentTable of "critmod" gets
                        // NoCritmod, and any other value, null included, gets NoModele.
                        metier.Load(ctx, metier.ParentTable == "critmod" ? NoCritmod : NoModele);
                        metier.SetData();
                    }
            };
            valider.Click += (s, e) =>
            {
                // If saving throws, Close is not reached and the form stays open.
                Enregistre();
                Close();
            };
        }

        public IEnumerable<PluginMetier> PluginMetiers
        {
            // This is evaluated lazily, so Load and Enregistre each walk Onglets and every tab's
            // plug-ins again.
            get { return Onglets.OfType<IPluginMetier>().SelectMany(o => o.PluginMetiers); }
        }

        public void Enregistre()
        {
            using (var ctx = new ContexteFrontEnd(new DesignProgress.Traitment()))
                foreach (var metier in PluginMetiers)
                    metier.Sauvegarde(ctx);
        }
    }
}
