/*
 * Maps a value to a Visibility: a string that lacks "intel", compared without regard to case,
 * gives Collapsed. Null, values that are not strings, and strings that contain it give Visible.
 * Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace PCSteward.Converters
{
    public class ProcessorTileVisibility : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                if (((string)value).IndexOf("intel", StringComparison.OrdinalIgnoreCase) < 0) return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
