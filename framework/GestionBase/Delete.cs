using System;
using RepGestionBase.Replication;

namespace GestionBase
{
    /// <summary>
    /// Instructions de suppression (mise en quarantaine) des fiches
    /// </summary>
    public static partial class Delete
    {
        public static Instruction Invent(string No_Invent, string Quarantaine)
        {
            return new InsUpdateMagic("invent", new[] { new Field("quarantaine", Convert.ToInt32(Quarantaine)) }, Convert.ToInt64(No_Invent));
        }
    }
}
