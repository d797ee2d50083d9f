/*
 * Merges the values of a WPF multi-binding into one object array so that a single command
 * parameter can carry several values. As a markup extension it lets XAML use one shared static
 * instance without a resource entry. Conversion runs one way only, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;


namespace ObteTia.Converters
{
    /// <summary>
    /// Used to pass multiple parameters to a command
    /// </summary>
    public class Converter_MultipleCommandParameters : MarkupExtension, IMultiValueConverter
    {
        //NOTE: The converted value will be an ARRAY.

        private static Converter_MultipleCommandParameters _converter;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ToArray copies the values, so the command receives its own array.
            return values.ToArray();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_converter == null)
            {
                _converter = new Converter_MultipleCommandParameters();
            }

            return _converter;
        }
    }
}
