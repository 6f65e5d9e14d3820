namespace RepCommon
{
    /// <summary>
    /// Constantes communes aux applications et au réplicateur
    /// </summary>
    public static class Constantes
    {
    }
}
