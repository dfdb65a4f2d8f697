/*
 * Converts a binding parameter into a sort-direction glyph for WPF. When the parameter matches
 * MainViewModel.ArrangeBy, it returns one of two glyphs chosen by MainViewModel.ArrangeByDesc, and
 * otherwise null; the bound value is never read.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ValtaLor.States
{
	internal class ClassAnnotation : IValueConverter
	{
		/// <summary>
		/// A fresh TextBlock is built on each call because a WPF element can have only one parent.
		/// </summary>
		private static TextBlock CreateAscendingIcon() =>
			new TextBlock { Text = "\uE70E", FontFamily = new FontFamily("Segoe MDL2 Assets"), VerticalAlignment = System.Windows.VerticalAlignment.Center };

		private static TextBlock CreateDescendingIcon() =>
			new TextBlock { Text = "\uE70D", FontFamily = new FontFamily("Segoe MDL2 Assets"), VerticalAlignment = System.Windows.VerticalAlignment.Center };

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Trimming stops stray XAML whitespace from defeating the ordinal match below.
			var input = parameter?.ToString()?.Trim();

			if (!String.IsNullOrWhiteSpace(input) && String.Equals(input, MainViewModel.ArrangeBy))
			{
				return MainViewModel.ArrangeByDesc
					? CreateDescendingIcon() as object
					: CreateAscendingIcon() as object;
			}

			// Any other or empty parameter shows no glyph.
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			throw new NotImplementedException();
	}
}
