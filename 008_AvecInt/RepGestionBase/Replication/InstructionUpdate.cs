/*
 * A replication step that sets one column of one row, found by its no_<table> key, when the
 * replicator runs it on a PostgreSQL connection.
 */
using Npgsql;

namespace RepGestionBase.Replication
{
    /// <summary>
    /// Modifie une colonne de la ligne no_&lt;table&gt; = reference
    /// </summary>
    public class InstructionUpdate : Instruction
    {
        public readonly string Table;
        public readonly Field Field;
        public readonly string Reference;

        public InstructionUpdate(string table, Field field, string reference)
        {
            Table = table;
            Field = field;
            Reference = reference;
        }

        public override void Execute(NpgsqlConnection cnx)
        {
            // The table and column names go into the SQL text, while the value and the key are
            // parameters. The key is compared as text: table "article" with Reference "42" updates
            // the row whose no_article is 42, and if no row matches, nothing is updated.
            var cmd = new NpgsqlCommand(string.Format("UPDATE {0} SET {1} = @f WHERE no_{0}::TEXT = @no", Table, Field.Name), cnx);
            cmd.Parameters.AddWithValue("f", Field.Value ?? System.DBNull.Value);
            cmd.Parameters.AddWithValue("no", Reference);
            cmd.ExecuteNonQuery();
        }
    }
}
