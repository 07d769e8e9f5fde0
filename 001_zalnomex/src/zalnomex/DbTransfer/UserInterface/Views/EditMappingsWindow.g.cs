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
    /// EditMappingsWindow
    /// </summary>
    public partial class EditMappingsWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        #line 45 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.Grid rootGrid;
        
        #line default
        #line hidden
        
        #line 70 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexButton toolbarButton;
        
        #line default
        #line hidden
        
        #line 76 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexGridView tableMappingsGrid;
        
        #line default
        #line hidden
        
        #line 91 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexGridView columnMappingsGrid;
        
        #line default
        #line hidden
        
        #line 128 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.GroupBox statementsGroupBox;
        
        #line default
        #line hidden
        
        #line 140 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.TextBlock sourceLabel;
        
        #line default
        #line hidden
        
        #line 164 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.TextBlock destinationLabel;
        
        #line default
        #line hidden
        
        #line 182 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.TextBlock statusLabel;
        
        #line default
        #line hidden
        
        #line 150 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.TextBox sourceSelectStatementTextBox;
        
        #line default
        #line hidden
        
        #line 154 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexButton sourceSelectStatementEditButton;
        
        #line default
        #line hidden
        
        #line 170 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.TextBox sourceInsertStatementTextBox;
        
        #line default
        #line hidden
        
        #line 174 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexButton sourceInsertStatementEditButton;
        
        #line default
        #line hidden
        
        #line 188 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.TextBox sourceUpdateStatementTextBox;
        
        #line default
        #line hidden
        
        #line 192 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexButton sourceUpdateStatementEditButton;
        
        #line default
        #line hidden
        
        #line 205 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.TextBox destinationSelectStatementTextBox;
        
        #line default
        #line hidden
        
        #line 209 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexButton destinationSelectStatementEditButton;
        
        #line default
        #line hidden
        
        #line 222 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.TextBox destinationInsertStatementTextBox;
        
        #line default
        #line hidden
        
        #line 226 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexButton destinationInsertStatementEditButton;
        
        #line default
        #line hidden
        
        #line 239 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal System.Windows.Controls.TextBox destinationUpdateStatementTextBox;
        
        #line default
        #line hidden
        
        #line 243 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal Telerik.Windows.Controls.ZalnomexButton destinationUpdateStatementEditButton;
        
        #line default
        #line hidden
        
        #line 340 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal zalnomex.DbTransfer.Shared.UI.Controls.IconButton okayButton;
        
        #line default
        #line hidden
        
        #line 354 "..\..\..\UI\Views\EditMappingsWindow.xaml"
        internal zalnomex.DbTransfer.Shared.UI.Controls.IconButton cancelButton;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        private readonly EditMappingsWindowViewModel _modelValue;
        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public EditMappingsWindowViewModel Model {
            get {
                return _modelValue;
            }
        }
        
        public EditMappingsWindow() {
            this.InitializeComponent();
            _modelValue = new EditMappingsWindowViewModel();
            this.DataContext = _modelValue;
        }
        
        private void CancelButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        
        private void OkayButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Model.Reset();
            Model.SelectedTableMapping = Model.TableMappings.FirstOrDefault();
            if (!Model.SourceConnector.SupportsSelectStatement)
            {
                if (!Model.DestinationConnector.SupportsInsertStatement)
                {
                    if (!Model.DestinationConnector.SupportsUpdateStatement)
                    {
                        statementsGroupBox.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            sourceSelectStatementTextBox.IsEnabled = Model.SourceConnector.SupportsSelectStatement;
            sourceSelectStatementEditButton.IsEnabled = Model.SourceConnector.SupportsSelectStatement;
            sourceInsertStatementTextBox.IsEnabled = false;
            sourceInsertStatementEditButton.IsEnabled = false;
            sourceUpdateStatementTextBox.IsEnabled = false;
            sourceUpdateStatementEditButton.IsEnabled = false;
            destinationSelectStatementTextBox.IsEnabled = false;
            destinationSelectStatementEditButton.IsEnabled = false;
            destinationInsertStatementTextBox.IsEnabled = Model.DestinationConnector.SupportsInsertStatement;
            destinationInsertStatementEditButton.IsEnabled = Model.DestinationConnector.SupportsInsertStatement;
            destinationUpdateStatementTextBox.IsEnabled = Model.DestinationConnector.SupportsUpdateStatement;
            destinationUpdateStatementEditButton.IsEnabled = Model.DestinationConnector.SupportsUpdateStatement;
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
            System.Uri resourceLocater = new System.Uri("/zalnomex.DbTransfer;component/ui/views/editmappingswindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\UI\Views\EditMappingsWindow.xaml"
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
            
            #line 30 "..\..\..\UI\Views\EditMappingsWindow.xaml"
            ((zalnomex.DbTransfer.UserInterface.Views.EditMappingsWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.rootGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.toolbarButton = ((Telerik.Windows.Controls.ZalnomexButton)(target));
            return;
            case 4:
            this.tableMappingsGrid = ((Telerik.Windows.Controls.ZalnomexGridView)(target));
            return;
            case 5:
            this.columnMappingsGrid = ((Telerik.Windows.Controls.ZalnomexGridView)(target));
            return;
            case 6:
            this.statementsGroupBox = ((Telerik.Windows.Controls.GroupBox)(target));
            return;
            case 7:
            this.sourceLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 8:
            this.destinationLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 9:
            this.statusLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 10:
            this.sourceSelectStatementTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 11:
            this.sourceSelectStatementEditButton = ((Telerik.Windows.Controls.ZalnomexButton)(target));
            
            #line 155 "..\..\..\UI\Views\EditMappingsWindow.xaml"
            this.sourceSelectStatementEditButton.Click += new System.Windows.RoutedEventHandler(this.SourceSelectStatementEditButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 12:
            this.sourceInsertStatementTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 13:
            this.sourceInsertStatementEditButton = ((Telerik.Windows.Controls.ZalnomexButton)(target));
            
            #line 175 "..\..\..\UI\Views\EditMappingsWindow.xaml"
            this.sourceInsertStatementEditButton.Click += new System.Windows.RoutedEventHandler(this.SourceInsertStatementEditButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 14:
            this.sourceUpdateStatementTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 15:
            this.sourceUpdateStatementEditButton = ((Telerik.Windows.Controls.ZalnomexButton)(target));
            
            #line 193 "..\..\..\UI\Views\EditMappingsWindow.xaml"
            this.sourceUpdateStatementEditButton.Click += new System.Windows.RoutedEventHandler(this.SourceUpdateStatementEditButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 16:
            this.destinationSelectStatementTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 17:
            this.destinationSelectStatementEditButton = ((Telerik.Windows.Controls.ZalnomexButton)(target));
            
            #line 210 "..\..\..\UI\Views\EditMappingsWindow.xaml"
            this.destinationSelectStatementEditButton.Click += new System.Windows.RoutedEventHandler(this.DestinationSelectStatementEditButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 18:
            this.destinationInsertStatementTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 19:
            this.destinationInsertStatementEditButton = ((Telerik.Windows.Controls.ZalnomexButton)(target));
            
            #line 227 "..\..\..\UI\Views\EditMappingsWindow.xaml"
            this.destinationInsertStatementEditButton.Click += new System.Windows.RoutedEventHandler(this.DestinationInsertStatementEditButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 20:
            this.destinationUpdateStatementTextBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 21:
            this.destinationUpdateStatementEditButton = ((Telerik.Windows.Controls.ZalnomexButton)(target));
            
            #line 244 "..\..\..\UI\Views\EditMappingsWindow.xaml"
            this.destinationUpdateStatementEditButton.Click += new System.Windows.RoutedEventHandler(this.DestinationUpdateStatementEditButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 22:
            this.okayButton = ((zalnomex.DbTransfer.Shared.UI.Controls.IconButton)(target));
            
            #line 343 "..\..\..\UI\Views\EditMappingsWindow.xaml"
            this.okayButton.Click += new System.Windows.RoutedEventHandler(this.OkayButton_OnClick);
            
            #line default
            #line hidden
            return;
            case 23:
            this.cancelButton = ((zalnomex.DbTransfer.Shared.UI.Controls.IconButton)(target));
            
            #line 358 "..\..\..\UI\Views\EditMappingsWindow.xaml"
            this.cancelButton.Click += new System.Windows.RoutedEventHandler(this.CancelButton_OnClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
