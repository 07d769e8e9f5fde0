using System;
using System.Globalization;
using System.Linq;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Connectors.Default
{
    /// <summary>What the database and file connectors share: value conversion and the parts of a write failure.</summary>
    internal static class ConnectorTools
    {
        /// <summary>The usage of every connector parameter: reading, writing and the command line.</summary>
        public const DataConnectorUsage AnyUsage = DataConnectorUsage.Source | DataConnectorUsage.Destination | DataConnectorUsage.DbTransferLight;

        /// <summary>
        /// The value as the type (null and DBNull give null; object or no type keeps it). Text is
        /// read and written in the invariant culture; throws FormatException, InvalidCastException or
        /// OverflowException for a value that does not fit.
        /// </summary>
        public static object ConvertValue(object value, Type type)
        {
            if (value == null || value is DBNull)
                return null;
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            if (type == null || type == typeof(object) || type.IsInstanceOfType(value))
                return value;

            if (type == typeof(string))
            {
                if (value is byte[])
                    return Convert.ToBase64String((byte[])value);
                if (value is DateTime)
                    return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture).TrimEnd('.', ' ');
                if (value is DateTimeOffset)
                    return ((DateTimeOffset)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture);
                if (value is double || value is float)
                    return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture); // every digit, so the text reads back equal
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            var text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (type == typeof(Guid))
                    return Guid.Parse(text);
                if (type == typeof(byte[]))
                    return Convert.FromBase64String(text);
                if (type == typeof(TimeSpan))
                    return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                if (type == typeof(DateTimeOffset))
                    return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
                if (type == typeof(DateTime))
                    return DateTime.Parse(text, CultureInfo.InvariantCulture);
                if (type == typeof(bool) && (text == "0" || text == "1"))
                    return text == "1";
                if (type.IsEnum)
                    return Enum.Parse(type, text, true);
            }
            if (type == typeof(Guid) && value is byte[])
                return new Guid((byte[])value);
            if (type == typeof(byte[]) && value is Guid)
                return ((Guid)value).ToByteArray();
            if (type == typeof(DateTime) && value is DateTimeOffset)
                return ((DateTimeOffset)value).DateTime;
            if (type == typeof(DateTimeOffset) && value is DateTime)
                return new DateTimeOffset((DateTime)value);
            if (type == typeof(TimeSpan) && value is DateTime)
                return ((DateTime)value).TimeOfDay;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static bool IsConversionError(Exception ex)
        {
            return ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException;
        }

        /// <summary>A copy of the table's columns holding the given rows.</summary>
        public static TransferTable Rows(TransferTable table, params TransferRow[] rows)
        {
            var copy = new TransferTable(table.Name) { FullName = table.FullName, TargetInsertSql = table.TargetInsertSql };
            foreach (TransferColumn column in table.Columns)
                copy.Columns.Add(new TransferColumn(column.Name, column.DataType) { Settings = column.Settings });
            copy.Rows.AddRange(rows);
            return copy;
        }

        /// <summary>The value of column index converted to the type, or a DataConversionException naming the row.</summary>
        public static object ConvertCell(TransferTable table, TransferRow row, int index, Type type, ColumnInfo destination)
        {
            object value = row.ItemArray[index];
            try
            {
                return ConvertValue(value, type);
            }
            catch (Exception ex) when (IsConversionError(ex))
            {
                throw ConversionFailure(table, row, index, destination, ex);
            }
        }

        public static DataConversionException ConversionFailure(TransferTable table, TransferRow row, int index, ColumnInfo destination, Exception ex)
        {
            TransferColumn column = index < 0 ? null : table.Columns[index];
            object value = index < 0 ? null : row.ItemArray[index];
            string message = column == null
                ? string.Format("A value of table {0} cannot be written: {1}", table.Name, ex.Message)
                : string.Format("The value \"{0}\" of column {1}.{2} cannot be converted to {3}: {4}", value, table.Name, column.Name,
                    destination == null ? "the destination's type" : destination.TypeName ?? (destination.DataType == null ? "?" : destination.DataType.Name), ex.Message);
            return new DataConversionException(message, Rows(table, row), column == null ? null : column.Name,
                value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture), value == null ? null : value.GetType(),
                column == null ? null : column.Settings as ColumnInfo ?? new ColumnInfo(column.Name, column.DataType), destination, ex);
        }

        /// <summary>The source table name that the mapping writes to this target table (the target name when none does).</summary>
        public static string SourceTableName(TransferMapping mapping, string targetName)
        {
            StringComparison comparison = mapping.Options.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            TableMapping table = mapping.Tables.FirstOrDefault(t => string.Equals(t.TargetName, targetName, comparison));
            return table == null ? targetName : table.SourceName;
        }
    }
}
