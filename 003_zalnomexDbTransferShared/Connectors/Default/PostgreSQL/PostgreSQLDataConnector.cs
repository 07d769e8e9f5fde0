using System;
using System.Globalization;
using System.Data.Common;
using Npgsql;
using NpgsqlTypes;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Connectors.Default.PostgreSQL
{
    /// <summary>PostgreSQL through Npgsql; the tables of the current schema (the first of the search path).</summary>
    public class PostgreSQLDataConnector : AdoNetDataConnector
    {
        public PostgreSQLDataConnector()
        {
            Port = "5432";
        }

        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 1, IsRequired = true)]
        public string Server { get; set; }

        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 2)]
        public string Port { get; set; }

        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 3, IsRequired = true)]
        public string Database { get; set; }

        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 4, IsRequired = true)]
        public string User { get; set; }

        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 5)]
        public string Password { get; set; }

        public override string DisplayName
        {
            get { return "PostgreSQL"; }
        }

        public override string ConnectionName
        {
            get { return Server + ":" + Port + "/" + Database; }
        }

        protected override DbConnection CreateConnection()
        {
            var builder = new NpgsqlConnectionStringBuilder { Host = Server, Port = int.Parse(Port, CultureInfo.InvariantCulture), Database = Database, Username = User, Password = Password, IncludeErrorDetail = true };
            return new NpgsqlConnection(builder.ConnectionString);
        }

        protected override string[] TypeNames
        {
            get { return new[] { "boolean", "smallint", "integer", "bigint", "numeric", "real", "double precision", "timestamp", "uuid", "bytea", "text" }; }
        }

        protected override string TablesSql
        {
            get { return "SELECT table_name FROM information_schema.tables WHERE table_type = 'BASE TABLE' AND table_schema = current_schema() ORDER BY table_name"; }
        }

        protected override string ForeignKeysSql
        {
            get
            {
                return "SELECT con.conname, cl.relname, a.attname, rcl.relname, ra.attname"
                    + " FROM pg_constraint con JOIN pg_class cl ON cl.oid = con.conrelid JOIN pg_class rcl ON rcl.oid = con.confrelid"
                    + " CROSS JOIN LATERAL unnest(con.conkey, con.confkey) WITH ORDINALITY AS k(col, rcol, n)"
                    + " JOIN pg_attribute a ON a.attrelid = con.conrelid AND a.attnum = k.col"
                    + " JOIN pg_attribute ra ON ra.attrelid = con.confrelid AND ra.attnum = k.rcol"
                    + " WHERE con.contype = 'f' AND cl.relnamespace = current_schema()::regnamespace ORDER BY con.conname, k.n";
            }
        }

        /// <summary>The first and last DateTime go as text, so that they are stored as the dates they are (Npgsql sends them as -infinity and infinity).</summary>
        protected override DbParameter CreateParameter(DbCommand command, int index, object value, ColumnInfo column)
        {
            DbParameter parameter = base.CreateParameter(command, index, value, column);
            if (value is DateTime && ((DateTime)value == DateTime.MinValue || (DateTime)value == DateTime.MaxValue))
            {
                ((NpgsqlParameter)parameter).NpgsqlDbType = NpgsqlDbType.Unknown;
                parameter.Value = ConnectorTools.ConvertValue(value, typeof(string));
            }
            return parameter;
        }

        protected override string ConstraintName(DbException ex)
        {
            var postgresException = ex as PostgresException;
            return postgresException != null && postgresException.ConstraintName != null ? postgresException.ConstraintName : base.ConstraintName(ex);
        }

        protected override FailureKind Classify(DbException ex)
        {
            var postgresException = ex as PostgresException;
            string state = postgresException == null ? "" : postgresException.SqlState;
            switch (state)
            {
                case PostgresErrorCodes.UniqueViolation:
                    return FailureKind.Unique;
                case PostgresErrorCodes.ForeignKeyViolation:
                    return FailureKind.ForeignKey;
                case PostgresErrorCodes.CheckViolation:
                    return FailureKind.Check;
                default:
                    // Class 22: data exception (invalid text, out of range, too long...).
                    return state.StartsWith("22") ? FailureKind.Conversion : FailureKind.Write;
            }
        }
    }
}
