namespace GestionVte.Bons
{
    /// <summary>
    /// Bon d'achat (bon) : son code et son montant
    /// </summary>
    public class MetierBon
    {
        private readonly string _Code;
        private readonly decimal _Montant;

        public MetierBon(string code, decimal montant)
        {
            _Code = code;
            _Montant = montant;
        }

        public string GetBonCode()
        {
            return _Code;
        }

        public decimal GetBonMontant()
        {
            return _Montant;
        }
    }
}
