using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Npgsql;
using RepGestionBase.Replication;
using TemplateObjet;

namespace norteRo.Utilitaire.Inventaires
{
    /// <summary>
    /// États d'un inventaire, enregistrés en entier dans invent.state
    /// </summary>
    public enum InventaireStates
    {
        /// <summary>
        /// These values are stored as integers in invent.state, so renumbering them changes the
        /// meaning of inventories already saved.
        /// </summary>
        [Description("En préparation")]
        Preparation = 0,
        [Description("Conversion")]
        Conversion = 1,
        [Description("En cours")]
        Cloture = 2,
        [Description("En clôture")]
        EnCloture = 3,
        [Description("Clôturé")]
        Close = 4
    }

    /// <summary>
    /// Réglages de la préparation d'un inventaire (nouveau si NoInvent est vide) : paramètres de la tâche TacheCronPrepInv
    /// </summary>
    public class Inventaire : SerializableXml<Inventaire>
    {
        /// <summary>
        /// When empty, the preparation creates a new inventory. Otherwise it prepares the inventory
        /// with this number again.
        /// </summary>
        public string NoInvent = "";
        public string Name = "";
        public DateTime Date = DateTime.Today;
        public bool KeepQty;
        public bool UnInvParMagasin;
        public string XMLFilter = "";

        /// <summary>
        /// This field is left out of the XML, so it never travels with the task settings.
        /// </summary>
        [XmlIgnore]
        public bool HaveBeenModified;
    }

    /// <summary>
    /// Requêtes d'un message du réplicateur, exécutées dans sa transaction
    /// </summary>
    public class InstructionSQL : Instruction
    {
        public readonly string SQL;

        public InstructionSQL(string SQL)
        {
            this.SQL = SQL;
        }

        public override void Execute(NpgsqlConnection cnx)
        {
            new NpgsqlCommand(SQL, cnx).ExecuteNonQuery();
        }
    }
}
