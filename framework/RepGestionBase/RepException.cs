/*
 * Wraps a failed replicator reply in an exception whose message joins the answer code and its
 * text.
 */
using System;
using RepClient;

namespace RepGestionBase
{
    /// <summary>
    /// Réponse en erreur du réplicateur
    /// </summary>
    public class RepException : Exception
    {
        /// <summary>
        /// Keeps the whole reply so a handler can read its code.
        /// </summary>
        public readonly RepMessage RepMessage;

        public RepException(RepMessage msg)
            : base(msg.AnswerCode + " : " + msg.Message)
        {
            RepMessage = msg;
        }
    }
}
