/*
 * Binding converter that halves a double, for example 300 becomes 150, for one-way bindings only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RtUICtrlLib
{
    public class CenterConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be a boxed double; an int or null fails this unboxing cast.
            return (double)value / 2;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
