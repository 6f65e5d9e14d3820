using System;
using System.ComponentModel;
using System.Windows.Forms;
using IOLicence;
using LienSGBDM;
using LoadResources;

namespace NetworkLayer.Comm
{
}

namespace SqlPhotosCollection.MiniPhoto
{
}

namespace Parametre
{
    public static class Params
    {
        /// <summary>
        /// Vrai dans le concepteur de fenêtres
        /// </summary>
        public static bool DesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}

namespace norteRo
{
    /// <summary>
    /// Résultat d'une recherche
    /// </summary>
    public class EventArgsSelect : EventArgs
    {
        public object Parametre;
    }
}

namespace norteRo.QueVeuxTu
{
    /// <summary>
    /// Article trouvé par une recherche : son modèle-critère
    /// </summary>
    public class RetourArticle
    {
        public long No_CritMod;
    }
}

namespace AvSaisie.Lieur
{
    /// <summary>
    /// Fenêtre à laquelle on demande d'afficher un modèle
    /// </summary>
    public interface IFormLier
    {
        void SelectModele(string No_CritMod);
    }

    /// <summary>
    /// Lie une liste de modèles à leur fiche stock : un double clic ouvre la fiche du modèle choisi
    /// </summary>
    public class GenericLieurFiche
    {
        public readonly Browse.Browse Browse;

        public GenericLieurFiche(Browse.Browse Browse)
        {
            this.Browse = Browse;
            Browse.MouseDoubleClick += delegate
            {
                if (!Browse.SelectValide())
                    return;
                var fiche = new FicheStock.TabFicheStock();
                fiche.Show(Browse.FindForm());
                fiche.ChargeModele(Convert.ToInt64(new ContexteFrontEnd(null).SqlQueryScalar<long>("SELECT no_modele FROM critmod WHERE no_critmod = " + Convert.ToInt64(Browse.ChampDeReference))));
            };
        }
    }
}

namespace RepMetier.MsgLog
{
    /// <summary>
    /// Journal des demandes de droits : les accords et les refus
    /// </summary>
    public class UMsgLogCSTRights
    {
        private readonly logger.ULog _Log;

        public UMsgLogCSTRights(logger.ULog Log)
        {
            _Log = Log;
        }

        public void Accord(CSTRights Droit, string Utilisateur)
        {
            _Log.Info("Droit {0} accordé par {1}", Droit, Utilisateur);
        }

        public void Refus(CSTRights Droit, string Utilisateur)
        {
            _Log.Warning("Droit {0} refusé à {1}", Droit, Utilisateur);
        }
    }
}

namespace RepClient.Fonction
{
    /// <summary>
    /// Verrou sur un droit : l'utilisateur qui ne l'a pas nomme un utilisateur qui l'a, pour continuer
    /// </summary>
    public static class VBVerrouNext
    {
        public static void Autorisation(ContexteFrontEnd Contexte, CSTRights Droit, IWin32Window Owner, RepMetier.MsgLog.UMsgLogCSTRights Log, MethodInvoker Accorde, MethodInvoker Refuse)
        {
            string utilisateur = Parametre.CurrentUser.Params.Username;
            if (!SGBDM.Replicateur.CurrentRights.ContainsAll(Droit))
            {
                var saisie = new TextBox { Dock = DockStyle.Top };
                var ok = new Button { Text = LoadPack.Translate("OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                var demande = new Form { Text = LoadPack.StringFormat("Droit « {0} » nécessaire : utilisateur autorisé", Droit), Width = 360, Height = 110,
                    FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, AcceptButton = ok };
                demande.Controls.AddRange(new Control[] { ok, saisie });
                utilisateur = demande.ShowDialog(Owner) == DialogResult.OK ? saisie.Text.Trim() : "";
                if (utilisateur == "" || !new Replicateur(Contexte.ConnectionString, utilisateur).CurrentRights.ContainsAll(Droit))
                {
                    Log.Refus(Droit, utilisateur);
                    Refuse?.Invoke();
                    return;
                }
            }
            Log.Accord(Droit, utilisateur);
            Accorde?.Invoke();
        }
    }
}
