namespace IOLicence
{
    /// <summary>
    /// Lecteur de la licence du produit. Aucune licence n'est disponible sur ce poste :
    /// toute option est refusée (nombre 0) et il n'y a pas d'identifiant de licence.
    /// </summary>
    public class Licence
    {
        public string LicenceID
        {
            get { return null; }
        }

        public string Name
        {
            get { return null; }
        }

        public int GetOptionNb(IOLicenceOptions option)
        {
            return 0;
        }
    }
}
