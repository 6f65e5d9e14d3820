/*
 * Slideshow control for a photo sequence. SetNoDiaporama stops the timer, reloads the sequence's
 * images in list order, shows the first and restarts the timer. Each tick then moves to the next
 * image in a loop. Images that cannot be decoded are skipped. When none is left, a white bitmap
 * the size of the control is shown, so there is always at least one image. SlideTime is the timer
 * interval.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LienSGBDM;

namespace SqlPhotosCollection
{
    public enum DiaporamaModifiableState
    {
        False,
        True
    }

    /// <summary>
    /// Diaporama des photos d'une séquence (listesequencephoto) : une photo toutes les SlideTime millisecondes ;
    /// sans photo lisible, une image blanche
    /// </summary>
    public class DiaporamaModele : UserControl
    {
        private readonly PictureBox _Photo = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Timer _Defilement = new Timer();
        private readonly List<Image> _Photos = new List<Image>();
        private int _Index;

        public DiaporamaModifiableState Modifiable { get; set; }
        public int PhotosSizeMax { get; set; }
        public RepCommon.Constantes.RepPriorities RepPriorities { get; set; }
        public string TitleDiaporamaByDefault { get; set; } = "";
        private string _CritmodReference = "";

        public int SlideTime
        {
            get { return _Defilement.Interval; }
            // A Windows Forms timer refuses intervals below 1, so smaller values are raised to 1.
            set { _Defilement.Interval = Math.Max(1, value); }
        }

        public DiaporamaModele()
        {
            Controls.Add(_Photo);
            _Defilement.Tick += delegate
            {
                // With a single image there is nothing to change; with three, the index runs 0, 1,
                // 2, 0 and so on.
                if (_Photos.Count > 1)
                    _Photo.Image = _Photos[_Index = (_Index + 1) % _Photos.Count];
            };
        }

        public void SetNoDiaporama(long NoSequencePhoto)
        {
            // The timer is stopped and the index reset before the list is cleared, so no tick runs
            // against a list being reloaded.
            _Defilement.Stop();
            _Photos.Clear();
            _Index = 0;
            new ContexteFrontEnd(null).SQLReader("SELECT p.data FROM listesequencephoto AS l JOIN photo AS p USING(no_photo) WHERE l.no_sequencephoto = " + NoSequencePhoto +
                " AND p.data IS NOT NULL ORDER BY l.index", r =>
            {
                try
                {
                    // The stream is left open because Image.FromStream needs it for the image's
                    // lifetime; invalid data throws ArgumentException, which the empty catch below
                    // turns into a skipped photo.
                    _Photos.Add(Image.FromStream(new MemoryStream((byte[])r.DataReader.GetValue(0))));
                }
                catch (ArgumentException)
                {
                }
            });
            if (_Photos.Count == 0)
            {
                // Bitmap needs positive dimensions, and the control may still be 0 by 0 before
                // layout.
                var blanche = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
                using (var g = Graphics.FromImage(blanche))
                    g.Clear(Color.White);
                _Photos.Add(blanche);
            }
            _Photo.Image = _Photos[0];
            _Defilement.Start();
        }

        public void SetCritmodReference(string NoCritmod)
        {
            _CritmodReference = NoCritmod;
        }
    }
}
