namespace RepCommon
{
    /// <summary>
    /// Constantes communes aux applications et au réplicateur
    /// </summary>
    public static class Constantes
    {
        /// <summary>
        /// Priorités des messages du réplicateur
        /// </summary>
        public enum RepPriorities
        {
            Realtime,
            repPrioHaute,
            User,
            MsgInfo,
            Normal
        }

        /// <summary>
        /// Types des messages du réplicateur
        /// </summary>
        public enum JobTypes
        {
            Admin,
            DELETE,
            jobInformation,
            Calcul
        }

        /// <summary>
        /// Réponses du réplicateur aux messages
        /// </summary>
        public static class JobAnswers
        {
            public const RepClient.Codes JobExcuteOk = RepClient.Codes.OK;
        }
    }
}
