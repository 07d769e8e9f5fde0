/*
 * Shows an About dialog whose text comes from the build info of the assembly holding Program and
 * from resources. It also lets the user toggle the Show details display setting. The checkbox is
 * read from the active application settings on load and written back and saved when the window
 * closes. The static Show method opens the dialog modally.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using zalnomex.DbTransfer.Shared.Settings;
using zalnomex.DbTransfer.Shared.UI.Controls;
using zalnomex.DbTransfer.Tools;

namespace zalnomex.DbTransfer.UserInterface.Views
{
  public partial class AboutWindow
  {
    public AboutWindow()
    {
      InitializeComponent();
    }

    private void AboutWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
      var assemblyBuildInfo = AssemblyBuildInfo.GetBuildInfo(typeof(Program));
      var buildDate            = assemblyBuildInfo.BuildDate;
      // Formats with the current culture's default date and time pattern.
      var localBuildDateString = buildDate.ToString();

      VersionTextBlock.Text     = assemblyBuildInfo.BuildVersion.ToString();
      BuildDateTextBlock.Text   = localBuildDateString;
      DescriptionTextBlock.Text = string.Format(Properties.Resources.Description);
      CopyrightTextBlock.Text   = Properties.Resources.Copyright;
      ShowDetailsCheckBox.IsChecked = SettingsManager.ActiveApplicationSettings.Display.ShowDetails;
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Keeps the Show details choice in the application settings.
    /// </summary>
    private void AboutWindow_OnClosing(object sender, CancelEventArgs e)
    {
      // IsChecked is a nullable bool, so comparing with true stores false for both unchecked and
      // indeterminate.
      SettingsManager.ActiveApplicationSettings.Display.ShowDetails = ShowDetailsCheckBox.IsChecked == true;
      SettingsManager.ActiveApplicationSettings.Save();
    }

    public static void Show()
    {
      var dlg  = new AboutWindow();
      // ShowDialog blocks until the window closes, so the Closing handler has saved the setting
      // before Show returns.
      dlg.ShowDialog();
    }

    private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      Process.Start(e.Uri.ToString());
    }
  }
}
