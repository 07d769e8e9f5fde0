/*
 * Renders a TransferTable as a plain-text grid: a dashed top border, a line of column names, a
 * dashed separator, then each row of values with dashed lines between rows and a dashed border
 * after the last. DumpTransferTable stores the table and a fresh StringBuilder in fields, computes
 * column widths, then calls the Dump helpers in order. The helpers all append to that shared
 * builder and pad to the shared widths, so InitColWidth must run before any of them.
 */
using System;
using System.Linq;
using System.Text;
using zalnomex.DbTransfer.Shared.Model;

namespace zalnomex.DbTransfer.Tools
{
    public class TransferTableDumper
    {

        const int MAX_COL_WIDTH = 50;
        StringBuilder oSb;
        TransferTable oTable;
        int[] iaColWidths;

        public TransferTableDumper()
        {
        }

        public string DumpTransferTable(TransferTable table)
        {
            oTable = table;
            oSb = new StringBuilder();

            InitColWidth();
            DumpHeader();
            DumpFieldNames();
            DumpUnderliner();
            foreach (TransferRow rowData in oTable.Rows)
            {
                DumpRow(rowData);

                // The last row is closed by the footer instead of a separator; with no rows, the
                // output ends with the separator under the names.
                if (oTable.Rows.IndexOf(rowData) == oTable.Rows.Count - 1)
                {
                    DumpFooter();
                }
                else
                {
                    DumpUnderliner();
                }
            }

            return oSb.ToString();
        }

        void DumpRow(TransferRow row)
        {
            oSb.Append("|");
            // Values are read by column position, so ItemArray needs at least one entry per
            // column.
            object[] values = row.ItemArray;

            for (int i = 0; i < oTable.Columns.Count; i++)
            {
                if (i > 0)
                {
                    oSb.Append("|");
                }

                // A null value prints as empty, and newlines become spaces so each row stays on
                // one text line; the text is then padded to the column's width.
                oSb.Append((values[i] == null ? "" : values[i].ToString()).Replace('\n', ' ').Elipsi(MAX_COL_WIDTH).PadRight(iaColWidths[i]));
            }

            oSb.Append("|");
            oSb.AppendLine();
        }

        void DumpUnderliner()
        {
            oSb.Append("+");
            for (int i = 0; i < oTable.Columns.Count; i++)
            {
                oSb.Append(new String('-', iaColWidths[i]));
                if (i < oTable.Columns.Count - 1)
                {
                    oSb.Append("+");
                }
                else
                {
                    oSb.Append("+");
                }
            }
            oSb.AppendLine();
        }

        void DumpHeader()
        {
            oSb.Append("+");

            for (int i = 0; i < oTable.Columns.Count; i++)
            {
                oSb.Append(new String('-', iaColWidths[i]));
                if (i < oTable.Columns.Count - 1)
                {
                    oSb.Append("+");
                }
                else
                {
                    oSb.Append("+");
                }
            }

            oSb.AppendLine();
        }

        void DumpFooter()
        {
            oSb.Append("+");

            for (int i = 0; i < oTable.Columns.Count; i++)
            {
                oSb.Append(new String('-', iaColWidths[i]));
                if (i < oTable.Columns.Count - 1)
                {
                    oSb.Append("+");
                }
                else
                {
                    oSb.Append("+");
                }
            }

            oSb.AppendLine();
        }

        void DumpFieldNames()
        {
            oSb.Append("|");

            for (int i = 0; i < oTable.Columns.Count; i++)
            {
                if (i > 0)
                {
                    oSb.Append("|");
                }
                oSb.Append(oTable.Columns[i].Name.PadRight(iaColWidths[i]));
            }
            oSb.Append("|");
            oSb.AppendLine();
        }

        void InitColWidth()
        {
            // Each width is the larger of the column name's length and the longest value text
            // after Elipsi(100). For example, a name "Id" with values "7" and "1234" gives 4; with
            // no rows it is the name's length.
            iaColWidths = Enumerable.Range(0, oTable.Columns.Count).Select(i => Math.Max(oTable.Columns[i].Name.Length, oTable.Rows.Count != 0 ? oTable.Rows.Max(r => (r.ItemArray[i] == null ? "" : r.ItemArray[i].ToString()).Elipsi(100).Length) : 0)).ToArray();
        }
    }
}
