/*
 * Reads the current user's saved parameter values from PostgreSQL into UserParams.Valeurs. For
 * each parameter declared in ParamsSet, it then sets the LocalComportement field of the same name
 * from the saved value, or else from the declared default. UserParams answers lookups, returning
 * an empty string for a missing key, which GetBool reads as false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Npgsql;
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

        /// <summary>
        /// Valeurs des paramètres enregistrées pour l'utilisateur : elles priment sur celles des réglages (GetString, GetBool) ;
        /// chaque paramètre déclaré (sinon son défaut) va au champ du même nom de LocalComportement
        /// </summary>
        public static void LoadParams(string connectionString)
        {
            // If the query returns the same name twice, the last row wins; a NULL value is stored
            // as "".
            var valeurs = new Dictionary<string, string>();
            using (var cnx = new NpgsqlConnection(connectionString))
            {
                cnx.Open();
                var cmd = new NpgsqlCommand("SELECT nom, valeur FROM parametre_utilisateur WHERE username = @u", cnx);
                // A null Username is queried as "".
                cmd.Parameters.AddWithValue("u", Params.Username ?? "");
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        valeurs[reader.GetString(0)] = reader.IsDBNull(1) ? "" : reader.GetString(1);
            }
            // Merges without clearing, so keys loaded earlier and absent from the database keep
            // their values.
            foreach (var valeur in valeurs)
                Params.Valeurs[valeur.Key] = valeur.Value;
            foreach (var param in ParamsList.Params)
            {
                // GetField finds only public fields, and parameters without a matching field are
                // skipped.
                var champ = typeof(LocalComportement).GetField(param.Name);
                if (champ != null)
                    champ.SetValue(Params.LocalComportement, champ.FieldType == typeof(bool) && valeurs.TryGetValue(param.Name, out string texte) && !bool.TryParse(texte, out _) ? Params.GetBool(param.Name)
                        : Convert.ChangeType(valeurs.TryGetValue(param.Name, out string valeur) ? valeur : param.DefaultValue, champ.FieldType, CultureInfo.InvariantCulture));
            }
        }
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
            // Only the exact texts "true" and "1" count as true, so "True" gives false here.
            return GetString(key) == "true" || GetString(key) == "1";
        }
    }

    /// <summary>
    /// Liste des paramètres utilisateur que déclarent les plug-ins
    /// </summary>
    public class ParamsSet
    {
        public readonly List<ParamCategory> Categories = new List<ParamCategory>();

        /// <summary>
        /// Filled by AddParam; duplicates are kept, and in LoadParams a later duplicate sets the
        /// field last.
        /// </summary>
        public readonly List<Param> Params = new List<Param>();

        public void AddCategory(ParamCategory Category)
        {
            Categories.Add(Category);
        }

        public void AddParam(Param Param)
        {
            Params.Add(Param);
        }
    }
}
