using logger;
using RepClient;
using RepGestionBase;
using RepGestionBase.Replication;
using static RepCommon.Constantes;

namespace LienSGBDM
{
    /// <summary>
    /// Contexte d'un traitement du poste client : la base du réplicateur, le journal de l'application, et le traitement
    /// qui en suit la progression
    /// </summary>
    public class ContexteFrontEnd : ContexteMetier
    {
        public readonly DesignProgress.Traitment Traitment;

        public ContexteFrontEnd(DesignProgress.Traitment Traitment)
            : base(SGBDM.Replicateur.ConnectionString, ULog.AppLog, SGBDM.Replicateur.IOLicence, Traitment)
        {
            this.Traitment = Traitment;
        }

        public RepMessage SendToReplicateur(Instruction Instruction, RepPriorities Priority)
        {
            return SendToReplicateur(Instruction, Priority, JobTypes.Admin);
        }
    }
}
