using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class EditAutoHotkeyScriptView : Window
    {
        public EditAutoHotkeyScriptView()
        {
            InitializeComponent();
        }
    }
}
