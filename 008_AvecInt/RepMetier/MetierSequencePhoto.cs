using System.IO;
using RepGestionBase;

namespace RepMetier
{
    /// <summary>
    /// Photos des séquences de photos, gardées dans la base (photo.data)
    /// </summary>
    public static class MetierSequencePhoto
    {
        /// <summary>
        /// Contenu de la photo, ou null si elle n'existe pas
        /// </summary>
        public static Stream GetPhotoStream(ContexteMetier ctx, ulong noPhoto)
        {
            var data = ctx.SQLReader(string.Format("SELECT data FROM photo WHERE no_photo = {0}", noPhoto)) as byte[];
            return data == null ? null : new MemoryStream(data);
        }
    }
}
