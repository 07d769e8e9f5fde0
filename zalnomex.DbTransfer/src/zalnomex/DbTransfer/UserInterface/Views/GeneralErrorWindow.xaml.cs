using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Transfer;

namespace zalnomex.DbTransfer.UserInterface.Views
{
  /// <summary>
  /// Interaction logic for GeneralErrorWindow.xaml
  /// </summary>
  public partial class GeneralErrorWindow : Window
  {
    private TransferSettings m_transferSettings;
    private Exception        m_exception;
    private TransferTable    m_transferTable;

    public GeneralErrorWindow()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Owner is set so CenterOwner places the dialog over the main window. Any failure is logged
    /// with the original exception and settings, then rethrown; window is still null if
    /// construction failed.
    /// </summary>
    public static void ShowDialog(Exception exception, TransferSettings transferSettings)
    {
      GeneralErrorWindow window = null;
      try
      {
        window = new GeneralErrorWindow
        {
          Owner         = Application.Current.MainWindow,
          m_exception   = exception,
          m_transferSettings = transferSettings
        };
        window.ShowDialog();
      }
      catch (Exception e)
      {
        LoggingService.LogException(e, exception, transferSettings, window);
        throw;
      }
    }

    private void GeneralErrorWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // Get the failed write row or the transfer table containing at least one failed conversion row.
        if (m_exception is DataWriteException)
          m_transferTable = ((DataWriteException)m_exception).FailingData;

        // Neither type matches for other exceptions, so m_transferTable stays null and the grid
        // and insert statement box stay empty.
        if (m_exception is DataConversionException)
          m_transferTable = ((DataConversionException)m_exception).RowsInError;

        // Failed rows are only shown when running interactively.
        detailsPanel.Visibility = Environment.UserInteractive ? Visibility.Visible : Visibility.Collapsed;

        messageTextBox.Text = m_exception.Message;
        // ToString gives the type, message, inner exceptions and stack trace, not just the
        // message.
        stackTraceTextBox.Text = m_exception.ToString();

        if (m_transferTable != null)
        {
          rowsInErrorGrid.ItemsSource = m_transferTable;
          insertStatementTextBox.Text = m_transferTable.TargetInsertSql;
        }
      }
      catch (Exception ex)
      {
        LoggingService.LogException(ex, this, sender, e);
        throw;
      }
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        Close();
      }
      catch (Exception ex)
      {
        LoggingService.LogException(ex, this, sender, e);
        throw;
      }
    }

    private void RowsInErrorDataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      try
      {
        ViewDataRowValueDetails();
      }
      catch (Exception ex)
      {
        LoggingService.LogException(ex, this, sender, e);
        throw;
      }
    }

    private void ViewDataRowValueDetails()
    {
      TransferRow rowInError = null;
      try
      {
        // Matches the collapsed details panel, so no detail window opens in non-interactive runs.
        if (!Environment.UserInteractive)
          return;

        // Null when nothing is selected, so a double-click on empty space opens nothing.
        rowInError = rowsInErrorGrid.SelectedItem as TransferRow;

        if (rowInError != null)
        {
          DataRowValueDetailsWindow.Show(m_transferTable, rowInError);
        }
      }
      catch (Exception ex)
      {
        LoggingService.LogException(ex, this, rowInError);
        throw;
      }
    }
  }
}
