/*
 * Lets the user edit the SQL statements of a mapping's tables, through an
 * EditMappingsWindowViewModel that the constructor creates and makes the DataContext. On load, the
 * model is reset and the first table is selected. Only the statement boxes the connectors support
 * are enabled: source SELECT follows the in connector, and destination INSERT and UPDATE follow
 * the out connector. Each edit button sends the selected table's statement through EditStatement
 * and stores the result back on that table. OK and Cancel set DialogResult, which ends a
 * ShowDialog call with true or false.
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
    /// EditMappingsWindow
    /// </summary>
    public partial class EditMappingsWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// One view model for the window's whole lifetime; callers reach it through Model and must
        /// fill in Mapping and the connectors before the window loads, since OnLoaded reads them.
        /// </summary>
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
            // The XAML bindings resolve against this model, so it must exist before DataContext is
            // assigned.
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
            // Reset runs before the selection is made. SelectedTable becomes null when Mapping has
            // no tables, and every edit handler below then does nothing.
            Model.Reset();
            Model.SelectedTable = Model.Mapping.Tables.FirstOrDefault();
            // The statements group is hidden only when all three checks fail. For example, if the
            // in connector lacks SELECT but the out connector supports INSERT, the group stays
            // visible with just the destination INSERT box enabled.
            if (!Model.InConnector.SupportsSelectStatement)
            {
                if (!Model.OutConnector.SupportsInsertStatement)
                {
                    if (!Model.OutConnector.SupportsUpdateStatement)
                    {
                        statementsGroupBox.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            sourceSelectStatementTextBox.IsEnabled = Model.InConnector.SupportsSelectStatement;
            sourceSelectStatementEditButton.IsEnabled = Model.InConnector.SupportsSelectStatement;
            // These three pairs are disabled whatever the connectors support, so only three of the
            // six statements can be edited here.
            sourceInsertStatementTextBox.IsEnabled = false;
            sourceInsertStatementEditButton.IsEnabled = false;
            sourceUpdateStatementTextBox.IsEnabled = false;
            sourceUpdateStatementEditButton.IsEnabled = false;
            destinationSelectStatementTextBox.IsEnabled = false;
            destinationSelectStatementEditButton.IsEnabled = false;
            destinationInsertStatementTextBox.IsEnabled = Model.OutConnector.SupportsInsertStatement;
            destinationInsertStatementEditButton.IsEnabled = Model.OutConnector.SupportsInsertStatement;
            destinationUpdateStatementTextBox.IsEnabled = Model.OutConnector.SupportsUpdateStatement;
            destinationUpdateStatementEditButton.IsEnabled = Model.OutConnector.SupportsUpdateStatement;
        }

        private void SourceSelectStatementEditButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Guards against no table being selected. The same check repeats in each of the six
            // handlers.
            if (Model.SelectedTable != null)
                Model.SelectedTable.SourceSelectStatement = EditStatement(sourceLabel.Text + " SELECT", Model.SelectedTable.SourceSelectStatement);
        }

        private void SourceInsertStatementEditButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Model.SelectedTable != null)
                Model.SelectedTable.SourceInsertStatement = EditStatement(sourceLabel.Text + " INSERT", Model.SelectedTable.SourceInsertStatement);
        }

        private void SourceUpdateStatementEditButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Model.SelectedTable != null)
                Model.SelectedTable.SourceUpdateStatement = EditStatement(sourceLabel.Text + " UPDATE", Model.SelectedTable.SourceUpdateStatement);
        }

        private void DestinationSelectStatementEditButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Model.SelectedTable != null)
                Model.SelectedTable.DestinationSelectStatement = EditStatement(destinationLabel.Text + " SELECT", Model.SelectedTable.DestinationSelectStatement);
        }

        private void DestinationInsertStatementEditButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Model.SelectedTable != null)
                Model.SelectedTable.DestinationInsertStatement = EditStatement(destinationLabel.Text + " INSERT", Model.SelectedTable.DestinationInsertStatement);
        }

        private void DestinationUpdateStatementEditButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Model.SelectedTable != null)
                Model.SelectedTable.DestinationUpdateStatement = EditStatement(destinationLabel.Text + " UPDATE", Model.SelectedTable.DestinationUpdateStatement);
        }

        /// <summary>
        /// Opens the statement in an InputWindow; the edited text on OK, the given one otherwise.
        /// </summary>
        private string EditStatement(string title, string statement)
        {
            var window = new InputWindow { Owner = this, Title = title, Text = statement };
            // ShowDialog returns a nullable bool, so only an explicit true takes the edited text.
            // Cancel or closing the window returns the given statement, and the caller reassigns
            // the property to its unchanged value.
            return window.ShowDialog() == true ? window.Text : statement;
        }
        
    }
}

#pragma warning restore 1591
