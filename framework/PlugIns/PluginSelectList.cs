namespace PlugIns
{
    /// <summary>
    /// Liste de sélection dont les actions des plug-ins reçoivent { TypeParam, sélection }
    /// </summary>
    public static class PluginSelectList
    {
        public enum TypeParam
        {
            Critere
        }
    }
}
