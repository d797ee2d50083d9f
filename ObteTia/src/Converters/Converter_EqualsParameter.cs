using System;
using System.Globalization;
using System.Windows.Data;

namespace ObteTia.Converters
{
    /// <summary>
    /// Binds a group of radio buttons to one number: a button is checked when the number equals its
    /// ConverterParameter, and checking it sets the number to that parameter.
    /// </summary>
    public class Converter_EqualsParameter : IValueConverter
    {
        /// <summary>
        /// True when the value equals the parameter
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value) == System.Convert.ToString(parameter);
        }

        /// <summary>
        /// The parameter as a number when the button is checked; nothing otherwise
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? System.Convert.ToInt32(parameter) : Binding.DoNothing;
        }
    }
}
