/*
 * A modal text-entry dialog. The caller sets Text and Title; on load, Title becomes the prompt and
 * Text fills the box. OK copies the box back into Text, while Cancel leaves Text as it was.
 */
using System.Windows;

namespace zalnomex.DbTransfer.UserInterface.Views
{
    public partial class InputWindow : Window
    {
        public static DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(InputWindow), new PropertyMetadata(null));

        public InputWindow()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private void OkayButton_OnClick(object sender, RoutedEventArgs e)
        {
            Text = InputBox.Text;
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return this value.
            DialogResult = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InputBox.Text = Text;
            PromptLabel.Text = Title;

            InputBox.Focus();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
