using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace zalnomex.DbTransfer.Shared.UI.Controls
{
    /// <summary>
    /// A Button that shows an icon beside its text. When IconPath or Text is set, the content is
    /// the icon (IconWidth x IconHeight) followed by Text; otherwise Content is shown as given.
    /// IconPath is a pack path such as "/Assembly;component/Images/Accept_16.png"; an image that
    /// cannot be loaded is left out, so the text alone is shown.
    /// </summary>
    public class IconButton : Button
    {
        public static readonly DependencyProperty IconPathProperty =
            DependencyProperty.Register("IconPath", typeof(string), typeof(IconButton), new PropertyMetadata(null, OnIconOrTextChanged));

        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth", typeof(double), typeof(IconButton), new PropertyMetadata(16.0, OnIconOrTextChanged));

        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register("IconHeight", typeof(double), typeof(IconButton), new PropertyMetadata(16.0, OnIconOrTextChanged));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(IconButton), new PropertyMetadata(null, OnIconOrTextChanged));

        public string IconPath
        {
            get { return (string)GetValue(IconPathProperty); }
            set { SetValue(IconPathProperty, value); }
        }

        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void OnIconOrTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IconButton)d).BuildContent();
        }

        private void BuildContent()
        {
            if (IconPath == null && Text == null)
                return;

            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            if (!string.IsNullOrEmpty(IconPath))
            {
                try
                {
                    Uri uri = IconPath.StartsWith("/", StringComparison.Ordinal)
                        ? new Uri("pack://application:,,," + IconPath)
                        : new Uri(IconPath, UriKind.RelativeOrAbsolute);
                    panel.Children.Add(new Image
                    {
                        Source = new BitmapImage(uri),
                        Width = IconWidth,
                        Height = IconHeight,
                        Margin = new Thickness(0, 0, 4, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    });
                }
                catch (IOException)
                {
                    // the image is missing: the text alone is shown
                }
            }
            if (Text != null)
                panel.Children.Add(new TextBlock { Text = Text, VerticalAlignment = VerticalAlignment.Center });

            Content = panel;
        }
    }
}
