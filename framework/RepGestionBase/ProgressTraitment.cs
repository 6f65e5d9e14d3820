using System.Threading;

namespace RepGestionBase
{
    /// <summary>
    /// Progression d'un traitement : son annulation, vérifiée aux étapes et pendant les attentes
    /// </summary>
    public class ProgressTraitment
    {
        private readonly CancellationTokenSource _Annulation = new CancellationTokenSource();

        public CancellationToken CreateCancelToken()
        {
            return _Annulation.Token;
        }

        public void CancelCheck()
        {
            _Annulation.Token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Demande l'arrêt du traitement
        /// </summary>
        public void Annuler()
        {
            _Annulation.Cancel();
        }

        public void CancelableSleep(int ms)
        {
            _Annulation.Token.WaitHandle.WaitOne(ms);
            CancelCheck();
        }
    }
}
