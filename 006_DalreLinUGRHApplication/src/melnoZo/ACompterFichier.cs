/*
 * Fetches counter files into a fresh temporary folder and hands each one to the subclass's
 * Lecture. Files come either by FTP download, when the URL has a host, or by copying from a local
 * folder, selected with ';'-separated wildcard patterns. Fetched files can be zipped into a dated
 * archive, and compressed ones are passed to the extractor. Each file matching TypeFichier is
 * opened as ASCII into _File before Lecture is called. Afterwards the source files may be deleted
 * and the temporary folder is removed; NameList records each fetched name once and drives the
 * archive, the extraction and the deletion.
 */
using ICSharpCode.SharpZipLib.Zip;
using LoadResources;
using NetworkLayer.Server;
using NetworkLayer.Utilitaires;
using ralrifen_Referencier.Utilitaire;
using Port;
using RepGestionBase;
using RepMetier.MetierSage;
using System;
using System.Collections.Generic;
using System.IO;
using TemplateObjet;
using melnoZo.GestionCompter;

namespace melnoZo
{
    public abstract class ACompterFichier : ACompter
    {
        /// <summary>
        /// Static, so it is shared by all instances in the process; it is appended to archive names
        /// so that several archives made on the same day get distinct names.
        /// </summary>
        static int CptArchive = 0;

        /// <summary>
        /// Set just before each Lecture call to the file being read; the reader is disposed as soon
        /// as Lecture returns.
        /// </summary>
        protected StreamReader _File;
        protected string _FileName = "";

        public ACompterFichier(OptionCompter OptionCompter, ContexteReplicateur ContexteReplicateur)
            : base(OptionCompter, ContexteReplicateur)
        {
        }

        protected override void VaChercher()
        {
            // Keys are the fetched file names and the values are unused. Local names are stored
            // lowercased, while FTP names are stored as listed.
            var NameList = new Dictionary<string, string>();
            var Path = _ContexteReplicateur.RepEnvironment.Daemon.GetNewTmpFilename();
            DirectoryInfo di = null;

            // If the temporary path already exists it is emptied first, so no stale file from an
            // earlier run is read.
            if (Directory.Exists(Path))
            {
                di = new DirectoryInfo(Path);
                Message(LoadPack.StringFormat("Suppression des fichiers temporaires dans le dossier {0}", Path));
                IOPlus.DeleteDossier(Path);
            }

            di = Directory.CreateDirectory(Path);
            Message(LoadPack.StringFormat("Création du dossier {0}", Path));

            if (_OptionCompter.URL.Host != "")
            {
                //Si le transfert se fait en Ftp
                var fc = new FtpClient(_ContexteReplicateur.RepEnvironment.Daemon.Config.Proxy);
                fc.URL = _OptionCompter.URL;
                fc.Login(_ContexteReplicateur.ProgressTraitment);

                try
                {
                    var RechercheList = _OptionCompter.NameFiles.Split(';');

                    var RemoteList = fc.GetFileList(_ContexteReplicateur.ProgressTraitment);
                    foreach (var Filtre in RechercheList)
                    {
                        // Turns a wildcard filter into an anchored regex: after escaping, \?
                        // becomes any single character and \* any run of characters. For example,
                        // 'C*.txt' matches 'C0412.txt' but not 'xC0412.txt'. FTP matching keeps
                        // the case of the names.
                        var r = new System.Text.RegularExpressions.Regex(("^" + System.Text.RegularExpressions.Regex.Escape(Filtre) + "$").Replace("\\?", "(.)").Replace("\\*", "(.*)"));
                        foreach (var RemoteName in RemoteList)
                        {
                            if (r.IsMatch(RemoteName))
                            {
                                // A file matched by several filters is downloaded only once.
                                if (!NameList.ContainsKey(RemoteName))
                                {
                                    NameList.Add(RemoteName, "");
                                    Message(LoadPack.StringFormat("Téléchargement du fichier : {0}", RemoteName));
                                    fc.Download(_ContexteReplicateur.ProgressTraitment, RemoteName, Path.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + RemoteName);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    fc.Close();
                }
            }
            else
            {
                //Si le transfert se fait via un simple dossier
                _OptionCompter.URL.Path = _OptionCompter.URL.Path.Replace('/', System.IO.Path.DirectorySeparatorChar).TrimEnd(System.IO.Path.DirectorySeparatorChar);
                var RechercheList = _OptionCompter.NameFiles.Split(';');

                // The URL path has just been rewritten in the options with local separators and no
                // trailing separator, and that normalised path is reused later for deletion.
                var DirSourceInfo = new DirectoryInfo(_OptionCompter.URL.Path);
                FileInfo[] fis = DirSourceInfo.GetFiles();

                foreach (var Filtre in RechercheList)
                {
                    // Both the filter and the file name are lowercased, so local matching ignores
                    // case.
                    var r = new System.Text.RegularExpressions.Regex(("^" + System.Text.RegularExpressions.Regex.Escape(Filtre.ToLower()) + "$").Replace("\\?", "(.)").Replace("\\*", "(.*)"));
                    foreach (var fi in fis)
                    {
                        if (r.IsMatch(fi.Name.ToLower()))
                        {
                            if (!NameList.ContainsKey(fi.Name.ToLower()))
                            {
                                NameList.Add(fi.Name.ToLower(), "");
                                // The copy is stored under the lowercased name and overwrites any
                                // file of that name in the temporary folder.
                                Message(LoadPack.StringFormat("Copie du fichier : {0}", fi));

                                //il faut copier le fichier
                                fi.CopyTo(Path.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + fi.Name.ToLower(), true);
                            }
                        }
                    }
                }
            }

            //Si demander sauvegarde les fichiers dans l'archive
            if (_OptionCompter.Archive)
            {
                var NameArchive = "";
                // An empty CheminArchive falls back to a folder named after the licence, under the
                // user's local application data.
                if (_OptionCompter.CheminArchive != "")
                {
                    NameArchive = _OptionCompter.CheminArchive.Replace('/', System.IO.Path.DirectorySeparatorChar);
                }
                else
                {
                    NameArchive = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + "Archive-" + _ContexteReplicateur.RepEnvironment.Daemon.Licence.Name;
                }
                if (!Directory.Exists(NameArchive))
                {
                    Directory.CreateDirectory(NameArchive);
                    Message(LoadPack.StringFormat("Création du dossier {0}", NameArchive));
                }

                var NameArchiveDate = "";
                // Loops until a name not yet on disk is found, incrementing CptArchive on every
                // try. '/' and ':' are replaced by '.' so that the formatted date can be used in a
                // file name.
                do
                {
                    NameArchiveDate = NameArchive.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + LoadPack.StringFormat("Archive-{0:d}-{1}.zip", DateTime.Now, CptArchive++).Replace('/', '.').Replace(':', '.');
                }
                while (File.Exists(NameArchiveDate));
                Message(LoadPack.StringFormat("Création de l'archive : {0}", NameArchiveDate));

                using (var fs = new FileStream(NameArchiveDate, FileMode.Create))
                using (var Archive = new ZipSecurizedArchive(fs))
                {
                    // Entries are added under their NameList names, so the archive mirrors exactly
                    // what was fetched.
                    Archive.Password = null;
                    foreach (var FileName in NameList.Keys)
                    {
                        Archive.AddFile(Path.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + FileName, FileName);
                    }
                }
            }

            var ListeFileExtract = new List<string>();
            // The extractor receives the temporary folder, the fetched names and a list that it
            // fills; each entry of that list is logged below.
            Extracteur.DecompressionLocal(Path, NameList, ListeFileExtract);
            foreach (var Extract in ListeFileExtract)
            {
                Message(LoadPack.StringFormat("Extraction de {0}", Extract));
            }


            //Gestion de la lecture des fichiers
            var ListeFichier = di.GetFileSystemInfos();

            // An empty TypeFichier becomes '*', which matches every file. The default '*.*' only
            // matches names that contain a dot.
            if (_OptionCompter.TypeFichier == "")
            {
                _OptionCompter.TypeFichier = "*";
            }

            var rnom = new System.Text.RegularExpressions.Regex(("^" + System.Text.RegularExpressions.Regex.Escape(_OptionCompter.TypeFichier.ToLower()) + "$").Replace("\\?", "(.)").Replace("\\*", "(.*)"));

            foreach (var Fichier in ListeFichier)
            {
                // Subfolders are skipped, so only top-level files of the temporary folder are
                // read.
                if ((Fichier.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    if (rnom.IsMatch(Fichier.Name.ToLower()))
                    {
                        _FileName = Fichier.FullName;
                        using (_File = new StreamReader(Fichier.FullName, System.Text.Encoding.ASCII))
                        {
                            Lecture();
                        }
                    }
                }
            }

            // Deletion runs only after every file was read. If Lecture throws, nothing is deleted
            // at the source and the temporary folder is left in place.
            if (_OptionCompter.DeleteServeur)
            {
                //Si le transfert se fait en Ftp
                if (_OptionCompter.URL.Host != "")
                {
                    var fc = new FtpClient(_ContexteReplicateur.RepEnvironment.Daemon.Config.Proxy);
                    fc.URL = _OptionCompter.URL;
                    fc.Login(_ContexteReplicateur.ProgressTraitment);
                    try
                    {
                        foreach (var RemoteName in NameList.Keys)
                        {
                            fc.DeleteRemoteFile(_ContexteReplicateur.ProgressTraitment, RemoteName);
                        }
                    }
                    finally
                    {
                        fc.Close();
                    }
                }
                else
                {
                    _OptionCompter.URL.Path = _OptionCompter.URL.Path.Replace('/', System.IO.Path.DirectorySeparatorChar).TrimEnd(System.IO.Path.DirectorySeparatorChar);

                    foreach (var RemoteName in NameList.Keys)
                    {
                        // Deletes by the lowercased NameList name, joined to the normalised source
                        // path.
                        File.Delete(_OptionCompter.URL.Path.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar + RemoteName);
                    }

                }
            }

            IOPlus.DeleteDossier(di);
        }
    }
}
