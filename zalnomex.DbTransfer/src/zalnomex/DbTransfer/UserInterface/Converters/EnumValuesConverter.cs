using System;
using System.Globalization;
using System.Windows.Data;

namespace zalnomex.DbTransfer.UserInterface.Converters
{
    /// <summary>
    /// Turns an enum type into its values, for a ComboBox's ItemsSource; null for anything else.
    /// </summary>
    public class EnumValuesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = value as Type;
            return type != null && type.IsEnum ? Enum.GetValues(type) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
