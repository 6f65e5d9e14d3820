/*
 * Settings panel for the scheduled task that recalculates the time-based purchase price. Its three
 * check boxes map one to one onto the fields of ParametrePATemporel. SaveToString writes them out
 * as that object's XML, and LoadFromString sets the boxes back from such XML. PostData does
 * nothing.
 */
using System.Windows.Forms;
using LoadResources;
using norteRo.Metier.Preference;
using RepGestionBase.Utilitaire.TacheCron;

namespace norteRo
{
    /// <summary>
    /// Paramètres de la tâche de recalcul du PA temporel
    /// </summary>
    public class ParametrePATemporelCtrl : UserControl, ICronConfControl
    {
        private readonly CheckBox _ModifFinExercice = new CheckBox { AutoSize = true, Text = LoadPack.Translate("Modifier les données antérieures à la date de fin d'exercice") };
        private readonly CheckBox _ReclaculTransfertFull = new CheckBox { AutoSize = true, Text = LoadPack.Translate("Modifier les bons de transfert récepteur si c'est possible") };
        private readonly CheckBox _RecalculRF = new CheckBox { AutoSize = true, Text = LoadPack.Translate("Recalculer le PA des transferts récepteurs regénératifs") };

        public ParametrePATemporelCtrl()
        {
            Dock = DockStyle.Fill;
            // TopDown flow stacks the three boxes one under another.
            var liste = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            liste.Controls.AddRange(new Control[] { _ModifFinExercice, _ReclaculTransfertFull, _RecalculRF });
            Controls.Add(liste);
        }

        public string SaveToString()
        {
            // Each box gives its field; the XML string returned is the form in which the task
            // settings are kept.
            return new ParametrePATemporel { modifFinExercice = _ModifFinExercice.Checked, reclaculTransfertFull = _ReclaculTransfertFull.Checked, recalculRF = _RecalculRF.Checked }.ToXml();
        }

        public void LoadFromString(string XML)
        {
            // Expects XML produced by SaveToString; the boxes take its three values.
            var parametre = ParametrePATemporel.LoadFromXML(XML);
            _ModifFinExercice.Checked = parametre.modifFinExercice;
            _ReclaculTransfertFull.Checked = parametre.reclaculTransfertFull;
            _RecalculRF.Checked = parametre.recalculRF;
        }

        public void PostData(string NoProfil)
        {
        }
    }
}
