/*
 * Reads a semicolon-separated counter file whose lines give a machine id, a date, a time and two
 * counts. It builds a DonneeCompter for each non-empty count in fields 3 and 4. Lines with fewer
 * than five fields are skipped, and the records are saved in one Enregistre call once the stream
 * ends.
 */
using System;
using System.Collections.Generic;

namespace melnoZo.TypeCompter
{
	public class FichierTimless : ACompterFichier
	{
		public FichierTimless(OptionCompter OptionCompter, RepGestionBase.ContexteReplicateur ContexteReplicateur) : base(OptionCompter, ContexteReplicateur)
		{
		}

		protected override void Lecture()
		{
			List<GestionCompter.DonneeCompter> lsCompter = new List<GestionCompter.DonneeCompter>();
			while(!_File.EndOfStream)
			{
				List<String> lineSplit = ralrifen_Referencier.EDI.LecteurFile.AvSplit(_File.ReadLine(),ralrifen_Referencier.Common.TSeparateur.Pointvirgule);
				if(lineSplit.Count >= 5)
				{
					string Date = lineSplit[1], hour = lineSplit[2];
					// Field 3 is odd, so it becomes sensor 0 as Sortie, and field 4 becomes sensor
					// 1 as Entree. A count of 9 in field 3 is stored as -9.
					for(int i = 3;i <= 4; i++)
					{
						string value = lineSplit[i];
						if(value == "")
							continue;
						GestionCompter.DonneeCompter Compter = new GestionCompter.DonneeCompter();
						// The date dd?mm?yyyy and the time HH?MM are read by character position,
						// with seconds at zero.
						Compter.Date = new DateTime(Convert.ToInt32(Date.Substring(6,4)), Convert.ToInt32(Date.Substring(3,2)), Convert.ToInt32(Date.Substring(0,2)));
						Compter.Heure = new DateTime(Compter.Date.Year, Compter.Date.Month, Compter.Date.Day, Convert.ToInt32(hour.Substring(0,2)), Convert.ToInt32(hour.Substring(3,2)), 0, 0);
						Compter.IdCapteur = i-3;
						// The machine id is parsed from field 0.
						Compter.IdMachine = Convert.ToInt32(lineSplit[0]);
						Compter.No_Magasin = Convert.ToInt64(_OptionCompter.No_Magasin);
						Compter.Passage = Convert.ToInt32(value);
						Compter.Sens = (i&1)==0?norteRo.Metier.MetierCompteurPassage.TSens.Entree:norteRo.Metier.MetierCompteurPassage.TSens.Sortie;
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
				}
			}
			if(lsCompter.Count > 0)
				Enregistre(lsCompter);
		}

	}
}
