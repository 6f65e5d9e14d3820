namespace logger
{
    /// <summary>
    /// Journal des événements techniques NF525 d'un journal : chaque événement est une entrée AUDIT portant son code
    /// </summary>
    public class AccesAuditNF525
    {
        private readonly ULog _Log;

        public AccesAuditNF525(ULog log)
        {
            _Log = log;
        }

        public void Audit140_ImportationDonnees(string tag)
        {
            _Log.Audit("NF525 140 : Importation de données {0}", tag);
        }

        public void Audit150_ImprimanteIndisponible(string text, object detail)
        {
            _Log.Audit("NF525 150 : Imprimante indisponible {0} {1}", text, detail);
        }
    }
}
