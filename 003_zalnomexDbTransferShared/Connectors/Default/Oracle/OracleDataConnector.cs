using System.Data.Common;
using System.Data.OracleClient;
using zalnomex.DbTransfer.Shared.Connectors;

namespace zalnomex.DbTransfer.Connectors.Default.Oracle
{
    /// <summary>Oracle through System.Data.OracleClient; the tables of the user's schema.</summary>
    public class OracleDataConnector : AdoNetDataConnector
    {
        /// <summary>A TNS name or host[:port]/service.</summary>
        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 1, IsRequired = true)]
        public string DataSource { get; set; }

        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 2, IsRequired = true)]
        public string User { get; set; }

        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 3)]
        public string Password { get; set; }

        public override string DisplayName
        {
            get { return "Oracle"; }
        }

        public override string ConnectionName
        {
            get { return User + "@" + DataSource; }
        }

        protected override DbConnection CreateConnection()
        {
            var builder = new OracleConnectionStringBuilder { DataSource = DataSource, UserID = User, Password = Password ?? "" };
            return new OracleConnection(builder.ConnectionString);
        }

        protected override bool TransactionalDdl
        {
            get { return false; }
        }

        protected override string[] TypeNames
        {
            get { return new[] { "NUMBER(1)", "NUMBER(5)", "NUMBER(10)", "NUMBER(19)", "NUMBER", "FLOAT(63)", "FLOAT(126)", "TIMESTAMP", "RAW(16)", "BLOB", "NCLOB" }; }
        }

        protected override string TablesSql
        {
            get { return "SELECT TABLE_NAME FROM USER_TABLES ORDER BY TABLE_NAME"; }
        }

        protected override string ForeignKeysSql
        {
            get
            {
                return "SELECT c.CONSTRAINT_NAME, c.TABLE_NAME, cc.COLUMN_NAME, rc.TABLE_NAME, rcc.COLUMN_NAME"
                    + " FROM USER_CONSTRAINTS c JOIN USER_CONS_COLUMNS cc ON cc.CONSTRAINT_NAME = c.CONSTRAINT_NAME"
                    + " JOIN USER_CONSTRAINTS rc ON rc.CONSTRAINT_NAME = c.R_CONSTRAINT_NAME"
                    + " JOIN USER_CONS_COLUMNS rcc ON rcc.CONSTRAINT_NAME = rc.CONSTRAINT_NAME AND rcc.POSITION = cc.POSITION"
                    + " WHERE c.CONSTRAINT_TYPE = 'R' ORDER BY c.CONSTRAINT_NAME, cc.POSITION";
            }
        }

        protected override string ParameterPlaceholder(int index)
        {
            return ":p" + index;
        }

        protected override FailureKind Classify(DbException ex)
        {
            var oracleException = ex as OracleException;
            switch (oracleException == null ? 0 : oracleException.Code)
            {
                case 1: // ORA-00001 unique constraint
                    return FailureKind.Unique;
                case 2291: case 2292:
                    return FailureKind.ForeignKey;
                case 2290:
                    return FailureKind.Check;
                case 1426: case 1438: case 1722: case 1830: case 1840: case 1841: case 1843: case 1847: case 1858: case 1861: case 12899:
                    return FailureKind.Conversion;
                default:
                    return FailureKind.Write;
            }
        }
    }
}
