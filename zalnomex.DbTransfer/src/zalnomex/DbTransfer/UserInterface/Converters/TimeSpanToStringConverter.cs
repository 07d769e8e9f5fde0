/*
 * Turns a TimeSpan into a short text such as "1d 5m 3s" for WPF bindings. Any other input yields
 * DependencyProperty.UnsetValue, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using App;


namespace zalnomex.DbTransfer.UserInterface.Converters
{
    public class TimeSpanToStringConverter : IValueConverter
    {
        public TimeSpanToStringConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Declared outside the try so the catch can pass both locals to the logger.
            string text = default(string);
            TimeSpan timeSpan = default(TimeSpan);

            try
            {
                if (value is TimeSpan)
                {
                    text = string.Empty;
                    timeSpan = (TimeSpan)value;
                    // Each part is added only when positive and is separated by a space, so zero
                    // parts are skipped: 1 day, 0 h, 5 min, 3 s gives "1d 5m 3s". Milliseconds are
                    // dropped, and a negative span has no positive part, so it gives an empty
                    // string.
                    if (timeSpan.Days > 0)
                        text += string.Format("{0}d", timeSpan.Days);

                    if (timeSpan.Hours > 0)
                    {
                        if (text.Length > 0)
                            text += " ";
                        text += string.Format("{0}h", timeSpan.Hours);
                    }

                    if (timeSpan.Minutes > 0)
                    {
                        if (text.Length > 0)
                            text += " ";
                        text += string.Format("{0}m", timeSpan.Minutes);
                    }

                    if (timeSpan.Seconds > 0)
                    {
                        if (text.Length > 0)
                            text += " ";
                        text += string.Format("{0}s", timeSpan.Seconds);
                    }

                    // A span under one second has every part at zero, so text is still empty here.
                    // Only spans strictly between 500 ms and 1 s become "<1s"; shorter ones stay
                    // empty.
                    if (timeSpan > TimeSpan.FromMilliseconds(500) && timeSpan < TimeSpan.FromSeconds(1))
                        text = "<1s";

                    return text;
                }
                else
                    return DependencyProperty.UnsetValue;
            }
            catch (Exception exc)
            {
                // Logs the exception with all inputs and locals, then rethrows it unchanged.
                ExceptionLogger.Handle(exc, this, value, targetType, parameter, culture, text, timeSpan);
                throw;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The binding is one-way only.
                throw new NotSupportedException();
            }
            catch (Exception exc)
            {
                ExceptionLogger.Report(exc, this, value, targetType, parameter, culture);
                throw;
            }
        }
    }
}
