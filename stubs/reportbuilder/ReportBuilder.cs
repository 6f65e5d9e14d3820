// Stand-in for the report engine's window (MReportDesigner ReportBuilder), whose renderer is not rebuilt: it writes the
// report it is given (its GUID, title and XML filter) into a text file of the folder named by the setting "DossierEtats"
// (by default <temp>/polaris-etats) and shows that text.
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace MReportDesigner.UI.Manager
{
    public class ReportBuilder : AvForm.VForm
    {
        public delegate void AfterFirstReportLoadEventHandler(AfterFirstReportLoadEventArgs e);

        public class ReportParametres
        {
            public readonly StringBuilder Title = new StringBuilder();
        }

        public class Report
        {
            public readonly string Guid;
            public readonly ReportParametres Parametres = new ReportParametres();

            public Report(string Guid)
            {
                this.Guid = Guid;
            }
        }

        public class AfterFirstReportLoadEventArgs : EventArgs
        {
            public Report Report;
        }

        public event AfterFirstReportLoadEventHandler AfterFirstReportLoad;

        private readonly Report _Report;
        private readonly string _XMLFilter;
        private readonly TextBox _Texte = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };

        /// <summary>
        /// Fichier écrit par la dernière ouverture d'un état
        /// </summary>
        public string Fichier { get; private set; }

        public ReportBuilder(string Guid, string XMLFilter, bool Launch)
        {
            _Report = new Report(Guid);
            _Report.Parametres.Title.Append(LoadResources.LoadPack.StringFormat("État {0}", Guid));
            _XMLFilter = XMLFilter;
            Text = LoadResources.LoadPack.Translate("Etat");
            Size = new System.Drawing.Size(640, 420);
            var fermer = new Button { Text = LoadResources.LoadPack.Translate("&Fermer"), Dock = DockStyle.Bottom };
            fermer.Click += delegate { Close(); };
            Controls.Add(_Texte);
            Controls.Add(fermer);
            CancelButton = fermer;
            Load += delegate { Ecrit(); };
        }

        /// <summary>
        /// Charge l'état (AfterFirstReportLoad peut changer ses paramètres) et l'écrit dans le dossier des états
        /// </summary>
        public void Ecrit()
        {
            AfterFirstReportLoad?.Invoke(new AfterFirstReportLoadEventArgs { Report = _Report });
            string dossier = ConfigurationManager.AppSettings["DossierEtats"] ?? Path.Combine(Path.GetTempPath(), "polaris-etats");
            Directory.CreateDirectory(dossier);
            Fichier = Path.Combine(dossier, _Report.Guid.Trim('{', '}') + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
            string texte = "GUID: " + _Report.Guid + "\r\nTitre: " + _Report.Parametres.Title + "\r\nFiltre: " + _XMLFilter + "\r\n";
            File.WriteAllText(Fichier, texte);
            _Texte.Text = Fichier + "\r\n\r\n" + texte;
        }
    }
}
