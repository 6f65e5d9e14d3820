/*
 * Holds column values and lists of instructions. InsUpdateMagic updates the row keyed by
 * no_<table> = No; when no row is affected, it inserts that row on the same command, reusing the
 * parameters.
 */
using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace RepGestionBase.Replication
{
    /// <summary>
    /// Valeur d'une colonne
    /// </summary>
    public class Field
    {
        public readonly string Name;
        public readonly object Value;

        public Field(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    public class Fields : List<Field>
    {
    }

    public class Instructions : List<Instruction>
    {
    }

    /// <summary>
    /// Modifie les colonnes de la ligne no_&lt;table&gt; = No, ou l'ajoute si elle n'existe pas
    /// </summary>
    public class InsUpdateMagic : Instruction
    {
        public readonly string Table;
        public readonly Field[] Fields;
        public readonly object No;

        public InsUpdateMagic(string table, Field[] fields, object no)
        {
            Table = table;
            Fields = fields;
            No = no;
        }

        public override void Execute(NpgsqlConnection cnx)
        {
            var cmd = new NpgsqlCommand { Connection = cnx };
            for (int i = 0; i < Fields.Length; i++)
                cmd.Parameters.AddWithValue("f" + i, Fields[i].Value ?? System.DBNull.Value);
            cmd.Parameters.AddWithValue("no", No);
            // A text key is sent with an unknown type so PostgreSQL converts it to the key
            // column's type.
            if (No is string)
                cmd.Parameters["no"].NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown;
            // Table stock with fields qte and prix gives UPDATE stock SET qte = @f0, prix = @f1
            // WHERE no_stock = @no.
            cmd.CommandText = string.Format("UPDATE {0} SET {1} WHERE no_{0} = @no", Table, string.Join(", ", Fields.Select((f, i) => f.Name + " = @f" + i)));
            // Zero affected rows means no row has this key, so the row is inserted.
            if (cmd.ExecuteNonQuery() == 0)
            {
                // Same example: INSERT INTO stock (no_stock, qte, prix) VALUES (@no, @f0, @f1).
                cmd.CommandText = string.Format("INSERT INTO {0} (no_{0}, {1}) VALUES (@no, {2})", Table,
                    string.Join(", ", Fields.Select(f => f.Name)), string.Join(", ", Fields.Select((f, i) => "@f" + i)));
                cmd.ExecuteNonQuery();
            }
        }
    }
}
