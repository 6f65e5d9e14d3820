namespace RepClient
{
    /// <summary>
    /// Codes de réponse du réplicateur
    /// </summary>
    public enum Codes
    {
        OK,
        erreur,
        deroulement_options
    }

    /// <summary>
    /// Réponse du réplicateur à un message
    /// </summary>
    public class RepMessage
    {
        public readonly Codes AnswerCode;
        public readonly string Message;

        public RepMessage(Codes answerCode, string message = "")
        {
            AnswerCode = answerCode;
            Message = message;
        }

        /// <summary>
        /// Texte de la réponse : l'erreur, ou les numéros des lignes créées (NoReturns)
        /// </summary>
        public string StrErr
        {
            get { return Message; }
        }
    }

    public static class ReplicatorReturnCode
    {
        public const Codes OK = Codes.OK;
    }

    /// <summary>
    /// Requêtes texte envoyées au réplicateur : "COMMANDE données"
    /// </summary>
    public static class VNWPacket
    {
        public static string BuildQuery(string command, string data)
        {
            return command + " " + data;
        }
    }
}
