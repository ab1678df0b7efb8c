/*
 * Internal one-way converter that negates a double, for example 40 gives -40, usable from markup
 * within this assembly; ConvertBack throws.
 */
using System;
using System.Windows.Data;

namespace RtUICtrlLib
{
    class InvertConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            return -(double)value;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotSupportedException();
        }


    }
}
