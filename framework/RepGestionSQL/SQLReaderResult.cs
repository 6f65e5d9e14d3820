namespace RepGestionSQL
{
    /// <summary>
    /// Résultat d'une lecture SQL directe
    /// </summary>
    public class SQLReaderResult
    {
    }
}
