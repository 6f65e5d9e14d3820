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

        /// <summary>
        /// Valeurs des paramètres nommés de l'utilisateur
        /// </summary>
        public readonly System.Collections.Generic.Dictionary<string, string> Valeurs = new System.Collections.Generic.Dictionary<string, string>();

        public string GetString(string key)
        {
            return Valeurs.TryGetValue(key, out string valeur) ? valeur : "";
        }

        public bool GetBool(string key)
        {
            return GetString(key) == "true" || GetString(key) == "1";
        }
    }

    /// <summary>
    /// Liste des paramètres utilisateur que déclarent les plug-ins
    /// </summary>
    public class ParamsSet
    {
    }
}
