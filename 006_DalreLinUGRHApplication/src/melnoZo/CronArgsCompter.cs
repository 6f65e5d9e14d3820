/*
 * XML-serialisable arguments for the scheduled counter task; it holds only the counter options,
 * which TacheCompter reads through its _Configuration.
 */
using LoadResources;
using ralrifen_Referencier.Utilitaire;
using RepGestionBase;
using RepMetier;
using RepMetier.MetierCompteur;
using RepMetier.MetierPlug;
using RepMetier.MetierPlug.Arguments;
using RepMetier.MetierSage;
using RepMetier.MetierSocieteProperty;
using RepMetier.Tools;
using TemplateObjet;

namespace melnoZo
{
    public class CronArgsCompter : SerializableXml<CronArgsCompter>
    {
        public OptionCompter OptionCompter = new OptionCompter();
    }
}
