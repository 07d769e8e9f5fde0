using System.IO;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;

namespace zalnomex.DbTransfer.Connectors.Default
{
    /// <summary>
    /// Base of the connectors that keep all their tables in one file (XML, Excel): the file path
    /// is the parameter and the connection name, and a source file must exist (the SQLite
    /// connector checks its file the same way).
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
            CheckSourceFile(result, usage, FilePath);
            return result;
        }

        public override TransferSet LoadData(TransferMapping mapping)
        {
            RequireFile(FilePath);
            return base.LoadData(mapping);
        }

        internal static void CheckSourceFile(ValidationResult result, DataConnectorUsage usage, string path)
        {
            if (usage == DataConnectorUsage.Source && !string.IsNullOrEmpty(path) && !File.Exists(path))
                result.Add("FilePath", string.Format("The file {0} does not exist.", path));
        }

        internal static void RequireFile(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException(string.Format("The file {0} does not exist.", path), path);
        }
    }
}
