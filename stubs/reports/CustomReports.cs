// Stand-in for the report engine (CustomReports, VReport formaters, the print environment VReporter): a report is a
// title and its text lines, a formater gathers them as text, the PDF is a minimal hand-written PDF holding the text,
// and the print environment is a preview window whose button prints on the printer "imprimante" of the device stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CustomReports;
using ImpressionDirect;
using LienSGBDM;
using LoadResources;
using RepGestionBase;
using VReport.Formaters;

namespace VReport.Formaters
{
    public interface IPrintableFormater
    {
        List<string> Lignes { get; }
    }

    public class CustomReportFormater : IPrintableFormater
    {
        public List<string> Lignes { get; } = new List<string>();

        private readonly bool _Specimen;
        private readonly string _TexteSpecimen;

        public CustomReportFormater(bool specimen, string texteSpecimen)
        {
            _Specimen = specimen;
            _TexteSpecimen = texteSpecimen;
        }

        public void AjoutePage(string titre, IEnumerable<string> lignes)
        {
            if (_Specimen)
                Lignes.Add(_TexteSpecimen);
            Lignes.Add(titre);
            Lignes.AddRange(lignes);
            Lignes.Add("");
        }
    }
}

namespace CustomReports
{
    public class CustomReport
    {
        private readonly string _Titre;
        private readonly List<string> _Lignes;

        public CustomReport(string titre, IEnumerable<string> lignes)
        {
            _Titre = titre;
            _Lignes = lignes.ToList();
        }

        public void RenderInto(ContexteMetier ctx, CustomReportFormater formater, object options)
        {
            formater.AjoutePage(_Titre, _Lignes);
        }

        /// <summary>
        /// PDF du rapport dans le dossier temporaire ; rend son chemin
        /// </summary>
        public string BuildAndRenderToPDF(ContexteMetier ctx, object p1, object p2, object p3, bool p4, bool specimen, string texteSpecimen, string[] cles)
        {
            var formater = new CustomReportFormater(specimen, texteSpecimen);
            RenderInto(ctx, formater, null);
            string chemin = Path.Combine(Path.GetTempPath(), "polaris-" + string.Join("-", cles) + "-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".pdf");
            var latin1 = Encoding.GetEncoding("iso-8859-1");
            string texte = "BT /F1 10 Tf 40 800 Td 13 TL" + string.Concat(formater.Lignes.Select(l => " (" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*")) + " ET";
            var objets = new[] { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>",
                "<< /Length " + latin1.GetByteCount(texte) + " >>\nstream\n" + texte + "\nendstream" };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var positions = new List<int>();
            for (int i = 0; i < objets.Length; i++)
            {
                positions.Add(latin1.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objets[i]).Append("\nendobj\n");
            }
            int xref = latin1.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objets.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int position in positions)
                pdf.Append(position.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objets.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(chemin, latin1.GetBytes(pdf.ToString()));
            return chemin;
        }
    }
}

namespace LienSGBDM.Impressions
{
    public static class VReporter
    {
        /// <summary>
        /// Prépare le document puis l'ouvre en aperçu
        /// </summary>
        public static void LoadPrintEnvAndLaunch(Control owner, Func<ContexteFrontEnd, IPrintableFormater> build)
        {
            IPrintableFormater formater = build(new ContexteFrontEnd(new DesignProgress.Traitment()));
            if (formater != null)
                new Apercu(formater).ShowOwned(owner == null || owner.IsDisposed ? null : owner.FindForm());
        }
    }

    public class Apercu : AvForm.VForm
    {
        internal readonly TextBox Texte = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill,
            Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9) };
        internal readonly Button Imprimer = new Button { Dock = DockStyle.Bottom };

        public Apercu(IPrintableFormater formater)
        {
            Text = LoadPack.Translate("Aperçu");
            ClientSize = new System.Drawing.Size(520, 560);
            Texte.Text = string.Join(Environment.NewLine, formater.Lignes);
            Imprimer.Text = LoadPack.Translate("Imprimer");
            Imprimer.Click += delegate
            {
                new Port("imprimante").Ecrit(Texte.Text);
                Close();
            };
            Controls.Add(Texte);
            Controls.Add(Imprimer);
        }
    }
}
