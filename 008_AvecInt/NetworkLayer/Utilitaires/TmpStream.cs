/*
 * Buffers data in a MemoryStream until a write would pass the threshold, then moves the data to a
 * temporary file opened with DeleteOnClose and keeps working on that file. Reads, seeks, length
 * and position all go to whichever stream _Flux holds at the time, so callers do not see the
 * switch.
 */
using System.IO;

namespace NetworkLayer.Utilitaires
{
    /// <summary>
    /// Flux temporaire : en mémoire jusqu'au seuil, puis dans un fichier temporaire supprimé à sa fermeture
    /// </summary>
    public class TmpStream : Stream
    {
        private readonly int _Seuil;
        private Stream _Flux;

        private TmpStream(int memoryThreshold)
        {
            _Seuil = memoryThreshold;
            _Flux = new MemoryStream();
        }

        public static Stream CreateWith(int memoryThreshold)
        {
            return new TmpStream(memoryThreshold);
        }

        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => true;
        public override long Length => _Flux.Length;

        public override long Position
        {
            get { return _Flux.Position; }
            set { _Flux.Position = value; }
        }

        public override void Flush() => _Flux.Flush();
        public override int Read(byte[] buffer, int offset, int count) => _Flux.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _Flux.Seek(offset, origin);
        public override void SetLength(long value) => _Flux.SetLength(value);

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Switches when the end of this write would pass the threshold: with a threshold of
            // 1000 and position 800, writing 300 bytes reaches 1100 and moves to a file, while
            // writing 200 reaches exactly 1000 and stays in memory. Once on a file, the data never
            // returns to memory.
            if (_Flux is MemoryStream memoire && memoire.Position + count > _Seuil)
            {
                var fichier = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                // WriteTo copies the whole memory buffer whatever its position, so the position is
                // saved and restored; the write then lands at the same offset.
                var position = memoire.Position;
                memoire.WriteTo(fichier);
                fichier.Position = position;
                _Flux = fichier;
            }
            _Flux.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the file stream closes it, and DeleteOnClose then removes the temporary
            // file.
            if (disposing)
                _Flux.Dispose();
            base.Dispose(disposing);
        }
    }
}
