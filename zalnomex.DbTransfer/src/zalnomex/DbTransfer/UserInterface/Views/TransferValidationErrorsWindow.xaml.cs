/*
 * Lists the errors of a TransferValidationResult in a modal dialog owned by the main window. The
 * static ShowDialog builds the window and stores the result in a field before showing it. The
 * Loaded handler then binds the result's Errors to the list box and selects the first one. The
 * field has to be set before the window loads, because the Loaded handler reads it without a null
 * check.
 */
#pragma warning disable 1591

namespace zalnomex.DbTransfer.UserInterface.Views {
    using zalnomex.DbTransfer.Shared.UI.Controls;
    using zalnomex.DbTransfer.UserInterface.ViewModels;
    using zalnomex.DbTransfer.UserInterface.Views;
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Navigation;
    
    
    /// <summary>
    /// TransferValidationErrorsWindow
    /// </summary>
    public partial class TransferValidationErrorsWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// Set only by the static ShowDialog; Loaded reads it.
        /// </summary>
        private zalnomex.DbTransfer.Shared.Exceptions.TransferValidationResult _validationResult;
        
        public TransferValidationErrorsWindow() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Blocks until the dialog closes. The owner is the application's main window, so the
        /// dialog stays over it.
        /// </summary>
        public static void ShowDialog(zalnomex.DbTransfer.Shared.Exceptions.TransferValidationResult validationResult) {
            TransferValidationErrorsWindow window = new TransferValidationErrorsWindow();
            window.Owner = System.Windows.Application.Current.MainWindow;
            window._validationResult = validationResult;
            window.ShowDialog();
        }
        
        private void TransferValidationErrorsWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            errorsListBox.ItemsSource = _validationResult.Errors;
            // When Errors is empty, FirstOrDefault yields null and nothing is selected.
            errorsListBox.SelectedItem = _validationResult.Errors.FirstOrDefault();
        }
        
        private void CloseButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            this.Close();
        }
        
    }
}

#pragma warning restore 1591
