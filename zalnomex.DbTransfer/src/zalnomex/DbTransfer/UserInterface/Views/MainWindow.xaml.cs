using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using zalnomex.DbTransfer.Shared.Tools.Tasks;
using zalnomex.DbTransfer.UserInterface.ViewModels;
using zalnomex.Wpf.Components.Mvvm;

namespace zalnomex.DbTransfer.UserInterface.Views
{
    /// <summary>
    /// The transfer window. Set ViewModel.Settings (and Executor) before it opens; it starts the
    /// transfer when it has loaded and closes when the view model notifies "Close".
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel _viewModel = new MainWindowViewModel();

        public MainWindow()
        {
            InitializeComponent();
            _viewModel.ViewNotification += ViewModel_OnViewNotification;
            DataContext = _viewModel;
        }

        public MainWindowViewModel ViewModel
        {
            get { return _viewModel; }
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel.Initialize();
            ViewModel.Start();
        }

        /// <summary>
        /// Raised on the transfer's worker thread.
        /// </summary>
        private void ViewModel_OnViewNotification(object sender, ViewNotificationEventArgs e)
        {
            if (e.Key == "Close")
                Dispatcher.BeginInvoke(new Action(Close));
        }

        /// <summary>
        /// A step that failed opens the error window it was given (TaskProgress.Click).
        /// </summary>
        private void TaskProgressesListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var taskProgress = TaskProgressesListBox.SelectedItem as TaskProgress;
            if (taskProgress != null)
                taskProgress.Click();
        }

        private void LogsTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            ((TextBox)sender).ScrollToEnd();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
