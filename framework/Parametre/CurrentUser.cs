using TemplateObjet.ParamsControl;

namespace Parametre
{
    /// <summary>
    /// Utilisateur connecté (le démarrage du programme remplit ses paramètres)
    /// </summary>
    public static class CurrentUser
    {
        private class ParamsUtilisateur : IParamsValues
        {
            public LocalComportement LocalComportement { get; } = new LocalComportement();
        }

        public static IParamsValues Params = new ParamsUtilisateur();
    }
}
