namespace Templates
{
    /// <summary>
    /// Fenêtres qui choisissent des lignes pour un contrôle parent
    /// </summary>
    public static class ManagingParent
    {
        public delegate void SelectEventHandler(object source, Listes.BrowseEventDataArgs e);
    }
}
