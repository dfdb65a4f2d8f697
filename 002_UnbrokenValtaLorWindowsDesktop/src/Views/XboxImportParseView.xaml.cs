using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class XboxImportParseView : UserControl
    {
        public XboxImportParseView()
        {
            InitializeComponent();
        }
    }
}
