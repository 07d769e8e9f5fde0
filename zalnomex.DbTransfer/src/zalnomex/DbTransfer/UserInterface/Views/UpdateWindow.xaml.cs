/*
 * Shows the outcome of an update check in a dialog and lets the user act on it. The caller assigns
 * UpdateCheckResult before the window loads. OnLoaded then picks one of three states (debug build,
 * newer version available, up to date) and sets the status text and which buttons are visible.
 * Every button handler closes the dialog with DialogResult true. Before closing, the handler
 * either records the offered version as ignored through UpdateManager.Current or opens
 * Constants.Url_Update.
 */
using zalnomex.DbTransfer.UserInterface.Models;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using zalnomex.DbTransfer.Shared.Toolkit;
using zalnomex.DbTransfer.Tools;
using System.Diagnostics;
using zalnomex.DbTransfer.UserInterface.Services;
using zalnomex.DbTransfer.UserInterface.Topology;

namespace zalnomex.DbTransfer.UserInterface.Views
{
    public partial class UpdateWindow : Window
    {
        /// <summary>
        /// Backing field for UpdateCheckResult; it stays null until the caller sets it.
        /// </summary>
        private UpdateCheckResult _updateCheckResult;

        public UpdateWindow()
        {
            this.InitializeComponent();
        }

        #region Public properties

        public UpdateCheckResult UpdateCheckResult {
            get { return _updateCheckResult;}
            set { _updateCheckResult = value;}
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Passes the offered version to UpdateManager.Current so that IsUpdateIgnored reports it
        /// as ignored the next time OnLoaded runs, then closes the dialog.
        /// </summary>
        private void IgnoreUpdateButton_OnClick(object sender, RoutedEventArgs e)
        {
            UpdateManager.Current.IgnoreUpdate(UpdateCheckResult.OfficialVersion);

            DialogResult = true;
        }

        private void OkayButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // This is tested before UpdateCheckResult is read, so a debug build shows its message
            // even when no check result was set; the other two branches need it to be non-null.
            if (Constants.DEBUG)
            {
                this.StatusText.Text = string.Format(
                    "You are running a debug build.\r\n" +
                    "This build cannot be automatically updated.\r\n\r\n" +
                    "Please visit http://downloads.example/ " +
                    "to manually download the newest version.");

                this.UpdateButton.Visibility = Visibility.Collapsed;
                this.OpenWebsiteButton.Visibility = Visibility.Collapsed;
                this.IgnoreUpdateButton.Visibility = Visibility.Collapsed;
            }
            else if (UpdateCheckResult.IsNewVersionAvailable)
            {
                // Placeholder {1} takes the running build version and {0} the offered one. With
                // 2.0 running and 2.1 offered, the text reads "You are running version 2.0."
                // followed by "An update is available (version 2.1)!".
                this.StatusText.Text = string.Format(
                    "You are running version {1}.\r\n\r\n" +
                    "An update is available (version {0})!",
                    UpdateCheckResult.OfficialVersion,
                    AssemblyBuildInfo.GetBuildInfo(typeof(ApplicationManager)).BuildVersion);

                // Configure buttons
                this.OpenWebsiteButton.Visibility = Visibility.Visible;
                this.UpdateButton.Visibility = Visibility.Visible;

                // If the version is already ignored, Ignore stays Collapsed as declared in the
                // XAML, leaving Go to Website, Update and Okay.
                if (!UpdateManager.Current.IsUpdateIgnored(UpdateCheckResult.OfficialVersion))
                {
                    this.IgnoreUpdateButton.Visibility = Visibility.Visible;
                    return;
                }
            }
            else
            {
                this.StatusText.Text = string.Format(
                    "You have the most up-to-date version.");

                this.UpdateButton.Visibility = Visibility.Collapsed;
                this.OpenWebsiteButton.Visibility = Visibility.Visible;
                this.IgnoreUpdateButton.Visibility = Visibility.Collapsed;
            }
        }

        private void OpenWebsiteButton_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start(
                new ProcessStartInfo(
                    Constants.Url_Update.ToString()
                )
            );
            DialogResult = true;
        }

        private void UpdateButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the same address as OpenWebsiteButton_OnClick; nothing is downloaded or
            // installed from within this window.
            Process.Start(
                new ProcessStartInfo(
                    Constants.Url_Update.ToString()
                )
            );
            DialogResult = true;
        }

        #endregion
    }
}
