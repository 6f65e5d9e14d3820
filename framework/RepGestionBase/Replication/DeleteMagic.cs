/*
 * Deletes the row whose no_<table> column equals No. For table stock, the text is DELETE FROM
 * stock WHERE no_stock = @no, with the table name in the SQL text and No passed as a parameter.
 */
using Npgsql;

namespace RepGestionBase.Replication
{
    /// <summary>
    /// Supprime la ligne no_&lt;table&gt; = No
    /// </summary>
    public class DeleteMagic : Instruction
    {
        public readonly string Table;
        public readonly object No;

        public DeleteMagic(string table, object no)
        {
            Table = table;
            No = no;
        }

        public override void Execute(NpgsqlConnection cnx)
        {
            var cmd = new NpgsqlCommand(string.Format("DELETE FROM {0} WHERE no_{0} = @no", Table), cnx);
            cmd.Parameters.AddWithValue("no", No);
            cmd.ExecuteNonQuery();
        }
    }
}
