/*
 * Reads and writes an .xls workbook through NPOI, treating each sheet as a table whose first row
 * holds the column names. ReadWorkbook loads the file again on every call, and ReadSheet turns one
 * sheet into a TransferTable. ReadSheet infers each column's type from the runtime types of its
 * cell values, and GetDatabaseInfo, ReadTable and WriteData (for matching existing headers) all go
 * through it. WriteData changes the loaded workbook in memory, one table at a time, and saves the
 * file only after every table is done, so an exception partway leaves the file as it was.
 * CellValue and WriteCell convert single cells between NPOI and .NET values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using zalnomex.DbTransfer.Shared.Connectors;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Mapping;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;

namespace zalnomex.DbTransfer.Connectors.Default.Xls
{
    /// <summary>
    /// An Excel 97-2003 workbook (.xls, through NPOI): a sheet a table, its first row the column
    /// names. A column's type is that of its cells (number: Double, date: DateTime, Boolean)
    /// when they all agree, else text. A date before 1900, which Excel cannot hold, is written as text.
    /// </summary>
    public class XlsDataConnector : FileDataConnector
    {
        public override string DisplayName
        {
            get { return "Excel"; }
        }

        /// <summary>The workbook of the file; an empty one while it does not exist.</summary>
        private HSSFWorkbook ReadWorkbook()
        {
            // A missing file gives an empty workbook, so GetDatabaseInfo reports no tables and
            // WriteData starts from nothing. The stream is read-only, shared for reading, and
            // closed as soon as the workbook has been parsed from it.
            if (!File.Exists(FilePath))
                return new HSSFWorkbook();
            using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                return new HSSFWorkbook(stream);
        }

        public override DatabaseInfo GetDatabaseInfo()
        {
            var info = new DatabaseInfo();
            // Each sheet is read in full, rows included, only to learn its column names and
            // inferred types.
            HSSFWorkbook workbook = ReadWorkbook();
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                TransferTable sheet = ReadSheet(workbook.GetSheetAt(i));
                var table = new TableInfo(sheet.Name);
                table.Columns.AddRange(sheet.Columns.Select(c => new ColumnInfo(c.Name, c.DataType)));
                info.Tables.Add(table);
            }
            return info;
        }

        protected override TransferTable ReadTable(TableInfo table, TransferMapping mapping)
        {
            // The workbook is read again here, so the table reflects the file at this call. Each
            // column's Settings come from the given TableInfo, looked up by the column's name.
            TransferTable result = ReadSheet(ReadWorkbook().GetSheet(table.Name));
            foreach (TransferColumn column in result.Columns)
                column.Settings = table.Column(column.Name);
            return result;
        }

        private static TransferTable ReadSheet(ISheet sheet)
        {
            var result = new TransferTable(sheet.SheetName);
            // The header is the sheet's first physical row, which need not be row 0. A sheet
            // without it gives a table with no columns and no rows.
            IRow header = sheet.GetRow(sheet.FirstRowNum);
            if (header == null)
                return result;
            // LastCellNum is one past the last cell index and -1 for a row without cells, hence
            // the clamp at 0; a header filling A to C gives 3 columns. A blank header cell gives
            // an empty name.
            int count = Math.Max((int)header.LastCellNum, 0);
            for (int c = 0; c < count; c++)
                result.Columns.Add(new TransferColumn((string)ConnectorTools.ConvertValue(CellValue(header.GetCell(c)), typeof(string)) ?? "", null));

            // Every row below the header becomes a row of exactly count values. A row missing from
            // the sheet gives all nulls, and cells beyond the header's width are ignored.
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                var values = new object[count];
                for (int c = 0; row != null && c < count; c++)
                    values[c] = CellValue(row.GetCell(c));
                result.Rows.Add(new TransferRow(values));
            }

            // Nulls are ignored. If all remaining values share one runtime type, that is the
            // column's type; otherwise the column is string. Only a mixed column has its values
            // converted, e.g. 1.0 (Double) beside "n/a" (String) makes the column string and 1.0
            // becomes text. An all-empty column is string with its nulls kept.
            for (int c = 0; c < count; c++)
            {
                List<Type> types = result.Rows.Select(r => r.ItemArray[c]).Where(v => v != null).Select(v => v.GetType()).Distinct().ToList();
                result.Columns[c].DataType = types.Count == 1 ? types[0] : typeof(string);
                if (types.Count > 1)
                    foreach (TransferRow row in result.Rows)
                        row.ItemArray[c] = ConnectorTools.ConvertValue(row.ItemArray[c], typeof(string));
            }
            return result;
        }

        private static object CellValue(ICell cell)
        {
            if (cell == null)
                return null;
            // A formula cell is read through its cached result, the value last computed in the
            // workbook; nothing is re-evaluated here.
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    // Numbers in a date format come back as DateTime, other numbers as Double.
                    // Blank and error cells reach the default case and read as null.
                    return DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes each table to its sheet: replaced when the mapping drops tables, emptied (the
        /// header kept) when it deletes data, else the rows are appended under the columns of
        /// the same names. A missing sheet is added only when tables are created. The workbook
        /// is saved at the end.
        /// </summary>
        public override void WriteData(TransferSet set)
        {
            // A set without a mapping is written with the default options of a new
            // TransferMapping.
            TransferMappingOptions options = (set.Mapping ?? new TransferMapping()).Options;
            HSSFWorkbook workbook = ReadWorkbook();
            // One date style is created per call and shared by every date cell written.
            ICellStyle dateStyle = workbook.CreateCellStyle();
            dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm:ss");

            foreach (TransferTable table in set.Tables)
            {
                // current holds the row being written so that a failure is reported against it; it
                // stays null while the sheet and its header are prepared.
                TransferRow current = null;
                try
                {
                    ISheet sheet = workbook.GetSheet(table.Name);
                    // With DropTables an existing sheet is removed and then rebuilt below as a
                    // missing one, losing its old columns and rows.
                    if (sheet != null && options.DropTables)
                    {
                        workbook.RemoveSheetAt(workbook.GetSheetIndex(sheet));
                        sheet = null;
                    }
                    // positions[i] is the sheet column that transfer column i is written into.
                    var positions = new int[table.Columns.Count];
                    if (sheet == null)
                    {
                        if (!options.CreateTables)
                            throw new DataWriteException(string.Format("The workbook has no sheet {0}, and tables are not created.", table.Name), table, ConnectorTools.Rows(table), null);
                        sheet = workbook.CreateSheet(table.Name);
                        // A new sheet gets its header in row 0 in transfer order, so position i is
                        // simply i.
                        IRow header = sheet.CreateRow(0);
                        for (int i = 0; i < positions.Length; i++)
                        {
                            header.CreateCell(i).SetCellValue(table.Columns[i].Name);
                            positions[i] = i;
                        }
                    }
                    else
                    {
                        // Rows are removed from the bottom up, stopping above the first physical
                        // row: that row is the header ReadSheet reads next, so it survives.
                        if (options.DeleteData)
                            for (int r = sheet.LastRowNum; r > sheet.FirstRowNum; r--)
                                if (sheet.GetRow(r) != null)
                                    sheet.RemoveRow(sheet.GetRow(r));
                        // Columns are matched by name, ignoring case, and the first header cell
                        // with a match wins. A transfer column without a match fails the whole
                        // table before any row is written.
                        List<string> names = ReadSheet(sheet).Columns.Select(c => c.Name).ToList();
                        for (int i = 0; i < positions.Length; i++)
                        {
                            positions[i] = names.FindIndex(n => string.Equals(n, table.Columns[i].Name, StringComparison.OrdinalIgnoreCase));
                            if (positions[i] < 0)
                                throw new DataWriteException(string.Format("The sheet {0} has no column {1}.", table.Name, table.Columns[i].Name), table, ConnectorTools.Rows(table), null);
                        }
                    }
                    // Without TransferData only the sheet layout changes (drop, create, empty),
                    // yet the workbook is still saved below.
                    if (!options.TransferData)
                        continue;

                    // Rows are appended after the last one; a header-only sheet has LastRowNum 0,
                    // so writing starts at row 1. A sheet with no rows starts at 0.
                    int next = sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 1;
                    foreach (TransferRow row in table.Rows)
                    {
                        ThrowIfCancelled();
                        current = row;
                        // Cells are created only at mapped positions, so sheet columns outside the
                        // transfer stay blank in the new rows.
                        IRow sheetRow = sheet.CreateRow(next++);
                        for (int i = 0; i < positions.Length; i++)
                            WriteCell(sheetRow.CreateCell(positions[i]), table, row, i, dateStyle);
                    }
                }
                catch (ArgumentException ex)
                {
                    // Too many rows or columns for the format, or a name that cannot be a sheet's.
                    throw new DataWriteException(string.Format("Writing sheet {0} failed: {1}", table.Name, ex.Message), table,
                        current == null ? ConnectorTools.Rows(table) : ConnectorTools.Rows(table, current), ex);
                }
            }

            try
            {
                // Missing folders are created first. FileMode.Create replaces the whole file with
                // the in-memory workbook, which also holds the sheets that are not in the set.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                using (var stream = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
                    workbook.Write(stream);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // A save failure is reported against the set's first table, or against a table
                // named after the file when the set has none.
                TransferTable first = set.Tables.FirstOrDefault() ?? new TransferTable(FilePath);
                throw new DataWriteException(string.Format("Writing {0} failed: {1}", FilePath, ex.Message), first, ConnectorTools.Rows(first), ex);
            }
        }

        private static void WriteCell(ICell cell, TransferTable table, TransferRow row, int index, ICellStyle dateStyle)
        {
            // Null and DBNull leave the newly created cell blank.
            object value = row.ItemArray[index];
            if (value == null || value is DBNull)
                return;
            // Booleans stay Boolean. A DateTime from 1900-01-01 on gets a date cell with the
            // shared style, while an earlier one fails the test and falls through to the text
            // branch. Every numeric .NET type is converted by ConnectorTools.ConvertCell to a
            // Double.
            if (value is bool)
                cell.SetCellValue((bool)value);
            else if (value is DateTime && (DateTime)value >= new DateTime(1900, 1, 1))
            {
                cell.SetCellValue((DateTime)value);
                cell.CellStyle = dateStyle;
            }
            else if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal)
                cell.SetCellValue((double)ConnectorTools.ConvertCell(table, row, index, typeof(double), null));
            else
            {
                // Any other value, an early date included, is written as the text that ConvertCell
                // returns.
                var text = (string)ConnectorTools.ConvertCell(table, row, index, typeof(string), null);
                try
                {
                    cell.SetCellValue(text);
                }
                catch (ArgumentException ex)
                {
                    // A text longer than a cell holds (32767 characters).
                    throw ConnectorTools.ConversionFailure(table, row, index, null, ex);
                }
            }
        }
    }
}
