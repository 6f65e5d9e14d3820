namespace RepCommon.Utilitaires.Extensions
{
    /// <summary>
    /// Extensions des énumérations
    /// </summary>
    public static class EnumExtensions
    {
    }
}
