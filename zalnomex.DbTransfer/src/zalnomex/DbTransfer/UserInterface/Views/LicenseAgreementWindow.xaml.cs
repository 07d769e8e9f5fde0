/*
 * Shows the license agreement as rich text read from an embedded resource and ends the dialog with
 * a true result only from the OK handler, after it checks the accept option. The accept button's
 * checked and unchecked events both recompute OK's enabled state through one helper. Each handler
 * logs any exception with its context and rethrows.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;

namespace zalnomex.DbTransfer.UserInterface.Views
{
  /// <summary>
  /// Interaction logic for LicenseAgreementWindow.xaml
  /// </summary>
  public partial class LicenseAgreementWindow
  {
    public LicenseAgreementWindow()
    {
      InitializeComponent();
    }

    private void LicenseAgreementWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
      FlowDocument doc = null;
      TextRange range = null;
      try
      {
        doc = new FlowDocument();
        // Zero padding removes the flow document's default page margin inside the box.
        doc.PagePadding = new Thickness(0);

        // The range spans the whole empty document, so loading into it fills the document.
        range = new TextRange(doc.ContentStart, doc.ContentEnd);

        // The name must match the embedded resource's manifest name exactly.
        range.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("LicenseAgreementRTF.rtf"), DataFormats.Rtf);

        licenseTextBox.Document = doc;
      }
      catch (Exception ex)
      {
        LoggingService.LogException(ex, this, sender, e, doc, range);
        throw;
      }
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        // Setting a result closes a window opened with ShowDialog.
        DialogResult = false;
      }
      catch (Exception ex)
      {
        LoggingService.LogException(ex, this, sender, e);
        throw;
      }
    }

    private void OkayButton_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        // Acceptance is rechecked here, apart from the button's enabled state.
        if (acceptRadioButton.IsChecked == false)
          return;

        DialogResult = true;
      }
      catch (Exception ex)
      {
        LoggingService.LogException(ex, this, sender, e);
        throw;
      }
    }

    private void AcceptLicenseAgreementRadioButton_OnChecked(object sender, RoutedEventArgs e)
    {
      try
      {
        EnableOkay();
      }
      catch (Exception ex)
      {
        LoggingService.LogException(ex, this, sender, e);
        throw;
      }
    }

    /// <summary>
    /// OK is enabled only while the agreement is accepted.
    /// </summary>
    private void EnableOkay()
    {
      // Comparing with true treats an indeterminate null state as not accepted.
      okayButton.IsEnabled = acceptRadioButton.IsChecked == true;
    }

    private void AcceptLicenseAgreementRadioButton_OnUnchecked(object sender, RoutedEventArgs e)
    {
      try
      {
        EnableOkay();
      }
      catch (Exception ex)
      {
        LoggingService.LogException(ex, this, sender, e);
        throw;
      }
    }
  }
}
