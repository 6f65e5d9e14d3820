/*
 * Business plugin that attaches si_<table> child rows to a parent record, one row per site number.
 * It keeps a map from site number to that row's MagicNumber. After each load the map is rebuilt
 * from the loaded rows, and AddSiSite creates a row on first use. Before a save, rows created here
 * with no field changed get read mode Equilibrage, and all other rows get ReadOnly.
 */
using System.Collections.Generic;
using RepGestionBase.Replication;

namespace iCatalog.PluginsBaseSetup
{
    /// <summary>
    /// Données Internet d'une fiche, une ligne si_&lt;table&gt; par site (no_si_site) ; une ligne ajoutée sans valeur
    /// n'est pas enregistrée
    /// </summary>
    public class PMSiTable : RepMetier.PluginMetier
    {
        private readonly string _Table;
        private readonly PSiTable _PSiTable;
        /// <summary>
        /// Maps a site number to its row. If two loaded rows share a site, the last one wins.
        /// </summary>
        private readonly Dictionary<long, MagicNumber> _DicSiSite = new Dictionary<long, MagicNumber>();

        public PMSiTable(string ParentTable) : base(ParentTable)
        {
            _Table = "si_" + ParentTable;
            _PSiTable = new PSiTable(_Table);
            EvApresLoad += (sender, e) =>
            {
                _DicSiSite.Clear();
                foreach (TClassTable ligne in _Parent.GetTables(_Table))
                    _DicSiSite[System.Convert.ToInt64(ligne["no_si_site"])] = ligne.MagicNumber;
            };
            EvAvantSauvegarde += (sender, e) =>
            {
                foreach (TClassTable ligne in _Parent.GetTables(_Table))
                    ligne.LectureON(ligne.IsCreation && !ligne.IsModificationChamps ? RepCommon.TypeRW.Equilibrage : RepCommon.TypeRW.ReadOnly);
            };
        }

        protected override TPluginTable PluginTable
        {
            get { return _PSiTable; }
        }

        /// <summary>
        /// Ligne de la fiche lue (null avant Load)
        /// </summary>
        public MagicNumber MagicParent
        {
            get { return _Parent?.MagicNumber; }
        }

        /// <summary>
        /// Ligne du site, créée au besoin ; null pour le site 0 ou avant Load
        /// </summary>
        public MagicNumber AddSiSite(long NoSiSite)
        {
            // Site 0 and an unloaded parent give null, which GetValeur and SetValeur treat as "no
            // row".
            if (NoSiSite == 0 || _Parent == null)
                return null;
            if (!_DicSiSite.ContainsKey(NoSiSite))
            {
                TClassTable ligne = _Parent.GetTables(_Table).AddNewClassTable();
                ligne.SetLecture("no_si_site", NoSiSite);
                _DicSiSite.Add(NoSiSite, ligne.MagicNumber);
            }
            return _DicSiSite[NoSiSite];
        }

        public object GetValeur(MagicNumber MagicSi, string Champ)
        {
            return MagicSi == null ? null : _Parent.GetTables(_Table)[MagicSi][Champ];
        }

        public void SetValeur(MagicNumber MagicSi, string Champ, object Valeur)
        {
            // Writes only when the value differs according to object.Equals, so showing a value
            // again does not write to the row.
            if (MagicSi == null || Equals(GetValeur(MagicSi, Champ), Valeur))
                return;
            _Parent.GetTables(_Table)[MagicSi][Champ] = Valeur;
        }

        /// <summary>
        /// On construction of the parent, creates the child table named si_&lt;table&gt; under it.
        /// </summary>
        private class PSiTable : TPluginTable
        {
            private readonly string _Table;

            public PSiTable(string Table)
            {
                _Table = Table;
            }

            public override void EvConstruction(object sender, TRefTable.EventArgsConstruction e)
            {
                new TClassTables(e.Parent, new TRefTable(_Table));
            }
        }
    }
}
