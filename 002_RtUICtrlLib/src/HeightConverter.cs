/*
 * One-way binding converter that returns a quarter of a double, for example 200 gives 50;
 * ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RtUICtrlLib
{
    public class HeightConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes value as double, so any other type throws.
            return (double)value / 4;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
