using System;
using System.Drawing;
using System.Windows.Forms;
using VegaControl;

namespace AvForm
{
    public delegate void EventMoveEncrage(object sender, EventArgs e);

    /// <summary>
    /// Fenêtre flottante d'un onglet détaché de sa fenêtre hôte
    /// </summary>
    public class FormFlottante : VForm
    {
        /// <summary>
        /// Onglet ajouté à une fenêtre hôte (détachable en fenêtre flottante) ; ContextControlChanged lui passe
        /// le contrôle de l'hôte quand celui-ci change de contexte ou que l'onglet devient visible
        /// </summary>
        public class TabForm : UserControl
        {
            protected VTooltip vToolTip = new VTooltip();

            public event EventMoveEncrage EventEncrage;

            public event EventMoveEncrage EventFlottant;

            public string Titre { get; set; } = "";
            public int FormHeight { get; set; }
            public int FormWidth { get; set; }
            public Size FormSize { get; set; }
            public Size FormMinimumSize { get; set; }

            public virtual void ContextControlChanged(Control ContextControl, bool IsVisible)
            {
            }
        }
    }

    /// <summary>
    /// Fenêtres de l'application : la fenêtre principale est la première ouverte
    /// </summary>
    public class WindowsManager
    {
        public static WindowsManager Manager { get; } = new WindowsManager();

        public Form MainWindow
        {
            get { return Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null; }
        }
    }
}
