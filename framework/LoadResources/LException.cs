using System;

namespace LoadResources
{
    /// <summary>
    /// Erreur dont le texte est traduit puis formaté avec ses arguments
    /// </summary>
    public class LException : Exception
    {
        public LException(string format, params object[] args)
            : base(LoadPack.StringFormat(format, args))
        {
        }

        public LException(Exception inner, string format, params object[] args)
            : base(LoadPack.StringFormat(format, args), inner)
        {
        }
    }
}
