namespace RepCommon.Utilitaires
{
    /// <summary>
    /// Utilitaires communs
    /// </summary>
    public static class Utilitaires
    {
    }
}
