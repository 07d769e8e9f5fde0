namespace zalnomex.DbTransfer.UserInterface.Controls
{
    using System.Collections;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Telerik.Windows.Controls;
    using zalnomex.DbTransfer.Shared.Model;

    /// <summary>
    /// Shows the rows of a TransferTable (its ItemsSource): one read-only column per table
    /// column, in the table's column order, so Columns[i] is the table's column i. Each column is
    /// announced through GeneratingColumn as it is made; SelectedItem is a TransferRow.
    /// </summary>
    public class TransferTableGridView : RadGridView
    {
        public TransferTableGridView()
        {
            AutoGenerateColumns = false;
            IsReadOnly = true;
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            Columns.Clear();
            var table = newValue as TransferTable;
            if (table == null)
                return;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                var column = new DataGridTextColumn { Header = table.Columns[i].Name, Binding = new Binding("ItemArray[" + i + "]") };
                Columns.Add(column);
                OnAutoGeneratingColumn(new DataGridAutoGeneratingColumnEventArgs(table.Columns[i].Name, typeof(object), column));
            }
        }
    }
}
