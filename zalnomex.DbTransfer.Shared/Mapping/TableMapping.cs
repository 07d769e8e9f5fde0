using System.Collections.Generic;

namespace zalnomex.DbTransfer.Shared.Mapping
{
    /// <summary>
    /// How one source table transfers: whether it is selected, its target name, its columns, and
    /// scripts and a filter per connector (keyed by the connector's display name: the source's
    /// run when reading, the destination's when writing).
    /// </summary>
    public class TableMapping
    {
        public TableMapping(string sourceName)
        {
            SourceName = sourceName;
            TargetName = sourceName;
            IsSelected = true;
            Columns = new List<ColumnMapping>();
            Scripts = new Dictionary<string, TableScripts>();
        }

        public string SourceName { get; set; }

        public string TargetName { get; set; }

        public bool IsSelected { get; set; }

        public List<ColumnMapping> Columns { get; }

        public Dictionary<string, TableScripts> Scripts { get; }

        public void SetScripts(string connectorName, string preScript, string postScript, string filter)
        {
            Scripts[connectorName] = new TableScripts { PreScript = preScript, PostScript = postScript, Filter = filter };
        }
    }

    public class TableScripts
    {
        /// <summary>SQL run before the table is read or written.</summary>
        public string PreScript { get; set; }

        /// <summary>SQL run after the table is read or written.</summary>
        public string PostScript { get; set; }

        /// <summary>A condition (SQL WHERE clause without WHERE) on the rows read.</summary>
        public string Filter { get; set; }
    }

    public class ColumnMapping
    {
        public ColumnMapping(string sourceName)
        {
            SourceName = sourceName;
            TargetName = sourceName;
            IsSelected = true;
        }

        public string SourceName { get; set; }

        public string TargetName { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>The value written where the source value is null; null for none.</summary>
        public string DefaultValue { get; set; }
    }
}
