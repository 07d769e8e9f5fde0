/*
 * Shows a modal dialog that describes a failed data conversion. The static ShowDialog creates the
 * window, makes the application's main window its owner and stores the exception and settings in
 * fields. When the window loads, it copies the source value, table and column names into text
 * boxes, picks a sample conversion expression for the source type, and binds the rows in error to
 * a grid with the failing column styled. Double-clicking a grid row retries that row's conversion
 * and refreshes the grid.
 */
using System;
using zalnomex.DbTransfer.Shared;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Transfer;
using zalnomex.DbTransfer.UserInterface.Controls;
using Telerik.Windows.Controls;

namespace zalnomex.DbTransfer.UserInterface.Views
{
   public partial class DataConversionErrorWindow
   {
      private TransferSettings _transferSettings;
      /// <summary>
      /// Set by ShowDialog before the window is shown; the Loaded handler and the retry path both
      /// read it without a null check, so it must be set before the window loads.
      /// </summary>
      private DataConversionException _exception;

      /// <summary>
      /// Constructing the window directly leaves _exception null, which the Loaded handler
      /// dereferences; ShowDialog assigns it before showing.
      /// </summary>
      public DataConversionErrorWindow()
      {
         InitializeComponent();
      }

      public static void ShowDialog(DataConversionException exception, TransferSettings transferSettings)
      {
         var window = new DataConversionErrorWindow();
         window.Owner = System.Windows.Application.Current.MainWindow;
         window._exception = exception;
         window._transferSettings = transferSettings;
         // Blocks until the window closes; the fields are assigned above because the Loaded
         // handler, which runs during this call, reads them.
         window.ShowDialog();
      }

      private void DataConversionErrorWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
      {
         // Hidden rather than Collapsed, so the panel keeps its layout space. Shown while the
         // destination column's definition is unknown.
         DetailsPanel.Visibility = _exception.DestinationTableDefinition != null ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;

         SourceValueTextBox.Text = _exception.SourceValue;
         SourceTextBox.Text = _exception.SourceTableDefinition.Name;
         ColumnNameTextBox.Text = _exception.ColumnName;

         // Falls back to the literal text unknown when there is no destination definition, the
         // same case in which the details panel is shown.
         DestinationTableTextBox.Text = _exception.DestinationTableDefinition == null ? "unknown" : _exception.DestinationTableDefinition.Name;
         ExpectedFormatTextBox.Text = GetSourceColumnTypeDescription();

         if (_exception.RowsInError != null)
         {
            RowsInErrorGrid.ItemsSource = _exception.RowsInError;
            // Finds the failing column by name in the row set; the same position then indexes the
            // grid's columns, so both column orders must match.
            int columnIndex = _exception.RowsInError.Columns.IndexOf(_exception.ColumnName);

            RowsInErrorGrid.Columns[columnIndex].CellStyle = (System.Windows.Style) FindResource("ErrorCellStyle");

            // Scrolls only when a first row exists, bringing it and the failing column into view.
            if (_exception.RowsInError.Rows.Count > 0)
            {
               RowsInErrorGrid.ScrollIntoView(_exception.RowsInError.Rows[0], RowsInErrorGrid.Columns[columnIndex]);
            }
         }
      }

      private void CloseButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
      {
         Close();
      }

      /// <summary>
      /// Tests the exception's source type against each supported type in turn and returns a fixed
      /// sample expression for the first match, or an empty string when none matches.
      /// </summary>
      private string GetSourceColumnTypeDescription()
      {
         var sourceType = _exception.SourceType;

         if (sourceType == typeof(bool))
         {
            return String.Format("xas:XmlString(XmlInt('1' {0} '0' = 0)", bool.TrueString, bool.FalseString);
         }

         if (sourceType == typeof(byte[]))
         {
            return String.Format("xas:XmlDecodeHex('')");
         }

         if (sourceType == typeof(byte))
         {
            return String.Format("xas:XmlByteConvert('{0}')", "");
         }

         if (sourceType == typeof(char))
         {
            return String.Format("xas:XmlCharConvert('{0}')", "");
         }

         if (sourceType == typeof(char[]))
         {
            return String.Format("XmlStringConvert('{0}')", "");
         }

         if (sourceType == typeof(DateTime))
         {
            // Builds the sample from the current UTC time in the invariant culture, so the text
            // differs each time the window loads.
            string dateToConvert = String.Format("{0}-{1}", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fff0", System.Globalization.CultureInfo.InvariantCulture), DateTime.UtcNow.ToString("%K"));
            return String.Format("xas:XmlDateTimeConvert('{0}')", dateToConvert);
         }

         if (sourceType == typeof(DateTimeOffset))
         {
            // A zero offset makes the zzz part of the format render as +00:00.
            string dateToConvert = new DateTimeOffset(DateTime.UtcNow, TimeSpan.FromHours(0)).ToString("yyyy-MM-ddTHH:mm:ss.fff0zzz");
            return String.Format("xas:XmlDateTimeOffsetConvert('{0}')", dateToConvert);
         }

         if (sourceType == typeof(decimal))
         {
            return String.Format("xas:XmlDecimalConvert('{0}', {1}, {2}, {3}, {4}, {5})", 31415926, true, 8, 12, 10, 10);
         }

         if (sourceType == typeof(double))
         {
            return String.Format("xas:XmlDoubleConvert('{0}', {1}, {2}, {3}, {4}, {5})", 31415926, true, 8, 12, 10, 10);
         }

         if (sourceType == typeof(Guid))
         {
            return String.Format("xas:XmlGuidConvert('{0}')", "");
         }

         if (sourceType == typeof(short))
         {
            return String.Format("xas:XmlInt16Convert('{0}')", "");
         }

         if (sourceType == typeof(int))
         {
            return String.Format("xas:XmlInt32Convert('{0}')", "");
         }

         if (sourceType == typeof(long))
         {
            return String.Format("xas:XmlInt64Convert('{0}')", "");
         }

         if (sourceType == typeof(float))
         {
            return String.Format("xas:XmlSingleConvert('{0}', {1}, {2}, {3}, {4})", 31415926, true, 8, 12, 10, 10);
         }

         if (sourceType == typeof(TimeSpan))
         {
            return String.Format("xas:XmlStringConvert('')");
         }

         // Reached by any other type, including nullable wrappers such as int?, because only exact
         // type equality is tested above.
         return String.Empty;
      }

      private void RowsInErrorDataGrid_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {
         RetryConversionOfSelectedRow();
      }

      private void RetryConversionOfSelectedRow()
      {
         // Retrying applies only when the destination column's definition is known; otherwise a
         // double-click does nothing.
         if (_exception.DestinationTableDefinition == null)
         {
            return;
         }

         // The cast yields null when nothing is selected or the item is not a TransferRow, and
         // then the double-click does nothing.
         TransferRow selectedRow = RowsInErrorGrid.SelectedItem as TransferRow;
         if (selectedRow != null)
         {
            Conversion.RetryConversion(_exception.DestinationTableDefinition, _exception.RowsInError, selectedRow, _exception.RowsInError.Columns[_exception.ColumnName]);
            // Makes the grid re-read its items so values changed by the retry are redrawn.
            RowsInErrorGrid.Items.Refresh();
         }
      }
   }
}
