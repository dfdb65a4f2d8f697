using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Desktop.Converters;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameImagesPageView : UserControl
    {
        public AddEditGameImagesPageView()
        {
            InitializeComponent();
        }

        // Shows the picture read at once (ImagePathConverter), so that a removed one is not held open and OK can delete it.
        private void OnImageLoaded(object sender, RoutedEventArgs e)
        {
            var image = (Image)sender;
            image.Source = new ImagePathConverter().Convert((image.DataContext as ImageData)?.Path, typeof(ImageSource), null, CultureInfo.CurrentCulture) as ImageSource;
        }
    }
}
