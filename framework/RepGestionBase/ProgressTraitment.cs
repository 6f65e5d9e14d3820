using System.Threading;

namespace RepGestionBase
{
    /// <summary>
    /// Suivi d'un traitement : son annulation
    /// </summary>
    public class ProgressTraitment
    {
        private readonly CancellationTokenSource _Annulation = new CancellationTokenSource();

        /// <summary>
        /// Arrête le traitement (OperationCanceledException) s'il a été annulé
        /// </summary>
        public void CancelCheck()
        {
            _Annulation.Token.ThrowIfCancellationRequested();
        }
    }
}
