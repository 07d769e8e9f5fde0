using System.IO;
using zalnomex.DbTransfer.Shared.Connectors;

namespace zalnomex.DbTransfer.Connectors.Default
{
    /// <summary>
    /// Base of the connectors that keep all their tables in one file (XML, Excel): the file path
    /// is the parameter and the connection name, and a source file must exist.
    /// </summary>
    public abstract class FileDataConnector : DataConnector
    {
        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 1, IsRequired = true)]
        public string FilePath { get; set; }

        public override string ConnectionName
        {
            get { return FilePath; }
        }

        public override ValidationResult Validate(DataConnectorUsage usage)
        {
            ValidationResult result = base.Validate(usage);
            if (usage == DataConnectorUsage.Source && !string.IsNullOrEmpty(FilePath) && !File.Exists(FilePath))
                result.Add("FilePath", string.Format("The file {0} does not exist.", FilePath));
            return result;
        }
    }
}
