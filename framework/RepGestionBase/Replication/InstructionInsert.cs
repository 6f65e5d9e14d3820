using System.Linq;
using Npgsql;

namespace RepGestionBase.Replication
{
    /// <summary>
    /// Ajoute une ligne à la table ; son numéro no_&lt;table&gt; est pris dans la séquence no_seq
    /// </summary>
    public class InstructionInsert : Instruction
    {
        public readonly string Table;
        public readonly Fields Fields = new Fields();

        public InstructionInsert(string table, params Field[] fields)
        {
            Table = table;
            Fields.AddRange(fields);
        }

        public override void Execute(NpgsqlConnection cnx)
        {
            var cmd = Commande(cnx, Fields);
            cmd.CommandText = string.Format("INSERT INTO {0} (no_{0}, {1}) VALUES (nextval('no_seq'), {2})", Table,
                string.Join(", ", Fields.Select(f => f.Name)), string.Join(", ", Fields.Select((f, i) => "@f" + i)));
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Commande avec la valeur de chaque champ (@f0, @f1...) ; un texte est converti par PostgreSQL dans le type de sa colonne
        /// </summary>
        internal static NpgsqlCommand Commande(NpgsqlConnection cnx, Fields fields)
        {
            var cmd = new NpgsqlCommand { Connection = cnx };
            for (int i = 0; i < fields.Count; i++)
                if (fields[i].Value is string texte)
                    cmd.Parameters.Add(new NpgsqlParameter("f" + i, NpgsqlTypes.NpgsqlDbType.Unknown) { Value = texte });
                else
                    cmd.Parameters.AddWithValue("f" + i, fields[i].Value ?? System.DBNull.Value);
            return cmd;
        }
    }

    /// <summary>
    /// Modifie les colonnes de la ligne no_&lt;table&gt; = Reference
    /// </summary>
    public class InstructionUpdateFields : Instruction
    {
        public readonly string Table;
        public readonly Fields Fields = new Fields();
        public readonly string Reference;

        public InstructionUpdateFields(string table, string reference, params Field[] fields)
        {
            Table = table;
            Reference = reference;
            Fields.AddRange(fields);
        }

        public override void Execute(NpgsqlConnection cnx)
        {
            var cmd = InstructionInsert.Commande(cnx, Fields);
            cmd.Parameters.AddWithValue("no", Reference);
            cmd.CommandText = string.Format("UPDATE {0} SET {1} WHERE no_{0}::TEXT = @no", Table, string.Join(", ", Fields.Select((f, i) => f.Name + " = @f" + i)));
            cmd.ExecuteNonQuery();
        }
    }
}
