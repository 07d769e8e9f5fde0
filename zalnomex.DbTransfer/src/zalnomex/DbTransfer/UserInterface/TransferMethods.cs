using System;
using System.Globalization;
using System.Linq;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.UserInterface
{
    /// <summary>
    /// What the constraint conflict window does with a conflicting table and its rows.
    /// </summary>
    public static class TransferMethods
    {
        /// <summary>
        /// The mapping entry of the table written as tableName (matched by target name, then by
        /// source name), or null.
        /// </summary>
        public static TableMapping GetTableSettings(TransferMapping mapping, string tableName)
        {
            return mapping.Tables.FirstOrDefault(t => t.TargetName == tableName) ?? mapping.Table(tableName);
        }

        /// <summary>
        /// The mapping entry of the column written as columnName in that table, or null.
        /// </summary>
        public static ColumnMapping GetColumnSettings(TransferMapping mapping, string tableName, string columnName)
        {
            TableMapping table = GetTableSettings(mapping, tableName);
            return table == null ? null : table.Columns.FirstOrDefault(c => c.TargetName == columnName);
        }

        /// <summary>
        /// Clears the row's value in the referencing column, so the row no longer points to a
        /// missing row. Nothing happens without a column.
        /// </summary>
        public static void ProcessForeignKeyConstraint(TransferTable table, TransferRow row, TransferColumn column)
        {
            if (column != null)
                row.ItemArray[table.Columns.IndexOf(column.Name)] = null;
        }

        /// <summary>
        /// Takes the row that breaks the constraint out of the table.
        /// </summary>
        public static void ProcessUserDefinedConstraint(TransferTable table, TransferRow row)
        {
            table.Rows.Remove(row);
        }
    }

    /// <summary>
    /// Value conversion for the data conversion error window.
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// Converts the row's value of column to the destination column's type and keeps the
        /// result in the row; false when there is no value or it does not convert.
        /// </summary>
        public static bool RetryConversion(ColumnInfo destinationColumn, TransferTable table, TransferRow row, TransferColumn column)
        {
            int index = table.Columns.IndexOf(column.Name);
            object value = row.ItemArray[index];
            if (value == null || destinationColumn.DataType == null)
                return false;
            try
            {
                row.ItemArray[index] = Convert.ChangeType(value, destinationColumn.DataType, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return false;
            }
        }
    }
}
