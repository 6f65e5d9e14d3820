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

    public class UserParams
    {
        public string Username;
    }

    /// <summary>
    /// Liste des paramètres utilisateur que déclarent les plug-ins
    /// </summary>
    public class ParamsSet
    {
    }
}
