/*
 * Reads a customer order's label and total from si_entcdecli and adds a new down payment to the
 * stored one through the replicator. The order number arrives as a string and is converted to a
 * long before each query, so a non-numeric value throws before any SQL is built.
 */
using System;
using RepGestionBase;
using RepGestionBase.Replication;
using static RepCommon.Constantes;

namespace piu_Ventes.CdeClient
{
    /// <summary>
    /// Commande, réservation ou devis d'un client (si_entcdecli)
    /// </summary>
    public class MetierCdeClient
    {
        /// <summary>
        /// The values follow declaration order: Commande 0, Reservation 1, Devis 2.
        /// ListeReservation casts type_cde to this enum, so stored numbers must use the same
        /// mapping.
        /// </summary>
        public enum TypeCdeClient
        {
            Commande,
            Reservation,
            Devis
        }

        private string _Libelle;
        private decimal _MontantTotal;

        /// <summary>
        /// With no matching row, Load still returns an object with a null label and a zero total.
        /// </summary>
        public static MetierCdeClient Load(ContexteMetier ctx, string noCdeCli)
        {
            var cde = new MetierCdeClient();
            ctx.SQLReader(string.Format("SELECT libelle, montant_total FROM si_entcdecli WHERE no_si_entcdecli = {0}", Convert.ToInt64(noCdeCli)), r =>
            {
                cde._Libelle = r.DataReader.IsDBNull(0) ? "" : r.DataReader.GetString(0);
                cde._MontantTotal = r.DataReader.GetDecimal(1);
            });
            return cde;
        }

        public string GetLibelle()
        {
            return _Libelle;
        }

        public decimal GetMontantTotal()
        {
            return _MontantTotal;
        }

        /// <summary>
        /// Acompte pris sur la commande, ajouté à ceux qu'elle a déjà
        /// </summary>
        public static void SetCdeCliAcompte(ContexteMetier ctx, string noCdeCli, decimal acompte)
        {
            // The new amount is added to the stored one. For example, a stored 50 plus an acompte
            // of 20 sends 70 in the update job.
            acompte += ctx.SqlQueryScalar<decimal>(string.Format("SELECT acompte FROM si_entcdecli WHERE no_si_entcdecli = {0}", Convert.ToInt64(noCdeCli)));
            ctx.SendToReplicateur(new InsUpdateMagic("si_entcdecli", new[] { new Field("acompte", acompte) }, Convert.ToInt64(noCdeCli)), RepPriorities.Normal, JobTypes.Admin);
        }
    }
}
