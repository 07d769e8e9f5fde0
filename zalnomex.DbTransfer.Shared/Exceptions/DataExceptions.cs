using System;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Shared.Exceptions
{
    /// <summary>
    /// A value of column ColumnName could not be converted to the destination's type. RowsInError
    /// holds the table's columns and the rows that failed.
    /// </summary>
    public class DataConversionException : Exception
    {
        public DataConversionException(string message, TransferTable rowsInError, string columnName, string sourceValue,
            Type sourceType, ColumnInfo sourceTableDefinition, ColumnInfo destinationTableDefinition, Exception innerException)
            : base(message, innerException)
        {
            RowsInError = rowsInError;
            ColumnName = columnName;
            SourceValue = sourceValue;
            SourceType = sourceType;
            SourceTableDefinition = sourceTableDefinition;
            DestinationTableDefinition = destinationTableDefinition;
        }

        public TransferTable RowsInError { get; }

        public string ColumnName { get; }

        public string SourceValue { get; }

        public Type SourceType { get; }

        /// <summary>The source column's definition.</summary>
        public ColumnInfo SourceTableDefinition { get; }

        /// <summary>The destination column's definition; null when unknown.</summary>
        public ColumnInfo DestinationTableDefinition { get; }
    }

    /// <summary>
    /// Writing to the destination failed. Table is the table being written; FailingData holds its
    /// columns and the rows of the batch that failed.
    /// </summary>
    public class DataWriteException : Exception
    {
        public DataWriteException(string message, TransferTable table, TransferTable failingData, Exception innerException)
            : base(message, innerException)
        {
            Table = table;
            FailingData = failingData;
        }

        public TransferTable Table { get; }

        public TransferTable FailingData { get; }
    }
}
