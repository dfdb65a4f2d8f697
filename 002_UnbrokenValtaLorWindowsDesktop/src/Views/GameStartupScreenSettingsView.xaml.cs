using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GameStartupScreenSettingsView : Window
    {
        public GameStartupScreenSettingsView()
        {
            InitializeComponent();
        }
    }
}
