using System.IO;

namespace NetworkLayer.Utilitaires
{
    /// <summary>
    /// Compte les octets écrits dans le flux enveloppé, qu'il ferme avec lui
    /// </summary>
    public class StatsStream : NonClosingStream
    {
        public long Written { get; private set; }

        public StatsStream(Stream inner) : base(inner)
        {
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            base.Write(buffer, offset, count);
            Written += count;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                _Inner.Dispose();
        }
    }
}
