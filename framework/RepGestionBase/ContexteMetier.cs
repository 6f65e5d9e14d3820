using System;
using LienSGBDM;
using Parametre;
using TemplateObjet.ParamsControl;

namespace RepGestionBase
{
    /// <summary>
    /// Contexte des traitements métier : le service de réplication et les paramètres de l'utilisateur
    /// </summary>
    public abstract partial class ContexteMetier : IDisposable
    {
        public bool IsTLR
        {
            get { return SGBDM.Replicateur.Daemon.IsTLR; }
        }

        public bool IsolatedMode
        {
            get { return SGBDM.Replicateur.Daemon.IsIsolated; }
        }

        public bool ModeEcoleCaisse
        {
            get { return SGBDM.Replicateur.Daemon.ModeEcoleCaisse; }
        }

        public IParamsValues UserParams
        {
            get { return CurrentUser.Params; }
        }

        /// <summary>
        /// Autre contexte sur la même base (chaque requête y ouvre sa connexion), pour lire pendant qu'une lecture est ouverte
        /// </summary>
        public ContexteMetier GetNewConnexion()
        {
            return (ContexteMetier)MemberwiseClone();
        }

        public void Dispose()
        {
        }
    }
}
