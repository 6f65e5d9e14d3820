/*
 * Builds replication instructions that insert an inventory barcode file header and its barcode
 * lines, and that quarantine an inventory. Identifiers arrive as strings and are converted with
 * Convert, so a non-numeric string throws FormatException before any instruction is built.
 */
using System;
using RepGestionBase.Replication;

namespace GestionBase
{
    /// <summary>
    /// Instructions d'ajout des fichiers de codes barres d'inventaire et de leurs lignes
    /// </summary>
    public static partial class Add
    {
        public static Instruction EntInvBar(string Libelle, string No_Invent, string No_Magasin, DateTime Date, string Fichier, int Etat)
        {
            // No_Magasin is the only identifier for which null gives a NULL field; Convert.ToInt64
            // would turn null into 0.
            return new InsertMagic("entinvbar", new Field("libelle", Libelle), new Field("no_invent", Convert.ToInt64(No_Invent)),
                new Field("no_magasin", No_Magasin == null ? (object)null : Convert.ToInt64(No_Magasin)), new Field("date", Date), new Field("fichier", Fichier), new Field("etat", Etat));
        }

        public static Instruction InvCode(string Code_Barres, int Qte, string No_EntInvBar)
        {
            return new InsertMagic("invcode", new Field("code_barres", Code_Barres), new Field("qte", Qte), new Field("no_entinvbar", Convert.ToInt64(No_EntInvBar)));
        }
    }

    /// <summary>
    /// Instructions de suppression (mise en quarantaine) des fiches
    /// </summary>
    public static partial class Delete
    {
        public static Instruction Invent(string No_Invent, string Quarantaine)
        {
            // For example, Quarantaine "1" writes 1 into the invent row whose key is No_Invent.
            return new InsUpdateMagic("invent", new[] { new Field("quarantaine", Convert.ToInt32(Quarantaine)) }, Convert.ToInt64(No_Invent));
        }
    }
}
