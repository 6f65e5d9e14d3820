using System.Collections.Generic;

namespace Listes
{
    /// <summary>
    /// Liste d'objets en mémoire : une ligne par élément de Liste, que AppelLigneParLigneArbre remplit
    /// (et à laquelle il peut ajouter des lignes enfants)
    /// </summary>
    public class BrowseMem<T> : ListeAvecBouton
    {
        public delegate void TAppelLigneParLigneArbre(BrowseMem<T> BrowseMem, List<T> Liste, T DonneeDansListe, BListViewItem Ligne, BListViewItemCollection Items);

        public event TAppelLigneParLigneArbre AppelLigneParLigneArbre;

        public List<T> Liste { get; set; } = new List<T>();

        public void GeneListeNonThread()
        {
            BeginUpdate();
            try
            {
                Items.Clear();
                foreach (T donnee in Liste)
                {
                    var ligne = new BListViewItem(Columns.Count);
                    Items.Add(ligne);
                    AppelLigneParLigneArbre?.Invoke(this, Liste, donnee, ligne, Items);
                }
            }
            finally
            {
                EndUpdate();
            }
        }
    }
}
