using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsLedBlinkyView : UserControl
    {
        public OptionsLedBlinkyView()
        {
            InitializeComponent();
        }
    }
}
