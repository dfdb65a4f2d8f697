using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class FullscreenModelPreviewView : Window
    {
        public FullscreenModelPreviewView()
        {
            InitializeComponent();
        }
    }
}
