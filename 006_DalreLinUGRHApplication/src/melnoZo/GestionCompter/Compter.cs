/*
 * Defines the descriptive entry for a counter type, the record that every counter-file reader
 * produces, and one shared reader of these entries. InfoCompter reports its Nom as Name, and
 * DonneeCompter's Date and Heure stay at DateTime.MinValue until a reader sets them.
 */
using System;
using TemplateObjet.SerializableRessouces;
using System.Reflection;
namespace melnoZo.GestionCompter
{
	public class InfoCompter : IRessourceXML
	{
		#region Implementation of IRessourceXML

		public string Name
		{
			get { return this.Nom; }
		}

		#endregion

		public string Nom = "";
		public string Class = "";
		public int NbCapteur;
		public string CheminDefaut = "";
		public string TypeFichierDefaut = "*.*";
		public bool TypeFile;
	}
	public class DonneeCompter
	{
		public norteRo.Metier.MetierCompteurPassage.TSens Sens;
		public int Passage;
		public int IdMachine;
		public int IdCapteur;
		public long No_Magasin;
		public DateTime Date = DateTime.MinValue;
		public DateTime Heure = DateTime.MinValue;
	}
	public class TypeCompters : LecteurXML<InfoCompter>
	{
		public static TypeCompters Compters = new TypeCompters();

		/// <summary>
		/// Hands the executing assembly and the key "Compter" to the shared Compters instance.
		/// </summary>
		public static void BuildinCompter()
		{
			Compters.AddAssembly(Assembly.GetExecutingAssembly(), "Compter");
		}
	}

}
