/*
 * Reads a comma-separated counter file where each line gives a date, a time, a machine id, an
 * entry count and an exit count. Each line becomes two DonneeCompter records: sensor 1 as Entree
 * and sensor 2 as Sortie. Counts are stored as parsed, without the sign or halving rule used by
 * the other readers, and all records are saved in one Enregistre call.
 */
using System;
using System.Collections.Generic;
namespace melnoZo.TypeCompter
{
	public class FichierShoppertrack : ACompterFichier
	{
		public FichierShoppertrack(OptionCompter OptionCompter, RepGestionBase.ContexteReplicateur ContexteReplicateur) : base(OptionCompter, ContexteReplicateur)
		{
		}

		protected override void Lecture()
		{
			List<GestionCompter.DonneeCompter> lsCompter = new List<GestionCompter.DonneeCompter>();
			while(!_File.EndOfStream)
			{
				List<String> lineSplit = ralrifen_Referencier.EDI.LecteurFile.AvSplit(_File.ReadLine(),ralrifen_Referencier.Common.TSeparateur.Virgule);

				string Date = lineSplit[0], hour = lineSplit[1];
				GestionCompter.DonneeCompter Compter = new GestionCompter.DonneeCompter();
				// The date is ddmmyyyy by position, so 18092009 is 18 September 2009. The time is
				// HH?MM with zero seconds.
				Compter.Date = new DateTime(Convert.ToInt32(Date.Substring(4,4)), Convert.ToInt32(Date.Substring(2,2)), Convert.ToInt32(Date.Substring(0,2)));
				Compter.Heure = new DateTime(Compter.Date.Year, Compter.Date.Month, Compter.Date.Day, Convert.ToInt32(hour.Substring(0,2)), Convert.ToInt32(hour.Substring(3,2)), 0, 0);
				Compter.IdCapteur = 1;
				Compter.IdMachine = Convert.ToInt32(lineSplit[2]);
				Compter.No_Magasin = Convert.ToInt64(_OptionCompter.No_Magasin);
				Compter.Passage = Convert.ToInt32(lineSplit[3]);
				Compter.Sens = norteRo.Metier.MetierCompteurPassage.TSens.Entree;
				lsCompter.Add(Compter);
				
				// The exit record needs a new object because the entry record is already in the
				// list.
				Compter = new GestionCompter.DonneeCompter();
				Compter.Date = new DateTime(Convert.ToInt32(Date.Substring(4,4)), Convert.ToInt32(Date.Substring(2,2)), Convert.ToInt32(Date.Substring(0,2)));
				Compter.Heure = new DateTime(Compter.Date.Year, Compter.Date.Month, Compter.Date.Day, Convert.ToInt32(hour.Substring(0,2)), Convert.ToInt32(hour.Substring(3,2)), 0, 0);
				Compter.IdCapteur = 2;
				Compter.IdMachine = Convert.ToInt32(lineSplit[2]);
				Compter.No_Magasin = Convert.ToInt64(_OptionCompter.No_Magasin);
				Compter.Passage = Convert.ToInt32(lineSplit[4]);
				Compter.Sens = norteRo.Metier.MetierCompteurPassage.TSens.Sortie;
				lsCompter.Add(Compter);
			}
			if(lsCompter.Count > 0)
				Enregistre(lsCompter);
		}

	}
}
