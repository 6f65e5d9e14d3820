/*
 * Prints a purchase voucher on the ticket printer port, as text giving the voucher's code and
 * amount, the store number and the sale's NF525 internal number.
 */
using ImpressionDirect;
using LienSGBDM;
using LoadResources;
using norteRo.Metier.Vente;

namespace GestionVte.Bons
{
    /// <summary>
    /// Bons d'achat : leur impression sur l'imprimante de tickets
    /// </summary>
    public static class ListeBon
    {
        public static void PrintBon(ContexteFrontEnd c, MetierBon bon, string noMagasin, string email, MetierDebit debit, bool forcePhysique)
        {
            // A debit with no sale line number is printed with internal number 0, which
            // FormatNF525DocumentNoInterne turns into twelve zeros.
            ParamIDirect.OptionIDirect.PortTicket.Sort(c, LoadPack.StringFormat("Bon d'achat {0} : {1:N2}\nMagasin {2}, vente {3}", bon.GetBonCode(), bon.GetBonMontant(), noMagasin,
                Signature.FormatNF525DocumentNoInterne(debit.GetLigVteNoLigVte() ?? 0)), email, forcePhysique);
        }
    }
}
