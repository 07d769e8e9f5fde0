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
    public class TransferValidationErrorsWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        #line 37 "..\..\..\UI\Views\TransferValidationErrorsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexListBox errorsListBox;
        
        #line default
        #line hidden
        
        #line 44 "..\..\..\UI\Views\TransferValidationErrorsWindow.xaml"
        internal System.Windows.Controls.TextBox errorTextBox;
        
        #line default
        #line hidden
        
        #line 52 "..\..\..\UI\Views\TransferValidationErrorsWindow.xaml"
        internal zalnomex.DbTransfer.Shared.UI.Controls.IconButton closeButton;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        private zalnomex.DbTransfer.Shared.Exceptions.TransferValidationResult _validationResult;
        
        public TransferValidationErrorsWindow() {
            this.InitializeComponent();
        }
        
        public static void ShowDialog(zalnomex.DbTransfer.Shared.Exceptions.TransferValidationResult validationResult) {
            TransferValidationErrorsWindow window = new TransferValidationErrorsWindow();
            window.Owner = System.Windows.Application.Current.MainWindow;
            window._validationResult = validationResult;
            window.ShowDialog();
        }
        
        private void TransferValidationErrorsWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            errorsListBox.ItemsSource = _validationResult.Errors;
            errorsListBox.SelectedItem = _validationResult.Errors.FirstOrDefault();
        }
        
        private void CloseButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            this.Close();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/zalnomex.DbTransfer;component/ui/views/transfervalidationerrorswindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\UI\Views\TransferValidationErrorsWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 25 "..\..\..\UI\Views\TransferValidationErrorsWindow.xaml"
            ((zalnomex.DbTransfer.UserInterface.Views.TransferValidationErrorsWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.TransferValidationErrorsWindow_OnLoaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.errorsListBox = ((Telerik.Windows.Controls.ZalnomexListBox)(target));
            return;
            case 3:
            this.errorTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 4:
            this.closeButton = ((zalnomex.DbTransfer.Shared.UI.Controls.IconButton)(target));
            
            #line 56 "..\..\..\UI\Views\TransferValidationErrorsWindow.xaml"
            this.closeButton.Click += new System.Windows.RoutedEventHandler(this.CloseButton_OnClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
