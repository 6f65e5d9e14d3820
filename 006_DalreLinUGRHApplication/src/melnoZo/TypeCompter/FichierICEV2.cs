/*
 * Reads a fixed-width counter file. Each line of at least 23 characters holds a five-character
 * sensor id, an eight-character date, a five-character time and a five-character count, and yields
 * one DonneeCompter. The machine comes from the options, and the direction of the first configured
 * sensor is applied to every line. All records are saved in one Enregistre call at the end.
 */
using System;
using System.Collections.Generic;

namespace melnoZo.TypeCompter
{
	public class FichierICEV2 : ACompterFichier
	{
		public FichierICEV2(OptionCompter OptionCompter, RepGestionBase.ContexteReplicateur ContexteReplicateur) : base(OptionCompter, ContexteReplicateur)
		{
		}

		protected override void Lecture()
		{
			List<GestionCompter.DonneeCompter> lsCompter = new List<GestionCompter.DonneeCompter>();
			string line;
			while(!_File.EndOfStream)
			{
				line = _File.ReadLine();
				if(line.Length < 23)
					continue;
				List<String> lineSplit = new List<string>();
				// For 000031809200922:0000012 the slices are 00003, 18092009, 22:00 and 00012.
				// This gives sensor 3 on 18 September 2009 at 22:00 with a count of 12, before the
				// direction rule is applied.
				lineSplit.Add(line.Substring(0, 5));
				lineSplit.Add(line.Substring(5, 8));
				lineSplit.Add(line.Substring(13, 5));
				lineSplit.Add(line.Substring(18, 5));
				string Date = lineSplit[1], hour = lineSplit[2], value = lineSplit[3];
				GestionCompter.DonneeCompter Compter = new GestionCompter.DonneeCompter();
				Compter.Date = new DateTime(Convert.ToInt32(Date.Substring(4,4)), Convert.ToInt32(Date.Substring(2,2)), Convert.ToInt32(Date.Substring(0,2)));
				Compter.Heure = new DateTime(Compter.Date.Year, Compter.Date.Month, Compter.Date.Day, Convert.ToInt32(hour.Substring(0,2)), Convert.ToInt32(hour.Substring(3,2)), 0, 0);
				Compter.IdCapteur = Convert.ToInt32(lineSplit[0]);
				Compter.IdMachine = _OptionCompter.IdMachine;
				Compter.No_Magasin = Convert.ToInt64(_OptionCompter.No_Magasin);
				Compter.Passage = Convert.ToInt32(value);
				// With no sensor option, counts fall under Entree_Sortie and are halved with a
				// floor of 1.
				if(_OptionCompter.OptionsCapteurs.Count > 0)
					Compter.Sens = _OptionCompter.OptionsCapteurs[0].Sens;
				else
					Compter.Sens = norteRo.Metier.MetierCompteurPassage.TSens.Entree_Sortie;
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
