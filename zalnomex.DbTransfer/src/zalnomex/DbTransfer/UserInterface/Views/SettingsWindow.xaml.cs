using System.Windows;
using System.Windows.Data;
using zalnomex.DbTransfer.Shared.Settings;
using zalnomex.DbTransfer.UserInterface.ViewModels;
using zalnomex.Wpf.Components.Mvvm;

namespace zalnomex.DbTransfer.UserInterface.Views
{
    /// <summary>
    /// The settings wizard (SettingsWindowViewModel): connectors, their parameters, the mapping,
    /// the formats and the run options, then Finish, which launches the transfer and closes.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        private readonly SettingsWindowViewModel _viewModel = new SettingsWindowViewModel();

        public SettingsWindow()
        {
            InitializeComponent();
            // The mapping is loaded and validated on a worker thread.
            BindingOperations.EnableCollectionSynchronization(_viewModel.MappingValidationErrors, _viewModel.MappingValidationErrors);
            _viewModel.ViewNotification += ViewModel_OnViewNotification;
            DataContext = _viewModel;
        }

        public SettingsWindowViewModel ViewModel
        {
            get { return _viewModel; }
        }

        private void SettingsWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel.Initialize();
            HistoryComboBox.ItemsSource = TransferSettingsManager.GetDefaultSettings(SettingsManager.ActiveApplicationSettings);
        }

        private void LoadSettingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            var transferSettings = HistoryComboBox.SelectedItem as TransferSettings;
            if (transferSettings != null)
                ViewModel.LoadSettings(transferSettings);
        }

        /// <summary>
        /// Edits the wizard's mapping in place; the statements a connector does not support are
        /// disabled there.
        /// </summary>
        private void EditMappingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.InConnectorDetails == null || ViewModel.OutConnectorDetails == null)
                return;
            var window = new EditMappingsWindow { Owner = this };
            window.Model.InConnector = ViewModel.InConnectorDetails.DataConnector;
            window.Model.OutConnector = ViewModel.OutConnectorDetails.DataConnector;
            window.Model.Mapping = ViewModel.Mapping;
            window.ShowDialog();
        }

        private void ViewModel_OnViewNotification(object sender, ViewNotificationEventArgs e)
        {
            if (e.Key == "Close")
                Close();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
