using System;
using System.Collections.Generic;
using System.Linq;

namespace zalnomex.DbTransfer.Shared.Model.Database
{
    /// <summary>The schema a connector reads: its tables with their columns and constraints.</summary>
    public class DatabaseInfo
    {
        public DatabaseInfo()
        {
            Tables = new List<TableInfo>();
        }

        public List<TableInfo> Tables { get; }

        /// <summary>The table of that name (exact match first, then ignoring case), or null.</summary>
        public TableInfo Table(string name)
        {
            return Tables.FirstOrDefault(t => t.Name == name)
                ?? Tables.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class TableInfo
    {
        public TableInfo(string name)
        {
            Name = name;
            Columns = new List<ColumnInfo>();
            Constraints = new List<ConstraintInfo>();
        }

        public string Name { get; set; }

        public List<ColumnInfo> Columns { get; }

        public List<ConstraintInfo> Constraints { get; }

        /// <summary>The column of that name (exact match first, then ignoring case), or null.</summary>
        public ColumnInfo Column(string name)
        {
            return Columns.FirstOrDefault(c => c.Name == name)
                ?? Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class ColumnInfo
    {
        public ColumnInfo(string name, Type dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; set; }

        /// <summary>The .NET type the connector reads the column's values as.</summary>
        public Type DataType { get; set; }

        /// <summary>The type as the data source names it (e.g. "varchar(50)"), if known.</summary>
        public string TypeName { get; set; }
    }
}
