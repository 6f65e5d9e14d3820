/*
 * Holds dynamic filter definitions read as XML resources and tracks which groups they belong to.
 * FiltreDynamique is a reader over ParamDynamique entries; each entry it accepts goes through
 * AddOK, which records the entry's GroupeId once in a private dictionary, so GetGroupeExiste is a
 * plain key lookup. DynamiqueSave pairs an id with a filter stored as XML text, and DynamiqueSaves
 * is a keyed collection of those saves carrying its own id, name and inclusion or exclusion mode.
 */
using System;
using System.Collections.Generic;
using TemplateObjet.SerializableRessouces;
using logger;

namespace Filters.Dynamique
{
    [Serializable]
    public class DynamiqueSave
    {
        public string Id = "";
        public string XMLFilter = "";

        public DynamiqueSave() { }



        public DynamiqueSave(string Id, string XMLFilter)
        {
            this.Id = Id;
            this.XMLFilter = XMLFilter;
        }
    }


    [Serializable]
    public class DynamiqueSaves : TemplateObjet.DictionaryBis<string, DynamiqueSave>
    {
        public int Id = 0;
        public string Name = "";
        public Extractor.Filter.FilterMode FilterMode = Extractor.Filter.FilterMode.Inclusion;

        public DynamiqueSaves()
        {

        }
        public DynamiqueSaves(string Name, int Id)
        {
            this.Id = Id;
            this.Name = Name;
        }
    }




    /// <summary>
    /// Gestion des filtres dynamiques
    /// </summary>
    public class FiltreDynamique : LecteurXML<ParamDynamique>
    {
        private Dictionary<string, bool> _DicGroupe = new Dictionary<string, bool>();


        public FiltreDynamique()
        {
            // Duplicates reported by the base reader are logged rather than handled here: the
            // sender's MessageErr, read through ILecteurXML, is wrapped with a fixed numeric code
            // and written as an error to the thread logger.
            EvDoublon += delegate(object sender, EventArgs e)
                {
                    logger.ULog.ThreadLog.Error(new UEG_Exception(16777350, new object[] { (sender as ILecteurXML).MessageErr }));
                };
        }



        /// <summary>
        /// Runs for each accepted entry; the ContainsKey check stops Add from throwing when several
        /// entries share a GroupeId, so the dictionary keeps one key per distinct group and only
        /// its keys are ever read.
        /// </summary>
        protected override void AddOK(ParamDynamique Donnee)
        {
            if (!_DicGroupe.ContainsKey(Donnee.GroupeId))
            {
                _DicGroupe.Add(Donnee.GroupeId, true);
            }

        }

        /// <summary>
        /// Indique si les documents du GroupeName existent
        /// </summary>
        /// <param name="GroupeName">Nom du groupe de référence</param>
        /// <returns></returns>
        public bool GetGroupeExiste(string GroupeName)
        {
            return _DicGroupe.ContainsKey(GroupeName);
        }


    }





    /// <summary>
    /// Paramètres associé à un filtre dynamique
    /// Pourrait être en dérivé si on veut autre chose
    /// </summary>
    [Serializable]
    public class ParamDynamique : IRessourceXML
    {
        public string Id = "";
        public string GroupeId = "";
        public string ManuelHaving = "";
        public string ManuelGroup = "";
        public string SQLQuerie = "";
        public string Nom = "";
        public string PreciseTableToUse = "";
        public string ExcludeId = "";
        public string IncludeId = "";

        public string ChampsRecherche = "";

        public string SQLRecherche = "";

        public ParamDynamique() { }

        /// <summary>
        /// Name returns Id, so an entry's name and its id are always the same string.
        /// </summary>
        public string Name
        {
            get { return Id; }
        }
    }
}
