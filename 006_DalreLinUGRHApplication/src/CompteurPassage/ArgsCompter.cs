using System.Windows.Forms;
using melnoZo;
using NetworkLayer.Utilitaires;
using RepGestionBase.Utilitaire.TacheCron;

namespace CompteurPassage
{
    /// <summary>
    /// Paramètres de la tâche "Compteurs de passages" : le XML de CronArgsCompter
    /// </summary>
    public class ArgsCompter : UserControl, ICronConfControl
    {
        private readonly TextBox _XML = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };

        public ArgsCompter()
        {
            Dock = DockStyle.Fill;
            Controls.Add(_XML);
            _XML.Text = new CronArgsCompter { OptionCompter = { URL = new VNWURL() } }.ToXml();
        }

        /// <summary>
        /// Le XML relu, ou "" s'il n'est pas valide
        /// </summary>
        public string SaveToString()
        {
            var Args = CronArgsCompter.LoadFromXMLWithError(_XML.Text);
            return Args == null ? "" : Args.ToXml();
        }

        public void LoadFromString(string XML)
        {
            _XML.Text = XML;
        }

        public void PostData(string NoProfil)
        {
        }
    }
}
