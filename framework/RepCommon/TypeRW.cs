namespace RepCommon
{
    /// <summary>
    /// Mode d'une ligne lue : ReadOnly, elle est enregistrée si elle a changé ; Equilibrage, elle n'est pas enregistrée
    /// </summary>
    public enum TypeRW
    {
        ReadOnly,
        Equilibrage
    }
}
