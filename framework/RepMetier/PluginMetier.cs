using System;
using System.Collections.Generic;
using RepGestionBase;
using RepGestionBase.Replication;

namespace RepMetier
{
    /// <summary>
    /// Plug-in métier : tables ajoutées aux lignes d'une table parente, lues et enregistrées avec elles
    /// </summary>
    public abstract class PluginMetier
    {
        private readonly TRefTable _RefParent;

        protected TClassTable _Parent;

        public event EventHandler EvApresLoad;
        public event EventHandler EvAvantSauvegarde;
        public event EventHandler EvApresSauvegarde;
        public event EventHandler EvSetData;

        protected abstract TPluginTable PluginTable { get; }

        /// <summary>
        /// Table parente, dont la ligne est lue par Load
        /// </summary>
        public string ParentTable
        {
            get { return _RefParent.TableName; }
        }

        protected PluginMetier(string parentTableName)
        {
            _RefParent = new TRefTable(parentTableName);
            _RefParent.EvConstruction += (sender, e) => PluginTable.EvConstruction(sender, e);
        }

        /// <summary>
        /// Lit la ligne no de la table parente et les lignes des tables du plug-in
        /// </summary>
        public void Load(ContexteMetier ctx, long no)
        {
            _Parent = new TClassTable(_RefParent, false);
            _Parent.Load(ctx, no);
            EvApresLoad?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Signale que les données lues sont à afficher
        /// </summary>
        public void SetData()
        {
            EvSetData?.Invoke(this, EventArgs.Empty);
        }

        public void Sauvegarde(ContexteMetier ctx)
        {
            EvAvantSauvegarde?.Invoke(this, EventArgs.Empty);
            _Parent.SauvegardeTables(ctx);
            EvApresSauvegarde?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Contrôle (onglet ajouté) dont les plug-ins métier sont lus et enregistrés avec la fiche de sa fenêtre hôte
    /// </summary>
    public interface IPluginMetier
    {
        List<PluginMetier> PluginMetiers { get; }
    }
}
