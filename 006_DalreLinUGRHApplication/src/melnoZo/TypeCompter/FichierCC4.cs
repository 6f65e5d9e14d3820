/*
 * Two readers for CC4 counter files that share one layout: a first line that must be exactly
 * #TCC4, a header that ends at a line beginning with "magasin" plus one more line, then
 * semicolon-separated rows with a date, a time and four counts. FichierCC4V2 takes each sensor's
 * direction from the configured sensor options and signs or halves the count to match. FichierCC4
 * marks every count as Entree_Sortie and keeps it as read. Both collect all rows and pass them to
 * Enregistre in one call, and only if at least one row was read.
 */
using System;
using System.Collections.Generic;
namespace melnoZo.TypeCompter
{
	public class FichierCC4V2 : ACompterFichier
	{
		public FichierCC4V2(OptionCompter OptionCompter, RepGestionBase.ContexteReplicateur ContexteReplicateur) : base(OptionCompter, ContexteReplicateur)
		{
		}

		protected override void Lecture()
		{
			List<GestionCompter.DonneeCompter> lsCompter = new List<GestionCompter.DonneeCompter>();
			int countLine = 0;
			string line;
			while(!_File.EndOfStream)
			{
				line = _File.ReadLine();
				// Only the first line is checked; if it is not #TCC4, an error naming the file is
				// logged and nothing is saved.
				if(countLine == 0)
				{
					if(line != "#TCC4")
					{
						_ULog.Error(LoadResources.LoadPack.StringFormat("Le fichier {0} n'est pas une fichier de comptage pour les CC4",_FileName));
						return;
					}
				}
				countLine ++;
				// The line after the one starting with magasin (in any letter case) is read and
				// not used. If no such line exists, this loop reaches the end of the stream and no
				// record is produced.
				if(line.ToLower().IndexOf("magasin") == 0)
				{
					line = _File.ReadLine();
					break;
				}
			}
			while(!_File.EndOfStream)
			{
				line = _File.ReadLine();
				// Rows shorter than 23 characters are skipped.
				if(line.Length < 23)
					continue;
				List<String> lineSplit = ralrifen_Referencier.EDI.LecteurFile.AvSplit(line, ralrifen_Referencier.Common.TSeparateur.Pointvirgule);
				lineSplit[0].Trim();
				string Date = lineSplit[1].Trim(), hour = lineSplit[2].Trim();
				string[] Compters = new string[]{lineSplit[3].Trim(), lineSplit[4].Trim(), lineSplit[5].Trim(), lineSplit[6].Trim()};
				for(int i = 0; i < 4; i++)
				{
					GestionCompter.DonneeCompter Compter = new GestionCompter.DonneeCompter();
					// The date is dd?mm?yyyy and the time HH?MM, both read by character position,
					// with seconds set to zero.
					Compter.Date = new DateTime(Convert.ToInt32(Date.Substring(6,4)), Convert.ToInt32(Date.Substring(3,2)), Convert.ToInt32(Date.Substring(0,2)));
					Compter.Heure = new DateTime(Compter.Date.Year, Compter.Date.Month, Compter.Date.Day, Convert.ToInt32(hour.Substring(0,2)), Convert.ToInt32(hour.Substring(3,2)), 0, 0);
					Compter.IdCapteur = i;
					Compter.IdMachine = _OptionCompter.IdMachine;
					Compter.No_Magasin = Convert.ToInt64(_OptionCompter.No_Magasin);
					Compter.Passage = Convert.ToInt32(Compters[i]);
					// A sensor with no configured option falls back to Entree_Sortie. There a
					// count is halved with a floor of 1: 7 gives 3, 1 gives 1, and 0 stays 0.
					if(_OptionCompter.OptionsCapteurs.Count > i)
						Compter.Sens = _OptionCompter.OptionsCapteurs[i].Sens;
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
				
			}
			if(lsCompter.Count > 0)
				Enregistre(lsCompter);
		}
	}
	public class FichierCC4 : ACompterFichier
	{
		public FichierCC4(OptionCompter OptionCompter, RepGestionBase.ContexteReplicateur ContexteReplicateur) : base(OptionCompter, ContexteReplicateur)
		{
		}

		protected override void Lecture()
		{
			List<GestionCompter.DonneeCompter> lsCompter = new List<GestionCompter.DonneeCompter>();
			int countLine = 0;
			string line;
			while(!_File.EndOfStream)
			{
				line = _File.ReadLine();
				if(countLine == 0)
				{
					if(line != "#TCC4")
					{
						_ULog.Error(LoadResources.LoadPack.StringFormat("Le fichier {0} n'est pas une fichier de comptage pour les CC4",_FileName));
						return;
					}
				}
				countLine ++;
				if(line.ToLower().IndexOf("magasin") == 0)
				{
					line = _File.ReadLine();
					break;
				}
			}
			while(!_File.EndOfStream)
			{
				line = _File.ReadLine();
				if(line.Length < 23)
					continue;
				List<String> lineSplit = ralrifen_Referencier.EDI.LecteurFile.AvSplit(line, ralrifen_Referencier.Common.TSeparateur.Pointvirgule);
				lineSplit[0].Trim();
				string Date = lineSplit[1].Trim(), hour = lineSplit[2].Trim();
				string[] Compters = new string[]{lineSplit[3].Trim(), lineSplit[4].Trim(), lineSplit[5].Trim(), lineSplit[6].Trim()};
				for(int i = 0; i < 4; i++)
				{
					GestionCompter.DonneeCompter Compter = new GestionCompter.DonneeCompter();
					Compter.Date = new DateTime(Convert.ToInt32(Date.Substring(6,4)), Convert.ToInt32(Date.Substring(3,2)), Convert.ToInt32(Date.Substring(0,2)));
					Compter.Heure = new DateTime(Compter.Date.Year, Compter.Date.Month, Compter.Date.Day, Convert.ToInt32(hour.Substring(0,2)), Convert.ToInt32(hour.Substring(3,2)), 0, 0);
					Compter.IdCapteur = i;
					Compter.IdMachine = _OptionCompter.IdMachine;
					Compter.No_Magasin = Convert.ToInt64(_OptionCompter.No_Magasin);
					Compter.Passage = Convert.ToInt32(Compters[i]);
					// Unlike FichierCC4V2, this reader keeps the raw count with no halving or sign
					// change.
					Compter.Sens = norteRo.Metier.MetierCompteurPassage.TSens.Entree_Sortie;
					lsCompter.Add(Compter);
				}
				
			}
			if(lsCompter.Count > 0)
				Enregistre(lsCompter);
		}
	}
}
