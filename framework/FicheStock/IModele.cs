using System.Windows.Forms;

namespace FicheStock
{
    /// <summary>
    /// Modèle affiché par la fiche stock
    /// </summary>
    public class InfoModele
    {
        public long NoModele;
        public string CodeModele = "";
        public string Libelle = "";
    }

    /// <summary>
    /// En-tête d'un onglet détaché : le modèle de la fiche et la liste de ses critères
    /// </summary>
    public class IModele : UserControl
    {
        private readonly Label _Texte = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private InfoModele _Info;

        public Browse.Browse BrowseRef { get; set; }

        public IModele()
        {
            Height = 21;
            Controls.Add(_Texte);
        }

        public void ModifInfo(InfoModele Info)
        {
            _Info = Info;
            _Texte.Text = Info == null ? "" : Info.CodeModele + " - " + Info.Libelle;
        }

        public string NomDuModele()
        {
            return _Info?.Libelle ?? "";
        }
    }
}
