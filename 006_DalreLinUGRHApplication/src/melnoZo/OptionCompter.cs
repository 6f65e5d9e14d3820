/*
 * Settings for one counter. Nom selects the counter type to build. Machine, shop and per-sensor
 * direction serve the serial devices. URL, filename patterns, archive and deletion choices serve
 * the file-based counters.
 */
using logger;
using LoadResources;
using Microsoft.Win32;
using NetworkLayer.Utilitaires;
using Port;
using RepGestionBase;
using RepMetier.MetierSage;
using System.Collections.Generic;
using melnoZo.GestionCompter;
using norteRo.Metier;

namespace melnoZo
{
    public class OptionCompter
    {
        public string Nom = "";

        public int IdMachine;
        public List<OptionCapteur> OptionsCapteurs = new List<OptionCapteur>();
        /// <summary>
        /// Used by CCX for the expected record length and the sensor loop, so OptionsCapteurs must
        /// hold at least this many entries.
        /// </summary>
        public int NbCapteur;
        public SerialiseurOption SerialiseurOption = SerialiseurOption.Default;

        public string No_Magasin = "";

        public VNWURL URL;
        public string NameFiles = "";
        public bool DeleteServeur = false;

        public bool Archive = false;
        public string CheminArchive = "";

        public string Chemin = "";
        /// <summary>
        /// Matched against file names as a wildcard; an empty value is replaced by '*' when files
        /// are read.
        /// </summary>
        public string TypeFichier = "*.*";

        public class OptionCapteur
        {
            public int IdCapteur;
            public MetierCompteurPassage.TSens Sens;
        }
    }
}
