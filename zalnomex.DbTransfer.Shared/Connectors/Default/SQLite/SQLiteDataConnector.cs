using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Connectors.Default.SQLite
{
    /// <summary>
    /// An SQLite database file through System.Data.SQLite (the native library is put in place
    /// by SQLiteHelper.Initialize at the program's start). Writing creates a missing file; a source
    /// file must exist (as for the XML and Excel files of FileDataConnector).
    /// </summary>
    public class SQLiteDataConnector : AdoNetDataConnector
    {
        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 1, IsRequired = true)]
        public string FilePath { get; set; }

        public override string DisplayName
        {
            get { return "SQLite"; }
        }

        public override string ConnectionName
        {
            get { return FilePath; }
        }

        public override ValidationResult Validate(DataConnectorUsage usage)
        {
            ValidationResult result = base.Validate(usage);
            FileDataConnector.CheckSourceFile(result, usage, FilePath);
            return result;
        }

        /// <summary>The file's tables; none while it does not exist (opening it would create it).</summary>
        public override DatabaseInfo GetDatabaseInfo()
        {
            return File.Exists(FilePath) ? base.GetDatabaseInfo() : new DatabaseInfo();
        }

        public override TransferSet LoadData(TransferMapping mapping)
        {
            FileDataConnector.RequireFile(FilePath);
            return base.LoadData(mapping);
        }

        protected override DbConnection CreateConnection()
        {
            var builder = new SQLiteConnectionStringBuilder { DataSource = FilePath, ForeignKeys = true };
            return new SQLiteConnection(builder.ConnectionString);
        }

        protected override string[] TypeNames
        {
            get { return new[] { "BOOLEAN", "SMALLINT", "INTEGER", "BIGINT", "NUMERIC", "REAL", "DOUBLE", "DATETIME", "GUID", "BLOB", "TEXT", "TEXT" }; }
        }

        protected override string TablesSql
        {
            get { return "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name"; }
        }

        /// <summary>SQLite's foreign keys have no names.</summary>
        protected override string ForeignKeysSql
        {
            get
            {
                return "SELECT NULL, m.name, p.\"from\", p.\"table\", p.\"to\", p.id FROM sqlite_master m JOIN pragma_foreign_key_list(m.name) p"
                    + " WHERE m.type = 'table' ORDER BY m.name, p.id, p.seq";
            }
        }

        /// <summary>The primary key from the columns (an INTEGER PRIMARY KEY has no index), then the other indexes.</summary>
        protected override string KeysSql
        {
            get
            {
                return "SELECT m.name, NULL, 'p', p.name, p.pk FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND p.pk > 0"
                    + " UNION ALL SELECT m.name, l.name, CASE WHEN l.origin = 'u' THEN 'u' WHEN l.\"unique\" THEN 'x' ELSE 'i' END, i.name, i.seqno"
                    + " FROM sqlite_master m JOIN pragma_index_list(m.name) l JOIN pragma_index_info(l.name) i"
                    + " WHERE m.type = 'table' AND l.origin <> 'pk' AND l.partial = 0 ORDER BY 1, 2, 5";
            }
        }

        /// <summary>An AUTOINCREMENT primary key is the identity column. (A created INTEGER primary key counts up by itself.)</summary>
        protected override string ColumnsSql
        {
            get { return "SELECT m.name, p.name, p.dflt_value, p.pk = 1 AND m.sql LIKE '%AUTOINCREMENT%' FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table'"; }
        }

        /// <summary>SQLite gives a table its foreign keys only when it is created.</summary>
        protected override bool CanAddForeignKeys
        {
            get { return false; }
        }

        protected override FailureKind Classify(DbException ex)
        {
            var sqliteException = ex as SQLiteException;
            int code = sqliteException == null ? 0 : (int)sqliteException.ResultCode & 0xff;
            if (code == (int)SQLiteErrorCode.Constraint)
                return ConstraintKindOf(ex.Message);
            return code == (int)SQLiteErrorCode.Mismatch || code == (int)SQLiteErrorCode.TooBig ? FailureKind.Conversion : FailureKind.Write;
        }
    }
}
