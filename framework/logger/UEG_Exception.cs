/*
 * Carries an application error as a number plus arguments, turned into the exception message once
 * when the exception is built, and finds the first database error nested in an exception tree.
 */
using System;
using System.Data.Common;

namespace logger
{
    /// <summary>
    /// Erreur de l'application : son numéro et ses arguments
    /// </summary>
    public class UError
    {
        public readonly uint IdErr;
        public readonly object[] Args;

        public UError(uint idErr, object[] args)
        {
            IdErr = idErr;
            // Null arguments become an empty array, so ToString can read Length without a null
            // check.
            Args = args ?? new object[0];
        }

        public override string ToString()
        {
            // With arguments the number is left out: error 12 with arguments "stock" and 3 gives
            // "stock 3".
            return Args.Length == 0 ? LoadResources.LoadPack.Translate("Erreur") + " " + IdErr : String.Join(" ", Args);
        }
    }

    public class UEG_Exception : Exception
    {
        public readonly UError UError;

        public UEG_Exception(uint idErr, params object[] args)
            : this(new UError(idErr, args))
        {
        }

        private UEG_Exception(UError error)
            : base(error.ToString())
        {
            UError = error;
        }

        /// <summary>
        /// Première erreur de base de données contenue dans l'exception ou ses exceptions internes, sinon null
        /// </summary>
        public static DbException ContainsDbError(Exception e)
        {
            if (e == null)
                return null;
            if (e is DbException dbErr)
                return dbErr;
            // Inner exceptions of an aggregate are searched depth first, in order, before falling
            // back to InnerException.
            if (e is AggregateException agg)
                foreach (var inner in agg.InnerExceptions)
                {
                    var found = ContainsDbError(inner);
                    if (found != null)
                        return found;
                }
            return ContainsDbError(e.InnerException);
        }
    }
}
