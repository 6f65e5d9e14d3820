using System.Windows.Forms;
using Listes;
using Parametre;
using GestionBase;
using TemplateRecord;
using AvControl;
using AvForm;
using RepMetier.DL.DLAnaclpretrait;
using PlugIns;
using iCatalog.Properties;
using RepGestionSQL;
using LienSGBDM;

namespace iCatalog
{
}
