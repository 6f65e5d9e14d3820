/*
 * FileSchema reads the maximum character length of a table's columns from information_schema and
 * caches it per field. When its handle is created, SchemaTextBox asks its FileSchema for its field
 * and caps MaxLength with a positive result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Npgsql;

namespace LienSGBDM.UIs
{
    /// <summary>
    /// Table d'une fiche : la longueur de ses champs texte, lue dans le schéma de la base
    /// </summary>
    public class FileSchema : Component
    {
        public string Table { get; set; } = "";

        private readonly Dictionary<string, int> _Longueurs = new Dictionary<string, int>();

        public FileSchema()
        {
        }

        public FileSchema(IContainer Container)
        {
            Container.Add(this);
        }

        /// <summary>
        /// Longueur maximale d'un champ (0 : sans limite ou inconnue)
        /// </summary>
        public int Longueur(string Champ)
        {
            int longueur;
            // A cached value is returned at once; with no replicator or an empty Table, the method
            // returns 0 and caches nothing.
            if (_Longueurs.TryGetValue(Champ, out longueur) || SGBDM.Replicateur == null || Table == "")
                return longueur;
            using (var cnx = new NpgsqlConnection(SGBDM.Replicateur.ConnectionString))
            {
                cnx.Open();
                // Both names are lowercased before comparison; no schema filter is applied, so
                // ExecuteScalar takes the first matching row.
                var cmd = new NpgsqlCommand("SELECT character_maximum_length FROM information_schema.columns WHERE table_name = lower(@t) AND column_name = lower(@c)", cnx);
                cmd.Parameters.AddWithValue("t", Table);
                cmd.Parameters.AddWithValue("c", Champ);
                object resu = cmd.ExecuteScalar();
                // No row, or NULL for a column that is not a character type, gives 0.
                longueur = resu == null || resu is DBNull ? 0 : Convert.ToInt32(resu);
            }
            // A 0 is cached too, so an unlimited or unknown field is queried only once.
            _Longueurs[Champ] = longueur;
            return longueur;
        }
    }

    /// <summary>
    /// Saisie d'un champ d'une table, limitée à la longueur de ce champ
    /// </summary>
    public class SchemaTextBox : VegaControl.VTextBox
    {
        public enum TAffichage
        {
            uneLigne,
            plusieursLignes
        }

        public string Champs { get; set; } = "";

        public FileSchema FileSchema { get; set; }

        public TAffichage Affichage
        {
            get { return Multiline ? TAffichage.plusieursLignes : TAffichage.uneLigne; }
            set { Multiline = value == TAffichage.plusieursLignes; }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Nothing is read in the designer, or when the schema or field name is missing.
            if (DesignMode || FileSchema == null || Champs == "")
                return;
            int longueur = FileSchema.Longueur(Champs);
            // A length of 0 leaves the existing MaxLength unchanged.
            if (longueur > 0)
                MaxLength = longueur;
        }
    }
}
