/*
 * Reads a comma-separated counter file whose lines give a date, a time, a sensor id, a count and a
 * direction flag. It produces one DonneeCompter for each line with a non-empty count. Records are
 * collected and saved through a single Enregistre call once the stream ends.
 */
using System;
using System.Collections.Generic;
namespace melnoZo.TypeCompter
{
	public class FichierPolaris : ACompterFichier
	{
		public FichierPolaris(OptionCompter OptionCompter, RepGestionBase.ContexteReplicateur ContexteReplicateur) : base(OptionCompter, ContexteReplicateur)
		{
		}

		protected override void Lecture()
		{
			List<GestionCompter.DonneeCompter> lsCompter = new List<GestionCompter.DonneeCompter>();
			while(!_File.EndOfStream)
			{
				List<String> lineSplit = ralrifen_Referencier.EDI.LecteurFile.AvSplit(_File.ReadLine(),ralrifen_Referencier.Common.TSeparateur.Virgule);
				// Each line needs at least five fields. The flag is lower-cased, so E and e both
				// mean entry.
				string Date = lineSplit[0], hour = lineSplit[1],IdCapteur = lineSplit[2], value = lineSplit[3],InOut =lineSplit[4].ToLower();
				if(value =="")
					continue;
				GestionCompter.DonneeCompter Compter = new GestionCompter.DonneeCompter();
				// The date is yyyymmdd and the time HHMMSS, so 20091118 and 143005 give 18
				// November 2009 14:30:05.
				Compter.Date = new DateTime(Convert.ToInt32(Date.Substring(0,4)), Convert.ToInt32(Date.Substring(4,2)), Convert.ToInt32(Date.Substring(6,2)));
				Compter.Heure = new DateTime(Compter.Date.Year, Compter.Date.Month, Compter.Date.Day, Convert.ToInt32(hour.Substring(0,2)), Convert.ToInt32(hour.Substring(2,2)),Convert.ToInt32(hour.Substring(4,2)), 0);
				Compter.IdCapteur = Convert.ToInt32(IdCapteur);
				Compter.IdMachine = _OptionCompter.IdMachine;
				Compter.No_Magasin = Convert.ToInt64(_OptionCompter.No_Magasin);
				Compter.Passage = Convert.ToInt32(value);
				// A flag other than e or s gives Entree_Sortie, which halves the count with a
				// floor of 1. The flag s turns a count of 4 into -4.
				Compter.Sens = InOut=="e"?
					norteRo.Metier.MetierCompteurPassage.TSens.Entree
					:(InOut=="s"?norteRo.Metier.MetierCompteurPassage.TSens.Sortie
					 :norteRo.Metier.MetierCompteurPassage.TSens.Entree_Sortie);
				if(Compter.Passage != 0)
					switch (Compter.Sens)
					{
						case norteRo.Metier.MetierCompteurPassage.TSens.Entree_Sortie:
							Compter.Passage = Math.Abs(Compter.Passage/2);
							if(Compter.Passage == 0)
								Compter.Passage++;
							break;
						case norteRo.Metier.MetierCompteurPassage.TSens.Entree:
							Compter.Passage = Math.Abs(Compter.Passage);
							break;
						case norteRo.Metier.MetierCompteurPassage.TSens.Sortie:
							Compter.Passage = -Math.Abs(Compter.Passage);
							break;
					}
				lsCompter.Add(Compter);
			}
			if(lsCompter.Count > 0)
				Enregistre(lsCompter);
		}

	}
}
