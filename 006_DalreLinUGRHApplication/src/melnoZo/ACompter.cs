/*
 * Imports passage-counter readings and stores them. Importation opens a "Compteur" log scope on
 * the shared context, calls the subclass's VaChercher to fetch readings, and reports whether the
 * log holds errors or warnings. Subclasses collect DonneeCompter lists in Lecture and pass them to
 * Enregistre. Enregistre loads the stored counts from the earliest reading's hour onward and saves
 * only rows that are new and non-zero or whose count changed, marking them with quarantine Avant.
 * Exceptions from VaChercher are logged with every inner exception before being rethrown.
 */
using LoadResources;
using logger;
using RepCommon;
using RepGestionBase;
using RepMetier;
using RepMetier.MetierSage;
using System;
using System.Collections.Generic;
using melnoZo.GestionCompter;
using norteRo.Metier;
using System.Data;
using RepGestionSQL;
using melnoZo.TypeCompter;

namespace melnoZo
{
    public abstract class ACompter
    {
        protected readonly OptionCompter _OptionCompter;

        /// <summary>
        /// Assigned only inside Importation, so Message and WriteException must not be used before
        /// Importation has started.
        /// </summary>
        protected ULog _ULog;
        protected ContexteReplicateur _ContexteReplicateur;

        protected abstract void VaChercher();
        protected abstract void Lecture();

        public ACompter(OptionCompter OptionCompter, ContexteReplicateur ContexteReplicateur)
        {
            _OptionCompter = OptionCompter;
            _ContexteReplicateur = ContexteReplicateur;
        }

        public bool Importation()
        {
            using (_ContexteReplicateur.UseLog("Compteur", true))
            {
                _ULog = _ContexteReplicateur.Logs;
                _ULog.Info(LoadPack.StringFormat("Importation automatique des passages"));
                try
                {
                    VaChercher();
                }
                catch (Exception e)
                {
                    WriteException(e);
                    throw;
                }
                _ULog.Info("Fin du traitement");
                // Returns true when any error or warning was logged, even though VaChercher
                // completed; TacheCompter stores this value as the task's error flag.
                return _ULog.HasErrors || _ULog.HasWarning;
            }
        }

        protected virtual void Enregistre(List<DonneeCompter> listeComplete)
        {
            // Starts at MaxValue so the first reading lowers it; with an empty list it stays
            // MaxValue and the save loop below adds nothing.
            DateTime MinDate = DateTime.MaxValue;

            foreach (var donneeCompter in listeComplete)
            {
                if (MinDate > donneeCompter.Heure)
                {
                    MinDate = donneeCompter.Heure;
                }
            }

            // Keys join the SQL-formatted hour and the sensor id with a dash, and only the first
            // stored row found for each key is kept.
            var dicheure = new Dictionary<string, int>();
            _ContexteReplicateur.SQLReader(string.Format("SELECT heure, idcapteur, passage FROM compterpassage WHERE heure >= '{0}' AND no_magasin = '{1}' AND idmachine = '{2}' ",
                StringSQL.FormatSQLDateTime(MinDate), (_OptionCompter.No_Magasin ?? "").Replace("'", "''"), _OptionCompter.IdMachine),
                (data) =>
                      {
                          var heure = StringSQL.FormatSQLDateTime(data.DataReader.GetDateTime(0));
                          var idcapteur = data.DataReader.GetInt32(1);
                          var passage = data.DataReader.GetInt32(2);
                          var key = String.Format("{0}-{1}", heure, idcapteur);

                          if (!dicheure.ContainsKey(key))
                          {
                              dicheure.Add(key, passage);
                          }
                      });

            var Metier = new MetierCompteurPassage();
            foreach (var donneeCompter in listeComplete)
            {
                var key = String.Format("{0}-{1}", StringSQL.FormatSQLDateTime(donneeCompter.Heure), donneeCompter.IdCapteur);

                // A reading is saved when no row exists for its hour and sensor and its count is
                // non-zero, or when a row exists with a different count. For example, stored 12
                // and read 12 is skipped, while stored 12 and read 15 is saved again.
                if ((!dicheure.ContainsKey(key) && donneeCompter.Passage!=0) || (dicheure.ContainsKey(key) && donneeCompter.Passage != dicheure[key]))
                {
                    MetierCompteurPassage.CompteurPassage cp = Metier.AddCompteurPassage();
                    cp.Date = donneeCompter.Date;
                    cp.Heure = donneeCompter.Heure;
                    cp.IdCapteur = donneeCompter.IdCapteur;
                    cp.IdMachine = donneeCompter.IdMachine;
                    cp.No_Magasin = donneeCompter.No_Magasin;
                    cp.Passage = donneeCompter.Passage;
                    cp.Quarantaine = TypeQuarantaine.Avant;
                    cp.Sens = donneeCompter.Sens;
                }
            }

            Metier.Sauvegarde(_ContexteReplicateur, false);
        }

        protected void Message(string donnee)
        {
            _ULog.Info(donnee);
        }

        public void WriteException(Exception e)
        {
            while (e != null)
            {
                // Each exception in the InnerException chain is logged as its own error. Newlines
                // become <br/> tags, and the source and stack trace are appended in italics.
                _ULog.Error(e.Message.Replace("\n", "<br/>") + "<br/><br/><i>" + e.Source?.Replace("\n", "<br/>") + e.StackTrace?.Replace("\n", "<br/>") + "</i>");
                e = e.InnerException;
            }
        }
    }
}
