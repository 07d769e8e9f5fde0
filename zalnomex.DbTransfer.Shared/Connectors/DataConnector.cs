using System;
using System.Collections.Generic;
using System.Linq;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;
using zalnomex.DbTransfer.Shared.Tools.Tasks;

namespace zalnomex.DbTransfer.Shared.Connectors
{
    /// <summary>
    /// Base of every data connector. Parameters are public properties marked with
    /// <see cref="DataConnectorParameterAttribute"/>; a connector needs a public parameterless
    /// constructor that does not connect (the registry creates an instance to read its name).
    /// A concrete connector provides:
    /// <list type="bullet">
    /// <item><see cref="DisplayName"/>: the connector's name shown to the user, e.g. "SQL Server".</item>
    /// <item><see cref="ConnectionName"/>: what the configured connection points at (server/database or file), for history entries.</item>
    /// <item><see cref="GetDatabaseInfo"/>: reads the schema (tables, columns, constraints) of the configured connection.</item>
    /// <item><see cref="ReadTable"/>: reads one source table (columns in the order of its TableInfo, all rows), honouring
    /// the mapping's filter and scripts for this connector (mapping.GetFilter/GetPreScript/GetPostScript(DisplayName, table.Name))
    /// where it supports them. Table and columns keep their source names.</item>
    /// <item><see cref="WriteData"/>: writes a mapped set (set.Mapping.Options: CreateTables, DropTables, DeleteData,
    /// TransferData, UseTransaction, ContinueOnError, BatchSize, CommandTimeout...; the mapping's pre/post scripts for
    /// this connector by target table name), throwing DataWriteException, DataConversionException or
    /// ConstraintConflictException for rows it cannot write.</item>
    /// </list>
    /// Everything else has a generic implementation here that a connector may extend.
    /// </summary>
    public abstract class DataConnector
    {
        public abstract string DisplayName { get; }

        public abstract string ConnectionName { get; }

        public abstract DatabaseInfo GetDatabaseInfo();

        protected abstract TransferTable ReadTable(TableInfo table, TransferMapping mapping);

        public abstract void WriteData(TransferSet set);

        /// <summary>
        /// The task of the step that runs, set by its caller. Once it is cancelled, reading and
        /// writing stop before the next row (ThrowIfCancelled) and what is not committed is rolled back.
        /// </summary>
        public TaskProgress Task { get; set; }

        /// <summary>Throws OperationCanceledException once the task is cancelled.</summary>
        protected void ThrowIfCancelled()
        {
            if (Task != null && Task.Status == TaskStatus.Cancelled)
                throw new OperationCanceledException();
        }

        public virtual bool SupportsSelectStatement
        {
            get { return false; }
        }

        public virtual bool SupportsInsertStatement
        {
            get { return false; }
        }

        public virtual bool SupportsUpdateStatement
        {
            get { return false; }
        }

        /// <summary>The parameters of this connector class (as registered, else read off its properties).</summary>
        protected IList<DataConnectorParameterDetails> Parameters
        {
            get
            {
                DataConnectorDetails details = DataConnectorRegistry.Instance.GetDetails(GetType());
                return details != null ? details.Parameters : DataConnectorDetails.ReadParameters(GetType());
            }
        }

        /// <summary>
        /// Reports each required parameter for that usage (attribute Usage sharing a flag with it)
        /// whose value is null or an empty string. PropertyName is the parameter's (property's) name.
        /// </summary>
        public virtual ValidationResult Validate(DataConnectorUsage usage)
        {
            var result = new ValidationResult();
            foreach (DataConnectorParameterDetails parameter in Parameters)
            {
                if (!parameter.Attribute.IsRequired || (parameter.Attribute.Usage & usage) == 0)
                    continue;
                object value = parameter.Property.GetValue(this, null);
                if (value == null || (value is string && ((string)value).Length == 0))
                    result.Add(parameter.Property.Name, string.Format("{0} is required.", parameter.Name));
            }
            return result;
        }

        public virtual ParameterValue CreateParameterValue(DataConnectorUsage usage, DataConnectorParameterDetails details)
        {
            return new ParameterValue(this, usage, details);
        }

        /// <summary>Reads every table the mapping selects (see ReadTable) into a set that carries the mapping.</summary>
        public virtual TransferSet LoadData(TransferMapping mapping)
        {
            var set = new TransferSet { Mapping = mapping };
            foreach (TableInfo table in GetDatabaseInfo().Tables)
            {
                ThrowIfCancelled();
                if (mapping.IsTableSelected(DisplayName, table.Name))
                    set.Tables.Add(ReadTable(table, mapping));
            }
            return set;
        }

        /// <summary>
        /// Proposes to transfer every table and column of the source under its own name. It is
        /// recommended for review when target tables of those names exist already.
        /// </summary>
        public virtual TransferMappingResult CreateMapping(DataConnector source)
        {
            var mapping = new TransferMapping();
            foreach (TableInfo table in source.GetDatabaseInfo().Tables)
            {
                var tableMapping = new TableMapping(table.Name);
                tableMapping.Columns.AddRange(table.Columns.Select(c => new ColumnMapping(c.Name)));
                mapping.Tables.Add(tableMapping);
            }

            DatabaseInfo destination;
            try
            {
                destination = GetDatabaseInfo();
            }
            catch (Exception)
            {
                // A destination that cannot be read yet (e.g. a file still to be written) has no tables.
                destination = null;
            }
            List<string> existing = destination == null ? new List<string>()
                : mapping.Tables.Where(t => destination.Table(t.TargetName) != null).Select(t => t.TargetName).ToList();
            if (existing.Count == 0)
                return new TransferMappingResult(mapping, false, null);
            return new TransferMappingResult(mapping, true,
                string.Format("These tables exist in the destination already: {0}. Please check the mapping.", string.Join(", ", existing)));
        }

        /// <summary>
        /// Checks a mapping on its own: some table selected, target names present and unique,
        /// and a RawSqlMode pattern that is a valid regular expression.
        /// </summary>
        public virtual ValidationResult ValidateMapping(TransferMapping mapping)
        {
            var result = new ValidationResult();
            if (mapping.PatternMode == PatternMode.RawSqlMode && !string.IsNullOrEmpty(mapping.Pattern))
            {
                try
                {
                    mapping.MatchesPattern("");
                }
                catch (ArgumentException ex)
                {
                    // Nothing else can be checked: the selection depends on the pattern.
                    result.Add("Pattern", ex.Message);
                    return result;
                }
            }

            var comparer = mapping.Options.CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            List<TableMapping> selected = mapping.Tables.Where(t => mapping.IsTableSelected(DisplayName, t.SourceName)).ToList();
            if (mapping.Tables.Count > 0 && selected.Count == 0)
                result.Add("Tables", "No table is selected.");

            foreach (TableMapping table in selected)
            {
                if (string.IsNullOrEmpty(table.TargetName))
                    result.Add(table.SourceName, string.Format("Table {0} has no target name.", table.SourceName));
                foreach (ColumnMapping column in table.Columns.Where(c => c.IsSelected && string.IsNullOrEmpty(c.TargetName)))
                    result.Add(table.SourceName, string.Format("Column {0}.{1} has no target name.", table.SourceName, column.SourceName));
                foreach (string name in Duplicates(table.Columns.Where(c => c.IsSelected).Select(c => c.TargetName), comparer))
                    result.Add(table.SourceName, string.Format("Table {0} has more than one column named {1}.", table.SourceName, name));
            }
            foreach (string name in Duplicates(selected.Select(t => t.TargetName), comparer))
                result.Add("Tables", string.Format("More than one table is written to {0}.", name));
            return result;
        }

        /// <summary>
        /// Checks a planned transfer from source into this connector: every table and column the
        /// mapping selects must exist in the source, target names must be unique, and when
        /// tables are not created every target table must exist here.
        /// </summary>
        public virtual TransferValidationResult Validate(DataConnector source, TransferMapping mapping)
        {
            var result = new TransferValidationResult();
            var comparer = mapping.Options.CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            DatabaseInfo sourceInfo = source.GetDatabaseInfo();

            foreach (TableMapping table in mapping.Tables.Where(t => mapping.IsTableSelected(source.DisplayName, t.SourceName)))
            {
                TableInfo sourceTable = sourceInfo.Table(table.SourceName);
                if (sourceTable == null)
                {
                    result.Add(TransferValidationErrorType.SourceTableMissing,
                        string.Format("The source has no table {0}.", table.SourceName));
                    continue;
                }
                foreach (ColumnMapping column in table.Columns.Where(c => c.IsSelected && sourceTable.Column(c.SourceName) == null))
                    result.Add(TransferValidationErrorType.SourceColumnMissing,
                        string.Format("The source table {0} has no column {1}.", table.SourceName, column.SourceName));
            }

            // The tables and target names as the transfer will write them.
            List<TableInfo> transferred = sourceInfo.Tables.Where(t => mapping.IsTableSelected(source.DisplayName, t.Name)).ToList();
            foreach (string name in Duplicates(transferred.Select(t => mapping.GetTargetTableName(source.DisplayName, DisplayName, t.Name)), comparer))
                result.Add(TransferValidationErrorType.DuplicateTargetName, string.Format("More than one table is written to {0}.", name));
            foreach (TableInfo table in transferred)
            {
                IEnumerable<string> columns = table.Columns.Where(c => mapping.IsColumnSelected(source.DisplayName, table.Name, c.Name))
                    .Select(c => mapping.GetTargetColumnName(source.DisplayName, DisplayName, table.Name, c.Name));
                foreach (string name in Duplicates(columns, comparer))
                    result.Add(TransferValidationErrorType.DuplicateTargetName,
                        string.Format("More than one column of table {0} is written to {1}.", table.Name, name));
            }

            if (!mapping.Options.CreateTables)
            {
                DatabaseInfo destinationInfo = GetDatabaseInfo();
                foreach (TableInfo table in transferred)
                {
                    string target = mapping.GetTargetTableName(source.DisplayName, DisplayName, table.Name);
                    if (destinationInfo.Table(target) == null)
                        result.Add(TransferValidationErrorType.TargetTableMissing,
                            string.Format("The destination has no table {0}, and tables are not created.", target));
                }
            }
            return result;
        }

        private static IEnumerable<string> Duplicates(IEnumerable<string> names, IEqualityComparer<string> comparer)
        {
            return names.Where(n => !string.IsNullOrEmpty(n)).GroupBy(n => n, comparer).Where(g => g.Count() > 1).Select(g => g.Key);
        }
    }
}
