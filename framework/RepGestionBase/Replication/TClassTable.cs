/*
 * Keeps database rows in memory as field dictionaries, loads a row together with the rows of its
 * child tables, and sends the changed child rows to the replicator. Building a TClassTable raises
 * its TRefTable's EvConstruction. Plug-in handlers use that event to create TClassTables, and each
 * one registers itself on the new row through AddTables. Load first fills the parent with a SELECT
 * on no_<table>, then fills each registered collection with a SELECT on the parent's key column.
 * SauvegardeTables gathers the created or modified child rows, gives new ones a key from a
 * sequence, links each row to the parent and sends all of them in one batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RepCommon;
using static RepCommon.Constantes;

namespace RepGestionBase.Replication
{
    /// <summary>
    /// Identité d'une ligne en mémoire
    /// </summary>
    public class MagicNumber
    {
    }

    /// <summary>
    /// Table de la base : chaque ligne construite de cette table lève EvConstruction
    /// </summary>
    public class TRefTable
    {
        public class EventArgsConstruction : EventArgs
        {
            public TClassTable Parent;
        }

        public readonly string TableName;

        /// <summary>
        /// Raised from the TClassTable constructor before the row holds any field, so handlers can
        /// attach child collections but have no data to read yet.
        /// </summary>
        public event EventHandler<EventArgsConstruction> EvConstruction;

        public TRefTable(string tableName)
        {
            TableName = tableName;
        }

        internal void Construction(TClassTable ligne)
        {
            EvConstruction?.Invoke(this, new EventArgsConstruction { Parent = ligne });
        }
    }

    /// <summary>
    /// Tables qu'un plug-in ajoute aux lignes de sa table parente, à leur construction
    /// </summary>
    public abstract class TPluginTable
    {
        public virtual void EvConstruction(object sender, TRefTable.EventArgsConstruction e)
        {
        }
    }

    /// <summary>
    /// Ligne d'une table : ses champs, ceux qui ont changé, et ses tables filles
    /// </summary>
    public class TClassTable
    {
        public readonly TRefTable RefTable;
        /// <summary>
        /// Identity is by reference: the TClassTables indexer compares with ==, and each row gets
        /// its own instance when it is built.
        /// </summary>
        public readonly MagicNumber MagicNumber = new MagicNumber();
        private readonly Dictionary<string, object> _Champs = new Dictionary<string, object>();
        /// <summary>
        /// Holds the fields set through the indexer since the last save. SetLecture leaves it
        /// untouched, so loaded values never count as changes.
        /// </summary>
        private readonly HashSet<string> _Modifies = new HashSet<string>();
        private readonly Dictionary<string, TClassTables> _Tables = new Dictionary<string, TClassTables>();
        /// <summary>
        /// Only Equilibrage is tested, in SauvegardeTables, where a row in that mode is skipped
        /// even if it changed.
        /// </summary>
        private TypeRW _Lecture = TypeRW.ReadOnly;

        public bool IsCreation { get; private set; }

        public bool IsModificationChamps
        {
            get { return _Modifies.Count > 0; }
        }

        public TClassTable(TRefTable refTable, bool creation)
        {
            RefTable = refTable;
            IsCreation = creation;
            // Runs last, so handlers already see RefTable and IsCreation set on the row.
            refTable.Construction(this);
        }

        public object this[string champ]
        {
            // A field never stored reads as null, which is the same value Lit stores for a NULL
            // column.
            get { return _Champs.TryGetValue(champ, out object valeur) ? valeur : null; }
            set
            {
                _Champs[champ] = value;
                _Modifies.Add(champ);
            }
        }

        /// <summary>
        /// Valeur lue : elle ne compte pas comme une modification
        /// </summary>
        public void SetLecture(string champ, object valeur)
        {
            _Champs[champ] = valeur;
        }

        public void LectureON(TypeRW type)
        {
            _Lecture = type;
        }

        public TClassTables GetTables(string table)
        {
            // Throws KeyNotFoundException when no collection of that name was attached during
            // construction.
            return _Tables[table];
        }

        internal void AddTables(TClassTables tables)
        {
            // Keyed by table name, so a second collection for the same table replaces the first.
            _Tables[tables.RefTable.TableName] = tables;
        }

        /// <summary>
        /// Lit la ligne no_&lt;table&gt; = no et les lignes de ses tables filles
        /// </summary>
        public void Load(ContexteMetier ctx, long no)
        {
            // The factory always returns this row. If the query yields several rows, each one
            // overwrites the same fields; if it yields none, the fields keep their previous
            // values.
            Lit(ctx, string.Format("SELECT * FROM {0} WHERE no_{0} = {1}", RefTable.TableName, no), () => this);
            // Cleared even when the SELECT found no row.
            IsCreation = false;
            foreach (var tables in _Tables.Values)
                tables.Load(ctx, RefTable.TableName, no);
        }

        internal static void Lit(ContexteMetier ctx, string sql, Func<TClassTable> ligne)
        {
            ctx.SQLReader(sql, r =>
            {
                // Called once per result row. For each row the factory chooses the target, either
                // an existing row or a new one, and every column is stored by name without being
                // marked as modified.
                var l = ligne();
                for (int i = 0; i < r.DataReader.FieldCount; i++)
                    l.SetLecture(r.DataReader.GetName(i), r.DataReader.IsDBNull(i) ? null : r.DataReader.GetValue(i));
            });
        }

        /// <summary>
        /// Enregistre les lignes changées des tables filles (celles en Equilibrage restent en mémoire)
        /// </summary>
        public void SauvegardeTables(ContexteMetier ctx)
        {
            var lien = "no_" + RefTable.TableName;
            // Flattens every child collection. ToList fixes the set, so the reset loop at the end
            // clears exactly the rows that were sent.
            var ecrites = _Tables.Values.SelectMany(t => t).Where(l => l._Lecture != TypeRW.Equilibrage && (l.IsCreation || l.IsModificationChamps)).ToList();
            var instructions = new List<Instruction>();
            foreach (var ligne in ecrites)
            {
                var cle = "no_" + ligne.RefTable.TableName;
                // A new row takes its key from no_seq before its field list is built.
                if (ligne.IsCreation)
                    ligne.SetLecture(cle, ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')"));
                // The link column is copied from the parent's own no_<parent> field. SetLecture
                // keeps it out of _Modifies, which is why it is added explicitly below.
                ligne.SetLecture(lien, this[lien]);
                // A created row sends every stored field except its key, which goes separately as
                // the last InsUpdateMagic argument. An existing row sends only its modified fields
                // plus the link. Example: a loaded row where only libelle was set sends libelle
                // and no_<parent>.
                var champs = ligne.IsCreation ? ligne._Champs.Keys.Where(c => c != cle) : ligne._Modifies.Concat(new[] { lien });
                // Distinct removes the link column when it is also among the modified fields.
                instructions.Add(new InsUpdateMagic(ligne.RefTable.TableName, champs.Distinct().Select(c => new Field(c, ligne[c])).ToArray(), ligne[cle]));
            }
            // Nothing is sent when no row changed.
            if (instructions.Count > 0)
                ctx.SendToReplicateur(int.MaxValue, instructions, RepPriorities.Normal, JobTypes.Admin, null);
            // Flags are reset only after the send call returns. If that call throws, the rows stay
            // marked as changed.
            foreach (var ligne in ecrites)
            {
                ligne.IsCreation = false;
                ligne._Modifies.Clear();
            }
        }
    }

    /// <summary>
    /// Lignes d'une table fille d'une ligne parente
    /// </summary>
    public class TClassTables : IEnumerable<TClassTable>
    {
        public readonly TRefTable RefTable;
        private readonly List<TClassTable> _Lignes = new List<TClassTable>();

        public TClassTables(TClassTable parent, TRefTable refTable)
        {
            RefTable = refTable;
            // Registering on the parent here is what lets the parent's Load and SauvegardeTables
            // reach this collection.
            parent.AddTables(this);
        }

        public TClassTable this[MagicNumber magicNumber]
        {
            // First throws InvalidOperationException when no row of this collection has that
            // identity.
            get { return _Lignes.First(l => l.MagicNumber == magicNumber); }
        }

        public TClassTable AddNewClassTable()
        {
            // A new row is marked as a creation and raises its own table's EvConstruction.
            var ligne = new TClassTable(RefTable, true);
            _Lignes.Add(ligne);
            return ligne;
        }

        internal void Load(ContexteMetier ctx, string tableParente, long no)
        {
            // Drops every current row, including unsaved new ones, before reading.
            _Lignes.Clear();
            TClassTable.Lit(ctx, string.Format("SELECT * FROM {0} WHERE no_{1} = {2}", RefTable.TableName, tableParente, no), () =>
            {
                var ligne = new TClassTable(RefTable, false);
                _Lignes.Add(ligne);
                return ligne;
            });
        }

        public IEnumerator<TClassTable> GetEnumerator()
        {
            return _Lignes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
