using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using MySqlConnector;
using Npgsql;
using Xunit;
using zalnomex.DbTransfer.Connectors.Default.Csv;
using zalnomex.DbTransfer.Connectors.Default.MySql;
using zalnomex.DbTransfer.Connectors.Default.Odbc;
using zalnomex.DbTransfer.Connectors.Default.PostgreSQL;
using zalnomex.DbTransfer.Connectors.Default.Xls;
using zalnomex.DbTransfer.Connectors.Default.Xml;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Localization;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;

namespace zalnomex.DbTransfer.Tests
{
    /// <summary>Tests that share the servers' databases, or the TransferEvents hub that transfers report to, run one at a time.</summary>
    [CollectionDefinition("stores", DisableParallelization = true)]
    public class StoresCollection
    {
    }

    /// <summary>
    /// A place a runnable connector reads and writes (a temporary folder, or a database of the
    /// servers that .ci/run starts), configured by text parameters as the command line does;
    /// Dispose drops the tables it named and deletes the folder.
    /// </summary>
    public sealed class Store : IDisposable
    {
        private readonly List<string> _tables = new List<string>();

        public Store(string kind)
        {
            Kind = kind;
            Folder = Path.Combine(Path.GetTempPath(), "dbtransfer-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            switch (kind)
            {
                case "CSV":
                    Type = typeof(CsvDataConnector);
                    Arguments = new Dictionary<string, string> { { "Folder", Folder }, { "Delimiter", ";" } };
                    break;
                case "XML":
                    Type = typeof(XmlDataConnector);
                    Arguments = new Dictionary<string, string> { { "FilePath", Path.Combine(Folder, "data.xml") } };
                    break;
                case "XLS":
                    Type = typeof(XlsDataConnector);
                    Arguments = new Dictionary<string, string> { { "FilePath", Path.Combine(Folder, "data.xls") } };
                    break;
                case "ODBC":
                    Type = typeof(OdbcDataConnector);
                    Arguments = new Dictionary<string, string> { { "ConnectionString", "Driver=SQLite3;Database=" + Path.Combine(Folder, "data.db") } };
                    break;
                case "PostgreSQL":
                    Type = typeof(PostgreSQLDataConnector);
                    Arguments = Server("PG", "5432");
                    break;
                case "MySQL":
                    Type = typeof(MySqlDataConnector);
                    Arguments = Server("MYSQL", "3306");
                    break;
                default:
                    throw new ArgumentException(kind);
            }
        }

        public string Kind { get; }

        public string Folder { get; }

        public Type Type { get; }

        public Dictionary<string, string> Arguments { get; }

        /// <summary>The registered details of the connector, as RegisterConnectors makes them.</summary>
        public DataConnectorDetails Details
        {
            get
            {
                DataConnectorRegistry.Instance.RegisterConnector(Type, new DefaultAssemblyLocalizer());
                return DataConnectorRegistry.Instance.GetDetails(Type);
            }
        }

        /// <summary>A new connector configured from the text parameters.</summary>
        public DataConnector Connector()
        {
            DataConnectorDetails details = Details;
            DataConnector connector = details.DataConnector;
            details.ApplyParameters(connector, Arguments);
            return connector;
        }

        /// <summary>A new table name (or the one given), dropped again by Dispose, the last one first.</summary>
        public string NewTable(string name = null)
        {
            name = name ?? "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
            _tables.Add(name);
            return name;
        }

        // Host, port, database, user and password from PG_HOST... / MYSQL_HOST..., else the .ci/run servers.
        private static Dictionary<string, string> Server(string prefix, string port)
        {
            string Env(string name, string fallback) => Environment.GetEnvironmentVariable(prefix + "_" + name) ?? fallback;
            return new Dictionary<string, string>
            {
                { "Server", Env("HOST", "127.0.0.1") }, { "Port", Env("PORT", port) }, { "Database", Env("DATABASE", "dbtransfer_test") },
                { "User", Env("USER", "dbtransfer") }, { "Password", Env("PASSWORD", "dbtransfer") }
            };
        }

        private DbConnection Open()
        {
            DbConnection connection;
            if (Kind == "PostgreSQL")
                connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder { Host = Arguments["Server"], Port = int.Parse(Arguments["Port"]),
                    Database = Arguments["Database"], Username = Arguments["User"], Password = Arguments["Password"] }.ConnectionString);
            else if (Kind == "MySQL")
                connection = new MySqlConnection(new MySqlConnectionStringBuilder { Server = Arguments["Server"], Port = uint.Parse(Arguments["Port"]),
                    Database = Arguments["Database"], UserID = Arguments["User"], Password = Arguments["Password"] }.ConnectionString);
            else
                connection = new OdbcConnection(Arguments["ConnectionString"]);
            connection.Open();
            return connection;
        }

        /// <summary>Runs statements on the store's database.</summary>
        public void Execute(params string[] statements)
        {
            using (DbConnection connection = Open())
                foreach (string sql in statements)
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
        }

        public void Dispose()
        {
            if (Kind == "PostgreSQL" || Kind == "MySQL")
                Execute(Enumerable.Reverse(_tables).Select(t => "DROP TABLE IF EXISTS " + t).ToArray());
            Directory.Delete(Folder, true);
        }

        // --------------------------
        // ROWS
        // --------------------------

        /// <summary>A table of typed values: a text with what CSV must quote, and a row of nulls.</summary>
        public static TransferTable Sample(string name)
        {
            var table = new TransferTable(name);
            table.Columns.Add(new TransferColumn("id", typeof(int)));
            table.Columns.Add(new TransferColumn("name", typeof(string)));
            table.Columns.Add(new TransferColumn("amount", typeof(decimal)));
            table.Columns.Add(new TransferColumn("day", typeof(DateTime)));
            table.Columns.Add(new TransferColumn("flag", typeof(bool)));
            table.Rows.Add(new TransferRow(new object[] { 1, "Müller; \"Q\"\r\nzwei", 12.5m, new DateTime(2024, 2, 29, 13, 45, 10), true }));
            table.Rows.Add(new TransferRow(new object[] { 2, null, null, null, null }));
            return table;
        }

        /// <summary>A mapping that selects this one table of the store (others may be there).</summary>
        public static TransferMapping Only(string table)
        {
            var mapping = new TransferMapping();
            mapping.ApplyPatternMode(PatternMode.RawSqlMode);
            mapping.ApplyPattern("^" + table + "$");
            return mapping;
        }

        /// <summary>
        /// Asserts that the loaded table holds the expected rows (by id): same column names and
        /// values, each read value converted to the written value's type.
        /// </summary>
        public static void AssertRows(TransferTable expected, TransferTable actual)
        {
            Assert.Equal(expected.Columns.Select(c => c.Name), actual.Columns.Select(c => c.Name));
            List<TransferRow> rows = actual.Rows.OrderBy(r => Convert.ToInt32(r.ItemArray[0], CultureInfo.InvariantCulture)).ToList();
            Assert.Equal(expected.Rows.Count, rows.Count);
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < expected.Columns.Count; c++)
                {
                    object want = expected.Rows[r].ItemArray[c], have = rows[r].ItemArray[c];
                    Assert.True(want == null ? have == null || have is DBNull
                        : Equals(want, Convert.ChangeType(have, want.GetType(), CultureInfo.InvariantCulture)),
                        string.Format("row {0} column {1}: expected {2}, read {3}", r, expected.Columns[c].Name, want, have));
                }
        }
    }
}
