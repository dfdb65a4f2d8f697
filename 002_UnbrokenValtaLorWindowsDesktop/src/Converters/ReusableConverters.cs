/*
 * Value converters for XAML bindings that turn a bound value into a bool, an opacity or a grid
 * length by comparing string forms or parsing the converter parameter. Only the grid length
 * converter maps a value back.
 */
using System;
using System.Collections;
using System.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.Converters
{
    /// <summary>
    /// Gives true when any element of the bound collection has the same string form as the
    /// parameter, compared ordinally and case-sensitively, with a null element counted as an empty
    /// string. A string value is itself enumerable, so "abc" with parameter "b" gives true.
    /// </summary>
    public class ContainsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is not IEnumerable items)
                return false;

            if (parameter is not null)
            {
                var itemString = parameter?.ToString() ?? string.Empty;

                foreach (var element in items)
                {
                    var elementString = element?.ToString() ?? string.Empty;
                    if (string.Equals(elementString, itemString))
                        return true;
                }

                return false;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
    }

    public class DisabledOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed true gives full opacity; false, null or any non-bool value falls
            // through to the parameter.
            if (value is bool v && v == true)
                return 1;

            // The parameter is parsed with the invariant culture, so "0.25" gives 0.25 whatever
            // the UI culture; a missing or unparsable parameter gives 0.4.
            return double.TryParse(parameter?.ToString() ?? string.Empty, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var opacity) ? opacity : 0.4;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
    }

    public class IsSameValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null on either side becomes an empty string, so null matches ""; an int 3 and
            // parameter "3" match because both compare ordinally as "3".
            string valueString = value?.ToString() ?? string.Empty;
            string parameterString = parameter?.ToString() ?? string.Empty;

            return string.Equals(valueString, parameterString);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
    }

    /// <summary>A size in pixels as a grid row's or column's length, and back (a splitter's drag hands the new length back to the size).</summary>
    public class DoubleToGridLengthConverter : IValueConverter
    {
        /// <summary>
        /// Anything but a double, such as an int or null, becomes a zero-pixel length.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => new System.Windows.GridLength(value is double pixels ? pixels : 0);

        /// <summary>
        /// Only the number is kept, so a star length of 2* comes back as 2.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => value is System.Windows.GridLength length ? length.Value : 0D;
    }
}
