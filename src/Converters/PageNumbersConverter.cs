using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CydeTra.Converters
{
    /// <summary>
    /// Turns a page count into the page numbers 1 to count, for buttons whose parameter is an int.
    /// </summary>
    public class PageNumbersConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Enumerable.Range(1, Math.Max(0, (int)value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
