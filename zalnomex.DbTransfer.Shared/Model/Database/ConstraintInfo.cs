using System.Collections.Generic;

namespace zalnomex.DbTransfer.Shared.Model.Database
{
    public enum ConstraintType
    {
        PrimaryKey,
        Unique,
        ForeignKey,
        Check
    }

    /// <summary>
    /// A constraint on Table over Columns. PrimaryKey and Unique constraints are this type
    /// itself; ForeignKey and Check ones are the subclasses below.
    /// </summary>
    public class ConstraintInfo
    {
        public ConstraintInfo(string name, ConstraintType constraintType, TableInfo table)
        {
            Name = name;
            ConstraintType = constraintType;
            Table = table;
            Columns = new List<ColumnInfo>();
        }

        public string Name { get; set; }

        public ConstraintType ConstraintType { get; }

        public TableInfo Table { get; set; }

        public List<ColumnInfo> Columns { get; }
    }

    public class ForeignKeyConstraintInfo : ConstraintInfo
    {
        public ForeignKeyConstraintInfo(string name, TableInfo table, TableInfo referenceTable)
            : base(name, ConstraintType.ForeignKey, table)
        {
            ReferenceTable = referenceTable;
            ReferenceColumns = new List<ColumnInfo>();
        }

        public TableInfo ReferenceTable { get; set; }

        /// <summary>The referenced columns, in the order of Columns.</summary>
        public List<ColumnInfo> ReferenceColumns { get; }
    }

    public class CheckConstraintInfo : ConstraintInfo
    {
        public CheckConstraintInfo(string name, TableInfo table, string expression)
            : base(name, ConstraintType.Check, table)
        {
            Expression = expression;
        }

        public string Expression { get; set; }
    }
}
