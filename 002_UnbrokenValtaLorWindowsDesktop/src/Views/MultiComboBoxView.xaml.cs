using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class MultiComboBoxView : UserControl
    {
        public MultiComboBoxView()
        {
            InitializeComponent();
        }
    }
}
