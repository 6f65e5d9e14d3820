namespace RepGestionBase.Utilitaire.IMessage
{
    /// <summary>
    /// Nettoyage du message qu'une tâche planifiée envoie avec son résultat
    /// </summary>
    public class UMessageSanitizer
    {
    }
}
