using System.Drawing;
using Listes;
using LoadResources;
using norteRo.Utilitaire.Inventaires;
using PlugIns;

namespace Inventaires
{
    /// <summary>
    /// Grille des saisies d'un modèle : une ligne par magasin (et ses lignes de quantités), la colonne 0 du magasin,
    /// la 1 du total, puis une par taille possible
    /// </summary>
    public class BrowseSaisie : BrowseMem<MetierInventaire.SaisieDirecteEnteteInfos>
    {
        /// <summary>
        /// Column 0 holds the store and column 1 the total, so size i sits in column i + 2; with
        /// NombreMaxTaille at 10 the grid has 12 columns.
        /// </summary>
        public BrowseSaisie()
        {
            Columns.Add(new BColumnHeader { Text = LoadPack.Translate("Magasin"), Width = 170 });
            Columns.Add(new BColumnHeader { Text = LoadPack.Translate("Total"), Width = 50, ColAlign = ContentAlignment.MiddleRight });
            // Size columns are created hidden with a placeholder header, one for each possible
            // size up to the user's NombreMaxTaille.
            for (int i = 0; i < Parametre.CurrentUser.Params.LocalComportement.NombreMaxTaille; i++)
                Columns.Add(new BColumnHeader { Text = ".", Width = 45, ColAlign = ContentAlignment.MiddleRight, NonVisible = true });
            TreeColumn = Columns[0];
        }
    }

    /// <summary>
    /// Action "Inventaires" de la liste de sélection des modèles : la préparation d'un inventaire de la sélection
    /// </summary>
    internal class InventaireDirect : IPluggable
    {
        public event System.EventHandler EvPlugIn;

        public void RunPlug(PluginEntry Options, object Param)
        {
            // Param must be an object array of at least two items; only the second is used, as the
            // context of the preparation.
            object[] Obj = (object[])Param;
            var frmPreparation = new Preparation(new Inventaire());
            frmPreparation.SetContext(Obj[1]);
            frmPreparation.ShowOwned();
            // EvPlugIn fires once the window is shown, before the preparation is finished.
            EvPlugIn?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
