// Stand-in for ADODB, the ADO COM library (not served here), with only the members the agent calls.
// SQL Server is not on this machine either: every statement is handed on unchanged to SQLite
// through System.Data.SQLite. The connection's Initial Catalog is the file "<Initial Catalog>.db"
// in the folder named by its Data Source; a missing file fails as an unreachable server does.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;

namespace ADODB
{
    public enum ObjectStateEnum { adStateClosed = 0, adStateOpen = 1 }
    public enum CursorTypeEnum { adOpenForwardOnly = 0, adOpenStatic = 3 }
    public enum LockTypeEnum { adLockReadOnly = 1, adLockPessimistic = 2, adLockOptimistic = 3 }
    public enum CursorLocationEnum { adUseServer = 2 }
    public enum DataTypeEnum { adDate = 7, adVarWChar = 202 }
    public enum ParameterDirectionEnum { adParamInput = 1 }

    public class Connection
    {
        private const int E_FAIL = unchecked((int)0x80004005);

        internal SQLiteConnection Db;
        internal SQLiteTransaction Transaction;

        public string ConnectionString { get; set; }
        public int ConnectionTimeout { get; set; } = 15;
        public int CommandTimeout { get; set; } = 30;

        public int State
        {
            get { return Db != null && Db.State == ConnectionState.Open ? (int)ObjectStateEnum.adStateOpen : (int)ObjectStateEnum.adStateClosed; }
        }

        public void Open()
        {
            var parts = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            string file = Path.Combine(parts.ContainsKey("Data Source") ? parts["Data Source"].ToString() : string.Empty,
                                       (parts.ContainsKey("Initial Catalog") ? parts["Initial Catalog"].ToString() : string.Empty) + ".db");
            try
            {
                var db = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = file, FailIfMissing = true, DefaultTimeout = ConnectionTimeout }.ToString());
                db.Open();
                Db = db;
            }
            catch (Exception ex)
            {
                throw new COMException("[DBNETLIB][ConnectionOpen (Connect()).]SQL Server does not exist or access denied. (" + ex.Message + ")", E_FAIL);
            }
        }

        public void Close()
        {
            if (Transaction != null) RollbackTrans();
            Db.Close();
            Db = null;
        }

        public Recordset Execute(string CommandText, out object RecordsAffected, int Options = -1)
        {
            return Run(NewCommand(CommandText), out RecordsAffected);
        }

        public void BeginTrans()
        {
            Transaction = Db.BeginTransaction();
        }

        public void CommitTrans()
        {
            Transaction.Commit();
            Transaction = null;
        }

        public void RollbackTrans()
        {
            Transaction.Rollback();
            Transaction = null;
        }

        internal SQLiteCommand NewCommand(string CommandText)
        {
            return new SQLiteCommand(CommandText, Db, Transaction) { CommandTimeout = CommandTimeout };
        }

        internal static Recordset Run(SQLiteCommand command, out object RecordsAffected)
        {
            var table = new DataTable();
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(table.Columns.Contains(reader.GetName(i)) ? reader.GetName(i) + i : reader.GetName(i), reader.GetFieldType(i));
                var values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                RecordsAffected = reader.RecordsAffected;
            }
            return new Recordset { Table = table };
        }
    }

    public class Recordset
    {
        internal DataTable Table;
        private SQLiteDataAdapter Adapter;
        private int Position;

        /// <summary>
        /// This stub stores CursorLocation but never reads it, unlike ADO, where it chooses between
        /// client and server cursors.
        /// </summary>
        public CursorLocationEnum CursorLocation { get; set; } = CursorLocationEnum.adUseServer;

        public bool EOF { get { return Position >= Table.Rows.Count; } }
        public bool BOF { get { return Table.Rows.Count == 0 || Position < 0; } }
        public Fields Fields { get { return new Fields(this); } }

        internal DataRow Current
        {
            get
            {
                if (BOF || EOF) throw new COMException("Either BOF or EOF is True, or the current record has been deleted.");
                return Table.Rows[Position];
            }
        }

        /// <summary>
        /// This stub ignores CursorType, LockType and Options, which ADO honours, and reads the
        /// whole result into memory at once.
        /// </summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options = -1)
        {
            var connection = (Connection)ActiveConnection;
            Adapter = new SQLiteDataAdapter(connection.NewCommand(Source.ToString()));
            new SQLiteCommandBuilder(Adapter);
            Table = new DataTable();
            Adapter.Fill(Table);
            Position = 0;
        }

        public void MoveNext()
        {
            if (EOF) throw new COMException("Either BOF or EOF is True, or the current record has been deleted.");
            Position++;
        }

        public void AddNew(object FieldList = null, object Values = null)
        {
            Table.Rows.Add(Table.NewRow());
            Position = Table.Rows.Count - 1;
        }

        public void Update(object Fields = null, object Values = null)
        {
            Adapter.Update(Table);
        }

        public void Close()
        {
            Adapter?.Dispose();
            Table = null;
        }
    }

    public class Fields
    {
        private readonly Recordset Owner;

        internal Fields(Recordset Owner)
        {
            this.Owner = Owner;
        }

        public Field this[object Index]
        {
            get
            {
                // ADO accepts a numeric ordinal here, but this stub looks every index up as a
                // column name, so Fields[0] finds a column named "0" or throws.
                DataColumn column = Owner.Table.Columns[Index.ToString()];
                if (column == null) throw new COMException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
                return new Field(Owner, column);
            }
        }
    }

    public class Field
    {
        private readonly Recordset Owner;
        private readonly DataColumn Column;

        internal Field(Recordset Owner, DataColumn Column)
        {
            this.Owner = Owner;
            this.Column = Column;
        }

        public object Value
        {
            get { return Owner.Current[Column]; }
            set { Owner.Current[Column] = value ?? DBNull.Value; }
        }
    }

    public class Command
    {
        public Connection ActiveConnection { get; set; }
        public string CommandText { get; set; }
        public Parameters Parameters { get; } = new Parameters();

        public Parameter CreateParameter(string Name, DataTypeEnum Type, ParameterDirectionEnum Direction, int Size, object Value)
        {
            // This stub drops Type, Direction and Size, while ADO uses them to bind the value.
            return new Parameter { Name = Name, Value = Value };
        }

        public Recordset Execute(out object RecordsAffected, ref object Parameters, int Options = -1)
        {
            SQLiteCommand command = ActiveConnection.NewCommand(CommandText);
            foreach (Parameter parameter in this.Parameters.Items)
                command.Parameters.Add(new SQLiteParameter { Value = parameter.Value });
            return Connection.Run(command, out RecordsAffected);
        }
    }

    public class Parameters
    {
        internal readonly System.Collections.Generic.List<Parameter> Items = new System.Collections.Generic.List<Parameter>();

        public void Append(object Object)
        {
            Items.Add((Parameter)Object);
        }
    }

    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
