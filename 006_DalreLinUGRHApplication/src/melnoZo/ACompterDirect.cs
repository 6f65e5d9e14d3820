/*
 * Base for counters read directly over a port. The port is built from the serialiser options at
 * construction. VaChercher opens it, runs Lecture and then MiseAlHeure, and closes the port even
 * if either throws.
 */
using Port;
using RepGestionBase;
using RepMetier.MetierSage;
using melnoZo.GestionCompter;

namespace melnoZo
{
    public abstract class ACompterDirect : ACompter
    {
        protected readonly IPort _Port;

        /// <summary>
        /// Cpt is passed by reference so the decoder can add to a running total that is shared
        /// across calls.
        /// </summary>
        protected abstract DonneeCompter DecoderDonnee(int IdCapteur, string DonneeReception, ref int Cpt);
        protected abstract void MiseAlHeure();

        public ACompterDirect(OptionCompter OptionCompter, ContexteReplicateur ContexteReplicateur) : base(OptionCompter, ContexteReplicateur)
        {
            _Port = _OptionCompter.SerialiseurOption.OptionPort.CreatePort();
        }

        protected override void VaChercher()
        {
            _Port.Open();
            try
            {
                Lecture();
                MiseAlHeure();
            }
            finally
            {
                _Port.Close();
            }
        }
    }
}
