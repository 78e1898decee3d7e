// Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe), which no registry serves:
// SqlCeConnection and SqlCeEngine hand on to SQLite through Mono.Data.Sqlite, and each command text
// is translated where SQLite lacks the SQL Compact form (identity columns, @@IDENTITY).
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private readonly SqliteConnection connection;

        public SqlCeConnection(string connectionString)
        {
            connection = new SqliteConnection(connectionString);
        }

        public override string ConnectionString { get { return connection.ConnectionString; } set { connection.ConnectionString = value; } }
        public override string Database { get { return connection.Database; } }
        public override string DataSource { get { return connection.DataSource; } }
        public override string ServerVersion { get { return connection.ServerVersion; } }
        public override ConnectionState State { get { return connection.State; } }
        public override void ChangeDatabase(string databaseName) { connection.ChangeDatabase(databaseName); }
        public override void Close() { connection.Close(); }
        public override void Open() { connection.Open(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return connection.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return new SqlCeCommand(connection.CreateCommand()); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) connection.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeCommand : DbCommand
    {
        private static readonly Regex Identity = new Regex(@"\bINT(EGER)?\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", RegexOptions.IgnoreCase);
        private readonly SqliteCommand command;

        internal SqlCeCommand(SqliteCommand command)
        {
            this.command = command;
        }

        public override string CommandText
        {
            get { return command.CommandText; }
            // Only INT or INTEGER IDENTITY(1,1) is rewritten: "Id INT IDENTITY(1,1) PRIMARY KEY"
            // becomes "Id INTEGER PRIMARY KEY", which SQLite fills from the rowid; other seeds and
            // steps pass through unchanged.
            set { command.CommandText = value == null ? null : Identity.Replace(value, "INTEGER").Replace("@@IDENTITY", "last_insert_rowid()"); }
        }

        public override int CommandTimeout { get { return command.CommandTimeout; } set { command.CommandTimeout = value; } }
        public override CommandType CommandType { get { return command.CommandType; } set { command.CommandType = value; } }
        public override UpdateRowSource UpdatedRowSource { get { return command.UpdatedRowSource; } set { command.UpdatedRowSource = value; } }
        public override bool DesignTimeVisible { get; set; }
        protected override DbConnection DbConnection { get { return command.Connection; } set { command.Connection = (SqliteConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return command.Parameters; } }
        protected override DbTransaction DbTransaction { get { return command.Transaction; } set { command.Transaction = (SqliteTransaction)value; } }
        public override void Cancel() { command.Cancel(); }
        public override int ExecuteNonQuery() { return command.ExecuteNonQuery(); }
        public override object ExecuteScalar() { return command.ExecuteScalar(); }
        public override void Prepare() { command.Prepare(); }
        protected override DbParameter CreateDbParameter() { return command.CreateParameter(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return command.ExecuteReader(behavior); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) command.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeEngine
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Creates the empty database file named by the connection string.
        /// </summary>
        public void CreateDatabase()
        {
            // Opening the connection creates the file when it is missing and simply opens an
            // existing one, whereas SQL Compact's CreateDatabase throws when the file already
            // exists.
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
            }
        }
    }
}
