/*
 * Packs a request to run a scheduled task now into a tache XML element, wrapped under the
 * CRONTACHE command, and reads that element back.
 */
using System.Xml.Linq;
using RepClient;

namespace ralrifen_Systeme.Utilitaire
{
    public enum CronTabOptions
    {
        InvocationDirecte
    }

    /// <summary>
    /// Demande au réplicateur de lancer une tâche tout de suite
    /// </summary>
    public class CronTacheLaunchArgs
    {
        public const string Commande = "CRONTACHE";

        public readonly string Titre;
        public readonly string PluginName;
        public readonly string TacheType;
        public readonly CronTabOptions Options;
        public readonly string Args;
        public readonly string Username;

        public CronTacheLaunchArgs(string titre, string pluginName, string tacheType, CronTabOptions options, string args, string username)
        {
            Titre = titre;
            PluginName = pluginName;
            TacheType = tacheType;
            Options = options;
            Args = args;
            Username = username;
        }

        public string GetQuery()
        {
            // Options is written by enum name; a null user becomes an empty attribute and null
            // arguments an empty text, so both come back as empty strings, not null.
            return VNWPacket.BuildQuery(Commande, new XElement("tache",
                new XAttribute("titre", Titre), new XAttribute("plugin", PluginName), new XAttribute("type", TacheType),
                new XAttribute("options", Options), new XAttribute("user", Username ?? ""), Args ?? "").ToString());
        }

        public static CronTacheLaunchArgs FromQuery(string data)
        {
            var x = XElement.Parse(data);
            // Arguments are the element's text; an options attribute that is missing or not an
            // enum name makes Enum.Parse throw.
            return new CronTacheLaunchArgs((string)x.Attribute("titre"), (string)x.Attribute("plugin"), (string)x.Attribute("type"),
                (CronTabOptions)System.Enum.Parse(typeof(CronTabOptions), (string)x.Attribute("options")), x.Value, (string)x.Attribute("user"));
        }
    }
}
