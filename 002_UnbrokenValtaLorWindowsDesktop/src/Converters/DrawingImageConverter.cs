using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Media;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.Converters
{
    /// <summary>Shows a System.Drawing image (a badge's icon) in a WPF image; each image is converted once.</summary>
    public class DrawingImageConverter : IValueConverter
    {
        private static readonly ConditionalWeakTable<System.Drawing.Image, ImageSource> s_Sources = new ConditionalWeakTable<System.Drawing.Image, ImageSource>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is System.Drawing.Image image ? s_Sources.GetValue(image, ContentViewModelBase.GetIconSource) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
