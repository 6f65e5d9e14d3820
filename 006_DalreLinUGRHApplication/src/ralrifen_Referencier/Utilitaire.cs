/*
 * Folder and zip helpers built on SharpZipLib. ZipSecurizedArchive writes entries into a stream
 * the caller keeps: set Password before adding files so entries get AES-256, then Dispose to
 * finish the archive. Extracteur unpacks listed .zip files into their own folder and deletes each
 * archive afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ralrifen_Referencier.Utilitaire
{
    public static class IOPlus
    {
        public static void DeleteDossier(string Chemin)
        {
            // Recursive: deletes the folder with all files and subfolders.
            Directory.Delete(Chemin, true);
        }

        public static void DeleteDossier(DirectoryInfo Dossier)
        {
            Dossier.Delete(true);
        }
    }

    /// <summary>
    /// Archive zip écrite dans un flux, chiffrée si un mot de passe est donné
    /// </summary>
    public class ZipSecurizedArchive : IDisposable
    {
        private readonly ZipOutputStream _Zip;

        public ZipSecurizedArchive(Stream Flux)
        {
            // With IsStreamOwner false, disposing finishes the zip but leaves the caller's stream
            // open.
            _Zip = new ZipOutputStream(Flux) { IsStreamOwner = false };
        }

        public string Password
        {
            set { _Zip.Password = value; }
        }

        public void AddFile(string Chemin, string Nom)
        {
            // CleanName normalises the entry name; AESKeySize 256 encrypts the entry when a
            // password is set and 0 leaves it unencrypted; the entry keeps the file's last write
            // time.
            _Zip.PutNextEntry(new ZipEntry(ZipEntry.CleanName(Nom)) { DateTime = File.GetLastWriteTime(Chemin), AESKeySize = _Zip.Password != null ? 256 : 0 });
            using (var Fichier = File.OpenRead(Chemin))
            {
                Fichier.CopyTo(_Zip);
            }
            // Closing the entry lets the next PutNextEntry start a new one.
            _Zip.CloseEntry();
        }

        public void Dispose()
        {
            _Zip.Dispose();
        }
    }

    public static class Extracteur
    {
        /// <summary>
        /// Remplace chaque archive .zip de la liste, dans le dossier, par les fichiers qu'elle contient ; ajoute leurs noms à la liste des extraits
        /// </summary>
        public static void DecompressionLocal(string Dossier, Dictionary<string, string> NameList, List<string> ListeExtraits)
        {
            foreach (var Nom in NameList.Keys)
            {
                var Chemin = Path.Combine(Dossier, Nom);
                // Names not ending in .zip, in any case, or with no file in the folder are
                // skipped.
                if (!Nom.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) || !File.Exists(Chemin))
                {
                    continue;
                }
                using (var Zip = new ZipFile(Chemin))
                {
                    foreach (ZipEntry Entree in Zip)
                    {
                        if (!Entree.IsFile)
                        {
                            continue;
                        }
                        // Subfolder paths are dropped, so all entries land directly in Dossier and
                        // File.Create overwrites a file of the same name.
                        var Extrait = Path.GetFileName(Entree.Name);
                        using (var Source = Zip.GetInputStream(Entree))
                        using (var Fichier = File.Create(Path.Combine(Dossier, Extrait)))
                        {
                            Source.CopyTo(Fichier);
                        }
                        ListeExtraits.Add(Extrait);
                    }
                }
                // Runs after the using block has closed the ZipFile, which holds the archive open
                // until then.
                File.Delete(Chemin);
            }
        }
    }
}
