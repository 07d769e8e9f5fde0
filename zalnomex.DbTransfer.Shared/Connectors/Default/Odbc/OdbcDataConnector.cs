using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using zalnomex.DbTransfer.Shared.Connectors;

namespace zalnomex.DbTransfer.Connectors.Default.Odbc
{
    /// <summary>
    /// Any ODBC data source through System.Data.Odbc, given by a connection string
    /// ("DSN=name;UID=...;PWD=..." or "Driver={...};..."). Created tables use ANSI type names.
    /// </summary>
    public class OdbcDataConnector : AdoNetDataConnector
    {
        /// <summary>Where the driver has no table catalogue for GetSchema (Mono's ODBC provider): the standard view, then SQLite's.</summary>
        private static readonly string[] TableQueries =
        {
            "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME",
            "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name"
        };

        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 1, IsRequired = true)]
        public string ConnectionString { get; set; }

        public override string DisplayName
        {
            get { return "ODBC"; }
        }

        /// <summary>The data source name, else the database, else the driver (never the password).</summary>
        public override string ConnectionName
        {
            get { return DescribeConnection(ConnectionString, "DSN", "Database", "Dbq", "Driver"); }
        }

        internal static string DescribeConnection(string connectionString, params string[] keys)
        {
            var builder = new DbConnectionStringBuilder();
            try
            {
                builder.ConnectionString = connectionString ?? "";
            }
            catch (ArgumentException)
            {
                return "";
            }
            object value = null;
            string key = keys.FirstOrDefault(k => builder.TryGetValue(k, out value) && !string.IsNullOrEmpty(Convert.ToString(value)));
            return key == null ? "" : Convert.ToString(value);
        }

        protected override DbConnection CreateConnection()
        {
            return new OdbcConnection(ConnectionString);
        }

        protected override string[] TypeNames
        {
            get { return new[] { "SMALLINT", "SMALLINT", "INTEGER", "BIGINT", "DECIMAL(28,10)", "REAL", "DOUBLE PRECISION", "TIMESTAMP", "CHAR(36)", "BLOB", "VARCHAR(4000)", "VARCHAR({0})" }; }
        }

        protected override IList<string> ReadTableNames(DbConnection connection, DbTransaction transaction)
        {
            try
            {
                return base.ReadTableNames(connection, transaction);
            }
            catch (Exception ex) when (!(ex is DbException))
            {
                foreach (string sql in TableQueries)
                {
                    try
                    {
                        return ReadNames(connection, transaction, sql);
                    }
                    catch (DbException)
                    {
                        // Not this kind of database: try the next query.
                    }
                }
                throw;
            }
        }

        protected override string ParameterPlaceholder(int index)
        {
            return "?";
        }

        protected override FailureKind Classify(DbException ex)
        {
            var odbcException = ex as OdbcException;
            string state = odbcException == null || odbcException.Errors.Count == 0 ? "" : odbcException.Errors[0].SQLState ?? "";
            // Some drivers (SQLite's) report a violated constraint only in the message.
            if (state.StartsWith("23") || ex.Message.IndexOf("constraint", StringComparison.OrdinalIgnoreCase) >= 0)
                return ConstraintKindOf(ex.Message);
            return state.StartsWith("22") ? FailureKind.Conversion : FailureKind.Write;
        }
    }
}
