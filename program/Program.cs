/*
 * Starts the application. It copies the user name and every App.config setting whose key starts
 * with Param into the current user's parameters. It then opens the database with a connection
 * string built from the Db settings, loads the plug-ins and user parameters, and runs the main
 * window titled with the product name and version.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LienSGBDM;
using Parametre;
using PlugIns;

namespace Polaris
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            var s = ConfigurationManager.AppSettings;
            CurrentUser.Params.Username = s["Utilisateur"];
            foreach (var cle in s.AllKeys.Where(k => k.StartsWith("Param")))
                CurrentUser.Params.Valeurs[cle] = s[cle];
            CurrentUser.Params.LocalComportement.OptionsTicketMail = s["OptionsTicketMail"] == "true";
            SGBDM.Open(String.Format("Host={0};Port={1};Database={2};Username={3};Password={4}",
                s["DbHost"], s["DbPort"], s["DbName"], s["DbUser"], s["DbPassword"]), CurrentUser.Params.Username);

            // Every DLL beside the executable is loaded, but only those referencing the Framework
            // assembly reach the plug-in host.
            var parts = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll")
                .Select(Assembly.LoadFrom)
                .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "Framework"));
            PluginHost.Load(parts, SGBDM.Replicateur.IOLicence);
            CurrentUser.LoadParams(SGBDM.Replicateur.ConnectionString);

            Application.Run(new FenetrePrincipale(s["ProductName"] + " " + s["ProductVersion"]));
        }
    }
}
