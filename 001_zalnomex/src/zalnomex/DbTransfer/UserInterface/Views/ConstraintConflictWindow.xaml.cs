#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using zalnomex.DbTransfer.Shared;
using zalnomex.DbTransfer.Shared.Exceptions;
using zalnomex.DbTransfer.Shared.Model;
using zalnomex.DbTransfer.Shared.Model.Database;
using zalnomex.DbTransfer.Transfer;

#endregion

namespace zalnomex.DbTransfer.UserInterface.Views
{
    /// <summary>
    ///     Interaction logic for ConstraintConflictWindow.xaml
    /// </summary>
    public partial class ConstraintConflictWindow
    {
        #region Fields

        private IEnumerable<ConstraintConflict> _conflicts;
        private TransferSettings _transferSettings;

        #endregion

        public ConstraintConflictWindow()
        {
            InitializeComponent();
        }

        public static void ShowDialog(IEnumerable<ConstraintConflict> conflicts, TransferSettings transferSettings)
        {
            var window = new ConstraintConflictWindow { Owner = Application.Current.MainWindow };
            // The fields must be set before ShowDialog, because the Loaded handler reads them when
            // the window first appears.
            window._conflicts = conflicts;
            window._transferSettings = transferSettings;
            window.ShowDialog();
        }

        #region Events

        /// <summary>
        ///     Handles the OnLoaded event of the ConstraintConflictWindow control.
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ConstraintConflictWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            foreach (var conflict in _conflicts)
            {
                // Table and column settings are attached to each conflict before the grid is
                // bound, so every row already carries its settings when it is shown.
                conflict.Table.Settings = TransferMethods.GetTableSettings(_transferSettings.SourceConnection,
                    _transferSettings.DestinationConnection, _transferSettings.DataTransferType, conflict.Table.FullName);

                foreach (var column in conflict.Table.Columns)
                    column.Settings = TransferMethods.GetColumnSettings(_transferSettings.SourceConnection, _transferSettings.DestinationConnection,
                        _transferSettings.DataTransferType, conflict.Table.FullName, column.Name);
            }

            // When the database supports FK cascade, this panel is hidden. Otherwise it stays
            // visible, and the double-click handler does nothing.
            ConflictPanel.Visibility = _transferSettings.Database.SupportsFkCascade ? Visibility.Hidden : Visibility.Visible;

            RowsInConflictDataGrid.ItemsSource = _conflicts;

            // Preselecting the first conflict drives the column styling below. For an empty
            // sequence this sets null and nothing is selected.
            RowsInConflictDataGrid.SelectedItem = _conflicts.FirstOrDefault();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// RowsInConflictDataGrid the on mouse double click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="MouseButtonEventArgs" /> instance containing the event data.
        /// </param>
        private void RowsInConflictDataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Resolving only happens when the database supports FK cascade, the reverse of the
            // ConflictPanel visibility.
            if (!_transferSettings.Database.SupportsFkCascade)
                return;

            var conflict = RowsInConflictDataGrid.SelectedItem as ConstraintConflict;
            if (conflict == null)
                return;

            // A row must also be chosen in TransferTableView. Without one, the double-click is
            // ignored.
            var selectedRow = TransferTableView.SelectedItem as TransferRow;
            if (selectedRow == null)
                return;

            if (conflict.ConstraintInfo.ConstraintType == zalnomex.DbTransfer.Shared.Model.Database.ConstraintType.ForeignKey)
            {
                var constraint = conflict.ConstraintInfo as ForeignKeyConstraintInfo;
                var parentTable = constraint.ParentTable.FullName;
                var refTable = constraint.ReferencedTable.FullName;
                // Only the first parent and referenced column are used, so for a multi-column key
                // the other columns play no part here.
                var parentColumn = constraint.ParentColumns.First().Name;
                var refColumn = constraint.ReferencedColumns.First().Name;

                TransferColumn column = null;
                if (string.Equals(conflict.Table.FullName, parentTable))
                {
                    if (conflict.Table.Columns.ContainsKey(parentColumn))
                    {
                        column = conflict.Table.Columns[parentColumn];
                    }
                }
                // For a self-referencing key both checks match, and the referenced column
                // overwrites the parent column. If neither matches, column stays null when passed
                // on.
                if (string.Equals(conflict.Table.FullName, refTable))
                {
                    if (conflict.Table.Columns.ContainsKey(refColumn))
                    {
                        column = conflict.Table.Columns[refColumn];
                    }
                }

                TransferMethods.ProcessForeignKeyConstraint(_transferSettings.Database, conflict.Table, selectedRow, column);
                return;
            }

            // Every constraint type other than ForeignKey is handled as user-defined.
            TransferMethods.ProcessUserDefinedConstraint(_transferSettings.Database, conflict.Table, selectedRow);
        }


        /// <summary>
        /// RowsInConflictDataGrid the on generating column.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="GridViewColumnEventArgs" /> instance containing the event data.
        /// </param>
        private void RowsInConflictDataGrid_OnGeneratingColumn(object sender, GridViewColumnEventArgs e)
        {
            // Styling follows whichever conflict is selected while the columns are generated.
            // Header text is matched to column names with a case-sensitive ordinal comparison.
            var constraint = RowsInConflictDataGrid.SelectedItem as ConstraintConflict;
            if (constraint == null)
                return;

            if (constraint.ConstraintInfo.ConstraintType != zalnomex.DbTransfer.Shared.Model.Database.ConstraintType.ForeignKey)
            {
                return;
            }

            var keyConstraint = constraint.ConstraintInfo as ForeignKeyConstraintInfo;
            if (string.Equals(keyConstraint.ParentTable.FullName, constraint.Table.FullName) &&
                keyConstraint.ParentColumns.Any(q => string.Equals(q.Name, e.Column.Header.ToString())))
            {
                // TryFindResource returns null for a missing key, which leaves the default cell
                // style.
                e.Column.CellStyle = (Style)TryFindResource("Gruvbox.GridViewCell.IntegrityDependant");
                return;
            }

            if (string.Equals(keyConstraint.ReferencedTable.FullName, constraint.Table.FullName) &&
                keyConstraint.ReferencedColumns.Any(q => string.Equals(q.Name, e.Column.Header.ToString())))
                e.Column.CellStyle = (Style)TryFindResource("Gruvbox.GridViewCell.IntegrityDependant");
        }
        #endregion
    }
}
