namespace sydaZo.PrestaShop.LinkApi
{
    /// <summary>
    /// Code "error" des réponses du module PolarisLink
    /// </summary>
    public enum LinkAPIError
    {
        NoError = 0
    }
}
