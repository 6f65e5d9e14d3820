/*
 * Talks FTP to the folder named by URL, with one FtpWebRequest per operation: check the login,
 * list the names in the folder, download a file to disk, or delete one. Requete builds every
 * request from Adresse and gives it the URL's credentials, the proxy passed to the constructor and
 * a single connection group name, so Close can drop all the connections this client opened. URL
 * must be assigned before the first call. Each public method checks Progress for cancellation only
 * before it sends its request, and server errors come out of GetResponse as exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using NetworkLayer.Utilitaires;
using RepGestionBase;

namespace NetworkLayer.Server
{
    /// <summary>
    /// Client FTP (FtpWebRequest) du dossier de l'URL : liste, téléchargement et suppression des fichiers
    /// </summary>
    public class FtpClient
    {
        private readonly IWebProxy _Proxy;
        /// <summary>
        /// A new GUID for each client keeps its pooled connections apart from other clients'
        /// connections, so Close shuts only its own.
        /// </summary>
        private readonly string _Groupe = Guid.NewGuid().ToString("N");

        public VNWURL URL;

        public FtpClient(IWebProxy Proxy)
        {
            _Proxy = Proxy;
        }

        private Uri Adresse(string Nom)
        {
            // Slashes around the path are trimmed before the join: Path "/in/" with Nom "a.txt"
            // gives the path in/a.txt, and Nom "" gives the folder itself, in/.
            return new UriBuilder("ftp", URL.Host, URL.Port, URL.Path.Trim('/') + "/" + Nom).Uri;
        }

        private FtpWebRequest Requete(string Methode, string Nom)
        {
            var Requete = (FtpWebRequest)WebRequest.Create(Adresse(Nom));
            Requete.Method = Methode;
            Requete.Credentials = new NetworkCredential(URL.Utilisateur, URL.MotDePasse);
            Requete.Proxy = _Proxy;
            Requete.ConnectionGroupName = _Groupe;
            return Requete;
        }

        /// <summary>
        /// Vérifie le serveur et l'identification
        /// </summary>
        public void Login(ProgressTraitment Progress)
        {
            Progress.CancelCheck();
            // Asking for the working directory is a small request that succeeds only if the server
            // answers and accepts the login; the response is closed at once.
            Requete(WebRequestMethods.Ftp.PrintWorkingDirectory, "").GetResponse().Close();
        }

        public IEnumerable<string> GetFileList(ProgressTraitment Progress)
        {
            Progress.CancelCheck();
            var Noms = new List<string>();
            using (var Reponse = Requete(WebRequestMethods.Ftp.ListDirectory, "").GetResponse())
            using (var Lecteur = new StreamReader(Reponse.GetResponseStream()))
            {
                string Ligne;
                while ((Ligne = Lecteur.ReadLine()) != null)
                {
                    // Blank lines are skipped, and any directory part up to the last '/' is
                    // dropped, so "in/a.txt" yields "a.txt".
                    if (Ligne != "")
                    {
                        Noms.Add(Ligne.Substring(Ligne.LastIndexOf('/') + 1));
                    }
                }
            }
            // The whole listing has been read and the response closed before the list is returned.
            return Noms;
        }

        public void Download(ProgressTraitment Progress, string NomDistant, string CheminLocal)
        {
            Progress.CancelCheck();
            // File.Create replaces any existing local file, and the download is copied into it in
            // full before both streams close.
            using (var Reponse = Requete(WebRequestMethods.Ftp.DownloadFile, NomDistant).GetResponse())
            using (var Fichier = File.Create(CheminLocal))
            {
                Reponse.GetResponseStream().CopyTo(Fichier);
            }
        }

        public void DeleteRemoteFile(ProgressTraitment Progress, string NomDistant)
        {
            Progress.CancelCheck();
            Requete(WebRequestMethods.Ftp.DeleteFile, NomDistant).GetResponse().Close();
        }

        /// <summary>
        /// Ferme la connexion gardée entre les requêtes
        /// </summary>
        public void Close()
        {
            // Finds the service point for the folder address and closes only this client's
            // connection group; later requests open new connections.
            ServicePointManager.FindServicePoint(Adresse("")).CloseConnectionGroup(_Groupe);
        }
    }
}
