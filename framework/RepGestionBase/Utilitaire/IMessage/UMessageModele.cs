namespace RepGestionBase.Utilitaire.IMessage
{
    /// <summary>
    /// Modèle du message qu'une tâche planifiée envoie avec son résultat
    /// </summary>
    public class UMessageModele
    {
    }
}
