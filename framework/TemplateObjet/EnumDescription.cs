using System;
using System.ComponentModel;
using System.Reflection;

namespace TemplateObjet
{
    /// <summary>
    /// Texte affiché d'une valeur d'énumération : l'attribut Description d'un de ses noms, sinon son nom
    /// </summary>
    public static class EnumDescription
    {
        public static string ReturnDescription(Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (description != null && value.Equals(field.GetValue(null)))
                    return description.Description;
            }
            return value.ToString();
        }
    }
}
