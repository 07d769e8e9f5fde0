/*
 * Reads and writes an XML file through a System.Data.DataSet, which ReadFile loads again on every
 * call and leaves empty while the file is missing. GetDatabaseInfo and ReadTable expose the
 * DataSet's tables and column types, turning DBNull into null on the way in. WriteData applies the
 * mapping's drop, create and delete options table by table, then converts each row to the target
 * column types and adds it. The whole DataSet is written back with its schema only at the end, so
 * an exception before that leaves the file as it was.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Connectors.Default.Xml
{
    /// <summary>
    /// An XML file holding tables of rows: a System.Data.DataSet written with its inline schema
    /// (so column types and nulls come back), a table per transferred table. A file without a
    /// schema is read too (its values as text).
    /// </summary>
    public class XmlDataConnector : FileDataConnector
    {
        /// <summary>The types a column keeps in the file; other values are written as text.</summary>
        private static readonly Type[] StoredTypes =
        {
            typeof(string), typeof(bool), typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset),
            typeof(TimeSpan), typeof(Guid), typeof(byte[])
        };

        public override string DisplayName
        {
            get { return "XML"; }
        }

        /// <summary>The file's tables; none while it does not exist.</summary>
        private DataSet ReadFile()
        {
            // The DataSet's name becomes the root element when written. Auto mode uses an inline
            // schema when the file has one; otherwise it infers the tables, with text columns.
            var data = new DataSet("DbTransferData");
            if (File.Exists(FilePath))
                data.ReadXml(FilePath, XmlReadMode.Auto);
            return data;
        }

        public override DatabaseInfo GetDatabaseInfo()
        {
            var info = new DatabaseInfo();
            // Column types are those of the file's schema, or string where the schema was
            // inferred.
            foreach (DataTable table in ReadFile().Tables)
            {
                var tableInfo = new TableInfo(table.TableName);
                foreach (DataColumn column in table.Columns)
                    tableInfo.Columns.Add(new ColumnInfo(column.ColumnName, column.DataType));
                info.Tables.Add(tableInfo);
            }
            return info;
        }

        protected override TransferTable ReadTable(TableInfo table, TransferMapping mapping)
        {
            // The table is looked up by name in a freshly read DataSet, and its rows are copied
            // out with DBNull turned into null.
            DataTable data = ReadFile().Tables[table.Name];
            var result = new TransferTable(table.Name);
            foreach (DataColumn column in data.Columns)
                result.Columns.Add(new TransferColumn(column.ColumnName, column.DataType) { Settings = table.Column(column.ColumnName) });
            foreach (DataRow row in data.Rows)
            {
                ThrowIfCancelled();
                result.Rows.Add(new TransferRow(row.ItemArray.Select(v => v is DBNull ? null : v).ToArray()));
            }
            return result;
        }

        /// <summary>
        /// Replaces a table of the file when the mapping drops tables, empties it when it deletes
        /// data, else appends to it (values converted to its column types); a missing table is
        /// added only when tables are created. The whole file is written at the end.
        /// </summary>
        public override void WriteData(TransferSet set)
        {
            TransferMappingOptions options = (set.Mapping ?? new TransferMapping()).Options;
            DataSet data = ReadFile();
            foreach (TransferTable table in set.Tables)
            {
                DataTable target = data.Tables[table.Name];
                // With DropTables the existing table is removed and rebuilt from the transfer
                // columns, losing its rows and old columns.
                if (target != null && options.DropTables)
                {
                    data.Tables.Remove(target);
                    target = null;
                }
                if (target == null)
                {
                    if (!options.CreateTables)
                        throw new DataWriteException(string.Format("The file has no table {0}, and tables are not created.", table.Name), table, ConnectorTools.Rows(table), null);
                    target = data.Tables.Add(table.Name);
                    foreach (TransferColumn column in table.Columns)
                    {
                        // Nullable types are unwrapped, so int? is stored as Int32. A column with
                        // no type, or one typed char, which StoredTypes lacks, becomes a string
                        // column.
                        Type type = column.DataType == null ? typeof(string) : Nullable.GetUnderlyingType(column.DataType) ?? column.DataType;
                        DataColumn added = target.Columns.Add(column.Name, StoredTypes.Contains(type) ? type : typeof(string));
                        if (type == typeof(DateTime))
                            added.DateTimeMode = DataSetDateTime.Unspecified; // written as it is, without the machine's offset
                    }
                }
                else if (options.DeleteData)
                    target.Rows.Clear();
                // Without TransferData only the table layout changes, and the file is still
                // rewritten below.
                if (!options.TransferData)
                    continue;

                // Target columns are found by exact name. Any missing one fails the table before
                // its rows are added, and the file is not written.
                var columns = new DataColumn[table.Columns.Count];
                for (int i = 0; i < columns.Length; i++)
                {
                    columns[i] = target.Columns[table.Columns[i].Name];
                    if (columns[i] == null)
                        throw new DataWriteException(string.Format("The table {0} has no column {1}.", table.Name, table.Columns[i].Name), table, ConnectorTools.Rows(table), null);
                }
                foreach (TransferRow row in table.Rows)
                {
                    ThrowIfCancelled();
                    DataRow newRow = target.NewRow();
                    // Each value is converted by ConvertCell to the target column's type, and a
                    // null result is stored as DBNull.Value.
                    for (int i = 0; i < columns.Length; i++)
                        newRow[columns[i]] = ConnectorTools.ConvertCell(table, row, i, columns[i].DataType, new ColumnInfo(columns[i].ColumnName, columns[i].DataType))
                            ?? DBNull.Value;
                    try
                    {
                        // Adding the row checks the table's constraints. A unique or non-null
                        // violation fails with that row, and the file is not written.
                        target.Rows.Add(newRow);
                    }
                    catch (Exception ex) when (ex is ConstraintException || ex is NoNullAllowedException)
                    {
                        throw new DataWriteException(string.Format("Writing table {0} failed: {1}", table.Name, ex.Message), table, ConnectorTools.Rows(table, row), ex);
                    }
                }
            }

            try
            {
                // The folder is created first. WriteXml replaces the file with every table of the
                // DataSet, including ones not in the set, and writes the schema inline so types
                // and nulls survive the next read.
                string folder = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                Directory.CreateDirectory(folder);
                data.WriteXml(FilePath, XmlWriteMode.WriteSchema);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // A save failure is reported against the set's first table, or against a table
                // named after the file when the set is empty.
                TransferTable first = set.Tables.FirstOrDefault() ?? new TransferTable(FilePath);
                throw new DataWriteException(string.Format("Writing {0} failed: {1}", FilePath, ex.Message), first, ConnectorTools.Rows(first), ex);
            }
        }
    }
}
