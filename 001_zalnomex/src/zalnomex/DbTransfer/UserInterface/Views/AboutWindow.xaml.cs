using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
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
      var assemblyBuildInfo = new AssemblyBuildInfo(typeof(Program));
      var buildDate            = assemblyBuildInfo.GetBuildDate();
      var localBuildDateString = buildDate.ToString();

      VersionTextBlock.Text     = assemblyBuildInfo.GetBuildVersion().ToString();
      BuildDateTextBlock.Text   = localBuildDateString;
      // Braces in the resource are read as format placeholders; literal ones must be doubled.
      DescriptionTextBlock.Text = string.Format(Properties.Resources.Description);
      CopyrightTextBlock.Text   = Properties.Resources.Copyright;
      ShowDetailsCheckBox.IsChecked = UserSettings.Current.Display.ShowDetails.Value;
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    public static void Show()
    {
      var dlg  = new AboutWindow();
      // Blocks until closed; IsCancel on the Close button also lets Escape dismiss it.
      var test = dlg.ShowDialog();
    }

    private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      // Process.Start with a URL opens it in the default browser.
      var url = Process.Start(e.Uri.ToString());
    }
  }
}
