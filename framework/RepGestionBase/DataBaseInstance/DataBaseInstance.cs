namespace RepGestionBase.DataBaseInstance
{
    /// <summary>
    /// Instance de base de données
    /// </summary>
    public class DataBaseInstance
    {
    }
}
