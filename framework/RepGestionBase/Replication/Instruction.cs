using System.Collections.Generic;
using Npgsql;
using static RepCommon.Constantes;

namespace RepGestionBase.Replication
{
    /// <summary>
    /// Instruction d'un message du réplicateur (ajout, modification, suppression), appliquée dans la transaction du message
    /// </summary>
    public abstract class Instruction
    {
        /// <summary>
        /// Marque DNRAM de l'instruction ; le réplicateur du programme, seul serveur, n'en tient pas compte
        /// </summary>
        public bool DNRAM { get; set; }

        public abstract void Execute(NpgsqlConnection cnx);
    }

    /// <summary>
    /// Message du réplicateur : ses instructions, appliquées ensemble ou pas du tout
    /// </summary>
    public class RepJob
    {
        public readonly List<Instruction> Instructions;
        public RepPriorities Priority = RepPriorities.Normal;
        public JobTypes JobType = JobTypes.Admin;
        public string[] No_Magasins;

        public RepJob(params Instruction[] instructions)
        {
            Instructions = new List<Instruction>(instructions);
        }

        public RepJob(IEnumerable<Instruction> instructions)
        {
            Instructions = new List<Instruction>(instructions);
        }
    }
}
