using System.Collections.Generic;
using System.Linq;
using System.Windows;
using zalnomex.DbTransfer.Shared.Model;

namespace zalnomex.DbTransfer.UserInterface.Views
{
    /// <summary>
    /// Lists one row's values next to their column names.
    /// </summary>
    public partial class DataRowValueDetailsWindow : Window
    {
        public DataRowValueDetailsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the row of the table as a modal dialog over the main window.
        /// </summary>
        public static void Show(TransferTable table, TransferRow row)
        {
            var window = new DataRowValueDetailsWindow { Owner = Application.Current.MainWindow };
            window.ValuesGrid.ItemsSource = table.Columns.Select((c, i) => new KeyValuePair<string, object>(c.Name, row.ItemArray[i])).ToList();
            window.ShowDialog();
        }
    }
}
