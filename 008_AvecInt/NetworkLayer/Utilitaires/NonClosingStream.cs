/*
 * Wraps a stream and passes it every capability, position, read, write, seek and length call, but
 * keeps Stream's own Dispose and Close. Disposing the wrapper therefore leaves the inner stream
 * open, and the caller still owns it. A subclass can still reach the inner stream through _Inner.
 */
using System.IO;

namespace NetworkLayer.Utilitaires
{
    /// <summary>
    /// Passe tout au flux enveloppé, sauf sa fermeture : il reste ouvert
    /// </summary>
    public class NonClosingStream : Stream
    {
        /// <summary>
        /// Protected so that subclasses can act on the inner stream, including disposing it
        /// themselves.
        /// </summary>
        protected readonly Stream _Inner;

        public NonClosingStream(Stream inner)
        {
            _Inner = inner;
        }

        public override bool CanRead => _Inner.CanRead;
        public override bool CanSeek => _Inner.CanSeek;
        public override bool CanWrite => _Inner.CanWrite;
        public override long Length => _Inner.Length;

        public override long Position
        {
            get { return _Inner.Position; }
            set { _Inner.Position = value; }
        }

        public override void Flush() => _Inner.Flush();
        public override int Read(byte[] buffer, int offset, int count) => _Inner.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _Inner.Seek(offset, origin);
        public override void SetLength(long value) => _Inner.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => _Inner.Write(buffer, offset, count);
    }
}
