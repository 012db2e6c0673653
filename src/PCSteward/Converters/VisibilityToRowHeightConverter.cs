/*
 * Turns a Visibility into a row height: Collapsed gives 575, and Visible, Hidden, null or any
 * other value gives 55. Converting back always yields Visible, whatever the height.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace PCSteward.Converters
{
    public class VisibilityToRowHeightConverter :IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value!=null && value is Visibility && ((Visibility)value) == Visibility.Collapsed) return 575;
            return 55 ;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Visible;
        }
        
    }
}
