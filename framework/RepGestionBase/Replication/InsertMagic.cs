using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace RepGestionBase.Replication
{
    /// <summary>
    /// Ajoute une ligne dont le numéro no_&lt;table&gt; est pris dans la séquence no_seq ; No le donne ensuite
    /// </summary>
    public class InsertMagic : Instruction
    {
        public readonly string Table;
        public readonly Field[] Fields;
        public long No { get; private set; }

        public InsertMagic(string table, params Field[] fields)
        {
            Table = table;
            Fields = fields;
        }

        public override void Execute(NpgsqlConnection cnx)
        {
            var cmd = new NpgsqlCommand(string.Format("INSERT INTO {0} (no_{0}{1}) VALUES (nextval('no_seq'){2}) RETURNING no_{0}", Table,
                string.Concat(Fields.Select(f => ", " + f.Name)), string.Concat(Fields.Select((f, i) => ", @f" + i))), cnx);
            for (int i = 0; i < Fields.Length; i++)
                cmd.Parameters.AddWithValue("f" + i, Fields[i].Value ?? System.DBNull.Value);
            No = (long)cmd.ExecuteScalar();
        }
    }

    /// <summary>
    /// Numéros des lignes créées par un message, rendus dans sa réponse
    /// </summary>
    public class NoReturns : TemplateObjet.SerializableXml<NoReturns>
    {
        public class NoReturn
        {
            public string Table;
            public string No;
        }

        public List<NoReturn> Retours = new List<NoReturn>();

        public string ReturnNo_Interne(string Table)
        {
            return Retours.Where(r => r.Table == Table).Select(r => r.No).FirstOrDefault();
        }

        /// <summary>
        /// XML des numéros créés par les instructions (vide s'il n'y en a pas)
        /// </summary>
        public static string Des(IEnumerable<Instruction> Instructions)
        {
            var retours = new NoReturns();
            retours.Retours.AddRange(Instructions.OfType<InsertMagic>().Select(i => new NoReturn { Table = i.Table, No = i.No.ToString() }));
            return retours.Retours.Count == 0 ? "" : retours.ToXml();
        }
    }
}
