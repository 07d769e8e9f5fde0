using System;
using System.Collections.Generic;
using System.Linq;

namespace zalnomex.DbTransfer.Shared.Model.Database
{
    /// <summary>The schema a connector reads: its tables with their columns, constraints and indexes.</summary>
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
            Indexes = new List<IndexInfo>();
        }

        public string Name { get; set; }

        public List<ColumnInfo> Columns { get; }

        /// <summary>The primary key, unique constraints and foreign keys.</summary>
        public List<ConstraintInfo> Constraints { get; }

        /// <summary>The indexes that are no primary key or unique constraint.</summary>
        public List<IndexInfo> Indexes { get; }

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

        /// <summary>The default as the data source writes it (e.g. "5", "'text'::character varying"), if any.</summary>
        public string DefaultValue { get; set; }

        /// <summary>Whether the data source fills in the column's values itself (identity, auto-increment).</summary>
        public bool IsIdentity { get; set; }

        /// <summary>The length the data source declares for the column (e.g. 50 for "varchar(50)"), if any.</summary>
        public int? Length { get; set; }
    }

    public class IndexInfo
    {
        public IndexInfo(string name, bool isUnique)
        {
            Name = name;
            IsUnique = isUnique;
            Columns = new List<ColumnInfo>();
        }

        public string Name { get; set; }

        public bool IsUnique { get; set; }

        public List<ColumnInfo> Columns { get; }
    }
}
