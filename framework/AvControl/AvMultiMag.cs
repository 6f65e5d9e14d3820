/*
 * Lets the user tick several stores in a checked list, filled once from ListeMagasins when the
 * control loads, after which BrowseGenerated is raised. A tick by the user raises
 * EvChangeSelection, posted with BeginInvoke so that handlers read CheckedItems after the new
 * state is applied. Ticks set in code go through Coche, which raises _Programme so those changes
 * do not raise EvChangeSelection. GetListMags returns the numbers of the ticked stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AvControl.Templates;

namespace AvControl
{
    /// <summary>
    /// Choix de plusieurs magasins (cases à cocher), remplis au chargement ; BrowseGenerated le signale ensuite, une fois les chargements finis
    /// </summary>
    public class AvMultiMag : AvTemplate
    {
        public event EventHandler BrowseGenerated;

        public event EventHandler EvChangeSelection;

        public object LiaisonFiltre { get; set; }

        private readonly CheckedListBox _Liste = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
        private bool _Programme;

        public AvMultiMag()
        {
            Controls.Add(_Liste);
            // ItemCheck fires before the check state changes, so the event is posted to run after
            // it. Without a window handle BeginInvoke cannot be used, so nothing is raised.
            _Liste.ItemCheck += delegate
            {
                if (!_Programme && IsHandleCreated)
                    BeginInvoke(new MethodInvoker(() => EvChangeSelection?.Invoke(this, EventArgs.Empty)));
            };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
                return;
            // Clearing first means that a second load does not add every store twice.
            _Liste.Items.Clear();
            foreach (KeyValuePair<string, string> magasin in ListeMagasins())
                _Liste.Items.Add(new Magasin { No = magasin.Key, Libelle = magasin.Value });
            // With a handle, the event is posted so it runs after the load has finished; otherwise
            // it is raised at once.
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(() => BrowseGenerated?.Invoke(this, EventArgs.Empty)));
            else
                BrowseGenerated?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<string> GetListMags()
        {
            // ToList returns a snapshot, so later ticks do not change it. It is empty when no
            // store is ticked.
            return _Liste.CheckedItems.Cast<Magasin>().Select(m => m.No).ToList();
        }

        public void IncludeListMags(List<string> Magasins)
        {
            // Ticks exactly the listed stores and unticks every other one. For stores 1, 2 and 3
            // with the list {"1","3"}, Include ticks 1 and 3, while Exclude ticks only 2.
            Coche(m => Magasins.Contains(m.No));
        }

        public void ExcludeListMags(List<string> Magasins)
        {
            Coche(m => !Magasins.Contains(m.No));
        }

        public void SelectTousMagasin()
        {
            Coche(m => true);
        }

        /// <summary>
        /// Vrai si la saisie est incorrecte : aucun magasin choisi (signalé si Message)
        /// </summary>
        public bool ControlSaisie(bool Message)
        {
            // At least one ticked store makes the input valid.
            if (_Liste.CheckedItems.Count > 0)
                return false;
            if (Message)
                new VegaControl.VCtrlHotSpot(_Liste, 150994945);
            return true;
        }

        private void Coche(Func<Magasin, bool> Choisi)
        {
            // Raised so that the ItemCheck handler ignores each SetItemChecked. The finally block
            // clears it even if Choisi throws.
            _Programme = true;
            try
            {
                for (int i = 0; i < _Liste.Items.Count; i++)
                    _Liste.SetItemChecked(i, Choisi((Magasin)_Liste.Items[i]));
            }
            finally
            {
                _Programme = false;
            }
        }

        /// <summary>
        /// The list shows ToString, which is the "code - nom" label, while No keeps the store
        /// number that is returned.
        /// </summary>
        private class Magasin
        {
            public string No;
            public string Libelle;

            public override string ToString()
            {
                return Libelle;
            }
        }
    }
}
