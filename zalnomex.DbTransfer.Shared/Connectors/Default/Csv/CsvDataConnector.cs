using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Connectors.Default.Csv
{
    /// <summary>
    /// A folder of CSV files, a file a table ("name.csv" is table "name"): a header line with
    /// the column names, then a line a row. Fields holding the delimiter, a quote or a line
    /// break are quoted ("" inside quotes is a quote). An empty field is null, a quoted empty
    /// field ("") an empty text. Values are text; written values are in the invariant culture.
    /// Files are written in UTF-8.
    /// </summary>
    public class CsvDataConnector : DataConnector
    {
        public CsvDataConnector()
        {
            Delimiter = ",";
        }

        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 1, IsRequired = true)]
        public string Folder { get; set; }

        /// <summary>The field separator: one character, or "\t" (or "tab") for a tab.</summary>
        [DataConnectorParameter(ConnectorTools.AnyUsage, DataConnectorParameterType.String, Order = 2, IsRequired = true)]
        public string Delimiter { get; set; }

        public override string DisplayName
        {
            get { return "CSV"; }
        }

        public override string ConnectionName
        {
            get { return Folder; }
        }

        private char Separator
        {
            get { return Delimiter == "\\t" || string.Equals(Delimiter, "tab", StringComparison.OrdinalIgnoreCase) ? '\t' : Delimiter[0]; }
        }

        public override ValidationResult Validate(DataConnectorUsage usage)
        {
            ValidationResult result = base.Validate(usage);
            if (!string.IsNullOrEmpty(Delimiter) && Delimiter.Length != 1 && Delimiter != "\\t" && !string.Equals(Delimiter, "tab", StringComparison.OrdinalIgnoreCase))
                result.Add("Delimiter", "The delimiter must be one character.");
            if (usage == DataConnectorUsage.Source && !string.IsNullOrEmpty(Folder) && !Directory.Exists(Folder))
                result.Add("Folder", string.Format("The folder {0} does not exist.", Folder));
            return result;
        }

        private string FileOf(string table)
        {
            return Path.Combine(Folder, table + ".csv");
        }

        /// <summary>The files of the folder (none while it does not exist); the columns are the header's, as text.</summary>
        public override DatabaseInfo GetDatabaseInfo()
        {
            var info = new DatabaseInfo();
            if (!Directory.Exists(Folder))
                return info;
            foreach (string file in Directory.GetFiles(Folder, "*.csv").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                var table = new TableInfo(Path.GetFileNameWithoutExtension(file));
                using (var reader = new StreamReader(file, Encoding.UTF8, true))
                {
                    string[] header = ReadRecord(reader);
                    if (header != null)
                        table.Columns.AddRange(header.Select(n => new ColumnInfo(n ?? "", typeof(string))));
                }
                info.Tables.Add(table);
            }
            return info;
        }

        public override TransferSet LoadData(TransferMapping mapping)
        {
            if (!Directory.Exists(Folder))
                throw new DirectoryNotFoundException(string.Format("The folder {0} does not exist.", Folder));
            return base.LoadData(mapping);
        }

        protected override TransferTable ReadTable(TableInfo table, TransferMapping mapping)
        {
            var result = new TransferTable(table.Name) { FullName = FileOf(table.Name) };
            using (var reader = new StreamReader(FileOf(table.Name), Encoding.UTF8, true))
            {
                string[] header = ReadRecord(reader);
                if (header == null)
                    return result;
                foreach (string name in header)
                    result.Columns.Add(new TransferColumn(name ?? "", typeof(string)) { Settings = table.Column(name ?? "") });
                string[] record;
                while ((record = ReadRecord(reader)) != null)
                {
                    ThrowIfCancelled();
                    if (record.Length == 1 && record[0] == null)
                        continue; // an empty line is no row
                    var values = new object[header.Length];
                    Array.Copy(record, values, Math.Min(record.Length, values.Length));
                    result.Rows.Add(new TransferRow(values));
                }
            }
            return result;
        }

        /// <summary>
        /// Writes each table to its file: replaced when it does not exist or the mapping drops
        /// tables or deletes data, else the rows are appended under the columns of the same
        /// names (the header stays). A file that does not exist is written only when tables are created.
        /// </summary>
        public override void WriteData(TransferSet set)
        {
            TransferMappingOptions options = (set.Mapping ?? new TransferMapping()).Options;
            Directory.CreateDirectory(Folder);
            foreach (TransferTable table in set.Tables)
            {
                string file = FileOf(table.Name);
                bool exists = File.Exists(file);
                if (!exists && !options.CreateTables)
                    throw new DataWriteException(string.Format("The file {0} does not exist, and tables are not created.", file), table, ConnectorTools.Rows(table), null);
                TransferRow current = null;
                try
                {
                    // Appended rows follow the file's header: each value goes under the field of its column's name.
                    string[] header = null;
                    if (exists && !options.DropTables && !options.DeleteData)
                        using (var reader = new StreamReader(file, Encoding.UTF8, true))
                            header = ReadRecord(reader);
                    bool append = header != null;
                    header = header ?? table.Columns.Select(c => c.Name).ToArray();
                    int[] positions = table.Columns.Select((c, i) => append ? Array.FindIndex(header, n => string.Equals(n, c.Name, StringComparison.OrdinalIgnoreCase)) : i).ToArray();
                    if (positions.Contains(-1))
                        throw new DataWriteException(string.Format("The file {0} has no column {1}.", file, table.Columns[Array.IndexOf(positions, -1)].Name), table, ConnectorTools.Rows(table), null);

                    using (var writer = new StreamWriter(file, append, new UTF8Encoding(!append)))
                    {
                        if (!append)
                            WriteRecord(writer, header);
                        if (!options.TransferData)
                            continue;
                        foreach (TransferRow row in table.Rows)
                        {
                            ThrowIfCancelled();
                            current = row;
                            var fields = new string[header.Length];
                            for (int i = 0; i < positions.Length; i++)
                                fields[positions[i]] = (string)ConnectorTools.ConvertCell(table, row, i, typeof(string), null);
                            WriteRecord(writer, fields);
                        }
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    throw new DataWriteException(string.Format("Writing {0} failed: {1}", file, ex.Message), table,
                        current == null ? ConnectorTools.Rows(table) : ConnectorTools.Rows(table, current), ex);
                }
            }
        }

        private void WriteRecord(TextWriter writer, string[] fields)
        {
            char separator = Separator;
            writer.Write(string.Join(separator.ToString(), fields.Select(f =>
                f == null ? "" : f.Length == 0 || f.IndexOfAny(new[] { separator, '"', '\r', '\n' }) >= 0 ? "\"" + f.Replace("\"", "\"\"") + "\"" : f)));
            writer.Write("\r\n");
        }

        /// <summary>The fields of the next record (an unquoted empty field is null), or null at the end.</summary>
        private string[] ReadRecord(TextReader reader)
        {
            if (reader.Peek() < 0)
                return null;
            char separator = Separator;
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, wasQuoted = false;
            while (true)
            {
                int c = reader.Read();
                if (quoted)
                {
                    if (c < 0)
                        break;
                    if (c == '"')
                    {
                        if (reader.Peek() == '"')
                            field.Append((char)reader.Read());
                        else
                            quoted = false;
                    }
                    else
                        field.Append((char)c);
                    continue;
                }
                if (c == '"' && field.Length == 0 && !wasQuoted)
                {
                    quoted = wasQuoted = true;
                    continue;
                }
                if (c < 0 || c == separator || c == '\n' || c == '\r')
                {
                    fields.Add(field.Length == 0 && !wasQuoted ? null : field.ToString());
                    field.Clear();
                    wasQuoted = false;
                    if (c == separator)
                        continue;
                    if (c == '\r' && reader.Peek() == '\n')
                        reader.Read();
                    break;
                }
                field.Append((char)c);
            }
            if (quoted || field.Length > 0 || wasQuoted)
                fields.Add(field.ToString());
            return fields.ToArray();
        }
    }
}
