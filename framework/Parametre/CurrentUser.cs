using TemplateObjet.ParamsControl;

namespace Parametre
{
    /// <summary>
    /// Utilisateur connecté et ses paramètres
    /// </summary>
    public static class CurrentUser
    {
        public static UserParams Params = new UserParams();

        public static readonly ParamsSet ParamsList = new ParamsSet();
    }

    public class UserParams : IParamsValues
    {
        public string Username;

        public LocalComportement LocalComportement { get; } = new LocalComportement();
    }

    /// <summary>
    /// Liste des paramètres utilisateur que déclarent les plug-ins
    /// </summary>
    public class ParamsSet
    {
    }
}
