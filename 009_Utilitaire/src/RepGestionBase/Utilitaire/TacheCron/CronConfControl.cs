/*
 * Declares the contracts for cron tasks: a configuration control that saves its parameters to a
 * string and reloads them from one, a result sender exposing an outgoing message and a get-only
 * sanitizer, and the delivery methods for a result.
 */
using System;
using System.ComponentModel;

using RepCommon.Utilitaires.Extensions;
using RepGestionBase.Utilitaire.IMessage;

namespace RepGestionBase.Utilitaire.TacheCron
{
    public interface ICronConfControl
    {
        /// <summary>
        /// Sauvegarde les paramètres dans une string
        /// </summary>
        string SaveToString();

        /// <summary>
        /// Charge les paramètres depuis une string
        /// </summary>
        void LoadFromString(string XML);
        void PostData(string NoProfil);
    }

    public interface ISendResultCronTask
    {
        UMessageModele MsgOut { get; set; }
        UMessageSanitizer MsgSanitizer { get; }
    }

    /// <summary>
    /// Each value is a distinct power of two, so several methods combine into one value; for
    /// example, File | Email gives 5.
    /// </summary>
    [Flags]
    public enum SendWorkMethods
    {
        [Description("Chemin sur le serveur")]
        File = 1,
        [Description("Sur un serveur externe via FTP/SFTP/IMAP")]
        FTP = 2,
        [Description("Envoi par courrier électronique")]
        Email = 4,
        [Description("Envoi par messagerie interne")]
        IMsg = 8
    };
}
