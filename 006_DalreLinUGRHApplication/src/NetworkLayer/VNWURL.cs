namespace NetworkLayer.Utilitaires
{
    /// <summary>
    /// Adresse d'une source de fichiers : serveur FTP (Host) ou, si Host est vide, dossier local ou réseau (Path)
    /// </summary>
    public class VNWURL
    {
        public string Host = "";
        public int Port = 21;
        public string Path = "";
        public string Utilisateur = "anonymous";
        public string MotDePasse = "";
    }
}
