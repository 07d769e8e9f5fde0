using System.Windows;

namespace zalnomex.DbTransfer.UserInterface.Views
{
    /// <summary>
    /// Shows an error message and its details; Close (or Escape) ends ShowDialog with false.
    /// </summary>
    public partial class ExceptionDialog : Window
    {
        public ExceptionDialog(string message, string details)
        {
            InitializeComponent();
            Owner = Application.Current == null ? null : Application.Current.MainWindow;
            MessageTextBlock.Text = message;
            DetailsTextBox.Text = details;
        }
    }
}
