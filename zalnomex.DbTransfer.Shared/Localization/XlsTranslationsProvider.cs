using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace zalnomex.DbTransfer.Shared.Localization
{
    /// <summary>
    /// Reads a translation table from an .xls workbook: on the first sheet, column A holds the key
    /// and column B the translated text. The first row is a header and is skipped, as are rows
    /// with an empty key. A key that appears twice keeps its last text.
    /// </summary>
    public class XlsTranslationsProvider
    {
        private readonly Dictionary<string, string> _translations = new Dictionary<string, string>(StringComparer.Ordinal);

        public XlsTranslationsProvider(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            IWorkbook workbook = new HSSFWorkbook(stream);
            ISheet sheet = workbook.GetSheetAt(0);
            DataFormatter formatter = new DataFormatter();
            for (int rowIndex = sheet.FirstRowNum + 1; rowIndex <= sheet.LastRowNum; rowIndex++)
            {
                IRow row = sheet.GetRow(rowIndex);
                if (row == null)
                    continue;

                string key = formatter.FormatCellValue(row.GetCell(0));
                if (string.IsNullOrEmpty(key))
                    continue;

                _translations[key] = formatter.FormatCellValue(row.GetCell(1));
            }
        }

        /// <summary>
        /// The key/text pairs read from the workbook.
        /// </summary>
        public IDictionary<string, string> Translations
        {
            get { return _translations; }
        }
    }
}
