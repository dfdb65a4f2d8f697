/*
 * Shows a sort-direction icon for the column whose name is passed as the converter parameter,
 * reading the current sort key and direction from App's static MainViewModel rather than from the
 * bound value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using static Unbroken.ValtaLor.Windows.Desktop.App;

namespace ValtaLor.Listeners
{
    public class SortDirectionIconConverter : IValueConverter
    {
        /// <summary>
        /// Each call builds a new TextBlock because a WPF element can have only one parent.
        /// </summary>
        TextBlock CreateAscendingIcon() => new() { Text = "\uE70E", FontFamily = new FontFamily("Segoe MDL2 Assets"), VerticalAlignment = VerticalAlignment.Center };
        TextBlock CreateDescendingIcon() => new() { Text = "\uE70D", FontFamily = new FontFamily("Segoe MDL2 Assets"), VerticalAlignment = VerticalAlignment.Center };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string arrangeBy = parameter?.ToString()?.Trim();

            // The parameter is trimmed and compared ordinally, so " Name " matches "Name"; a
            // column that doesn't match gets null.
            if (!string.IsNullOrWhiteSpace(arrangeBy) && string.Equals(arrangeBy, MainViewModel.ArrangeBy))
                if (MainViewModel.ArrangeByDesc == false) return CreateAscendingIcon();
                else return CreateDescendingIcon();

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
    }
}
