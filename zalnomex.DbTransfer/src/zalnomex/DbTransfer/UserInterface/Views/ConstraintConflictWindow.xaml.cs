/*
 * Shows the conflicts a transfer reports in a modal window and lets the user act on them. The
 * static ShowDialog stores the conflicts and settings before the window opens, so the Loaded
 * handler can attach table and column settings from the mapping and bind the conflict list.
 * Double-clicking a conflict sends its failing query and the row picked in the transfer table to
 * either the foreign-key or the user-defined routine. Column generation highlights the columns
 * that belong to a selected foreign key.
 */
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

        /// <summary>
        /// Set only by the static ShowDialog. On Loaded it is enumerated three times (loop,
        /// binding, first selection), so a lazy sequence would be evaluated more than once.
        /// </summary>
        private IEnumerable<ConstraintConflict> _conflicts;
        private TransferSettings _transferSettings;

        #endregion

        public ConstraintConflictWindow()
        {
            InitializeComponent();
        }

        public static void ShowDialog(IEnumerable<ConstraintConflict> conflicts, TransferSettings transferSettings)
        {
            // Making the main window the Owner keeps the dialog above it.
            var window = new ConstraintConflictWindow { Owner = Application.Current.MainWindow };
            window._conflicts = conflicts;
            window._transferSettings = transferSettings;
            // The fields are assigned before this call because Loaded fires during it, and the
            // call blocks until the window closes.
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
                // The table settings are looked up by the query's full name, and each column's
                // settings by that name plus the column name, before the list is bound.
                conflict.FailingSqlQuery.Settings = TransferMethods.GetTableSettings(_transferSettings.Mapping, conflict.FailingSqlQuery.FullName);

                foreach (var column in conflict.FailingSqlQuery.Columns)
                    column.Settings = TransferMethods.GetColumnSettings(_transferSettings.Mapping, conflict.FailingSqlQuery.FullName, column.Name);
            }

            // When the transfer writes the foreign keys, this panel is hidden. Otherwise it stays
            // visible, and the double-click handler does nothing.
            ConflictPanel.Visibility = _transferSettings.Mapping.Options.TransferForeignKeys ? Visibility.Hidden : Visibility.Visible;

            RowsInConflictDataGrid.ItemsSource = _conflicts;

            // This gives an initial selection. On an empty list FirstOrDefault yields null and
            // nothing is selected.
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
            // Resolving only happens when the transfer writes the foreign keys, the reverse of the
            // ConflictPanel visibility.
            if (!_transferSettings.Mapping.Options.TransferForeignKeys)
                return;

            var conflict = RowsInConflictDataGrid.SelectedItem as ConstraintConflict;
            if (conflict == null)
                return;

            // A row must also be chosen in the transfer table; without one the double-click does
            // nothing.
            var selectedRow = TransferTableView.SelectedItem as TransferRow;
            if (selectedRow == null)
                return;

            if (conflict.Constraint.ConstraintType == zalnomex.DbTransfer.Shared.Model.Database.ConstraintType.ForeignKey)
            {
                var constraint = conflict.Constraint as ForeignKeyConstraintInfo;
                var parentTable = constraint.Table.Name;
                var refTable = constraint.ReferenceTable.Name;
                // Only the first column on each side is used, so in a composite key the remaining
                // columns are not matched.
                var parentColumn = constraint.Columns.First().Name;
                var refColumn = constraint.ReferenceColumns.First().Name;

                // Column stays null when the failing query is neither the parent nor the
                // referenced table, or lacks the key column. If both names match, the referenced
                // column wins because it is checked second. For example, a self-referencing key
                // Orders(ParentId -> Id) picks Id.
                TransferColumn column = null;
                if (string.Equals(conflict.FailingSqlQuery.FullName, parentTable))
                {
                    if (conflict.FailingSqlQuery.Columns.ContainsKey(parentColumn))
                    {
                        column = conflict.FailingSqlQuery.Columns[parentColumn];
                    }
                }
                if (string.Equals(conflict.FailingSqlQuery.FullName, refTable))
                {
                    if (conflict.FailingSqlQuery.Columns.ContainsKey(refColumn))
                    {
                        column = conflict.FailingSqlQuery.Columns[refColumn];
                    }
                }

                TransferMethods.ProcessForeignKeyConstraint(conflict.FailingSqlQuery, selectedRow, column);
                // Items.Refresh re-reads the row collection so the view shows whatever the
                // processing call changed.
                TransferTableView.Items.Refresh();
                return;
            }

            // Every constraint that is not a foreign key goes to this routine, which gets no
            // column.
            TransferMethods.ProcessUserDefinedConstraint(conflict.FailingSqlQuery, selectedRow);
            TransferTableView.Items.Refresh();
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
        private void TransferTableView_OnGeneratingColumn(object sender, GridViewColumnEventArgs e)
        {
            // Styling depends on the conflict selected when the columns are generated. With none
            // selected, or with a non-foreign-key constraint, the columns keep their default
            // style.
            var conflict = RowsInConflictDataGrid.SelectedItem as ConstraintConflict;
            if (conflict == null)
                return;

            if (conflict.Constraint.ConstraintType != zalnomex.DbTransfer.Shared.Model.Database.ConstraintType.ForeignKey)
            {
                return;
            }

            var keyConstraint = conflict.Constraint as ForeignKeyConstraintInfo;
            // A generated column is matched by its header text against the key's columns when the
            // failing query is the parent table.
            if (string.Equals(keyConstraint.Table.Name, conflict.FailingSqlQuery.FullName) &&
                keyConstraint.Columns.Any(q => string.Equals(q.Name, e.Column.Header.ToString())))
            {
                e.Column.CellStyle = (Style)TryFindResource("Gruvbox.GridViewCell.IntegrityDependant");
                return;
            }

            // The same check is made for the referenced side. TryFindResource returns null for a
            // missing key, which leaves the default cell style.
            if (string.Equals(keyConstraint.ReferenceTable.Name, conflict.FailingSqlQuery.FullName) &&
                keyConstraint.ReferenceColumns.Any(q => string.Equals(q.Name, e.Column.Header.ToString())))
                e.Column.CellStyle = (Style)TryFindResource("Gruvbox.GridViewCell.IntegrityDependant");
        }
        #endregion
    }
}
