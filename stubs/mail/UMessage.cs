// Stand-in for the mail service (IMail, SMTP): Send writes each message as a .eml file, with its attachments beside it,
// into the folder UMessage.Dossier (mails beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RepGestionBase;
using RepGestionBase.Utilitaire.IMessage;

namespace piu_Systeme.IMail
{
    public class UMessage
    {
        public static string Dossier = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mails");

        public string BigBody = "";
        public string Subject = "";

        private readonly List<string> _Destinataires = new List<string>();
        private readonly List<KeyValuePair<UMessageAttachment, string>> _PiecesJointes = new List<KeyValuePair<UMessageAttachment, string>>();

        public void AddRecipient(string adresse)
        {
            _Destinataires.Add(adresse);
        }

        public void AddAttachment(UMessageAttachment piece, string extension, UMessageAttachmentZipMethod zip, object options)
        {
            _PiecesJointes.Add(new KeyValuePair<UMessageAttachment, string>(piece, extension));
        }

        public void Send(ContexteMetier ctx, string expediteur)
        {
            Directory.CreateDirectory(Dossier);
            string nom = Path.Combine(Dossier, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff-") + Guid.NewGuid().ToString("N").Substring(0, 6));
            var eml = new StringBuilder().AppendLine("From: " + expediteur).AppendLine("To: " + string.Join(", ", _Destinataires)).AppendLine("Subject: " + Subject);
            for (int i = 0; i < _PiecesJointes.Count; i++)
            {
                UMessageAttachment piece = _PiecesJointes[i].Key;
                string fichier = nom + "-" + i + _PiecesJointes[i].Value;
                if (piece.Supprime)
                    File.Move(piece.Chemin, fichier);
                else
                    File.Copy(piece.Chemin, fichier);
                eml.AppendLine("X-Attachment: " + Path.GetFileName(fichier) + " (" + piece.Nom + _PiecesJointes[i].Value + ")");
            }
            File.WriteAllText(nom + ".eml", eml.AppendLine().Append(BigBody).ToString());
        }
    }
}

namespace RepGestionBase.Utilitaire.IMessage
{
    public class UMessageAttachment
    {
        public string Chemin;
        public string Nom;
        public bool Supprime;

        public static UMessageAttachment CreateFromFile(string chemin, string nom, object options, bool supprime)
        {
            return new UMessageAttachment { Chemin = chemin, Nom = nom, Supprime = supprime };
        }
    }
}
