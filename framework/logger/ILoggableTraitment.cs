namespace logger
{
    /// <summary>
    /// Traitement (fenêtre de progression, tâche) auquel un journal peut être attaché
    /// </summary>
    public interface ILoggableTraitment
    {
    }
}
