using System;
using System.Data.Common;
using System.Data.OleDb;
using zalnomex.DbTransfer.Connectors.Default.Odbc;
using zalnomex.DbTransfer.Shared.Connectors;

namespace zalnomex.DbTransfer.Connectors.Default.OleDb
{
    /// <summary>
    /// Any OLE DB provider through System.Data.OleDb, given by a connection string
    /// ("Provider=...;Data Source=..."). Created tables use type names that both Access
    /// (Jet/ACE) and SQL Server accept.
    /// </summary>
    public class OleDbDataConnector : AdoNetDataConnector
    {
        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 1, IsRequired = true)]
        public string ConnectionString { get; set; }

        public override string DisplayName
        {
            get { return "OLE DB"; }
        }

        /// <summary>The data source (file or server) and catalog, else the provider (never the password).</summary>
        public override string ConnectionName
        {
            get
            {
                string source = OdbcDataConnector.DescribeConnection(ConnectionString, "Data Source", "Provider");
                string catalog = OdbcDataConnector.DescribeConnection(ConnectionString, "Initial Catalog");
                return catalog.Length == 0 ? source : source + "/" + catalog;
            }
        }

        protected override DbConnection CreateConnection()
        {
            return new OleDbConnection(ConnectionString);
        }

        protected override string[] TypeNames
        {
            get { return new[] { "BIT", "SMALLINT", "INTEGER", "DECIMAL(19,0)", "DECIMAL(28,10)", "REAL", "FLOAT", "DATETIME", "UNIQUEIDENTIFIER", "IMAGE", "NTEXT", "NVARCHAR({0})" }; }
        }

        protected override string QuoteIdentifier(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        protected override string ParameterPlaceholder(int index)
        {
            return "?";
        }

        protected override FailureKind Classify(DbException ex)
        {
            var oleDbException = ex as OleDbException;
            string state = oleDbException == null || oleDbException.Errors.Count == 0 ? "" : oleDbException.Errors[0].SQLState ?? "";
            // Jet/ACE report violations without a standard state: "... would create duplicate values ...".
            if (state.StartsWith("23") || ex.Message.IndexOf("constraint", StringComparison.OrdinalIgnoreCase) >= 0
                || ex.Message.IndexOf("duplicate", StringComparison.OrdinalIgnoreCase) >= 0)
                return ConstraintKindOf(ex.Message);
            return state.StartsWith("22") ? FailureKind.Conversion : FailureKind.Write;
        }
    }
}
