using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class GamePauseScreenSettingsView : Window
    {
        public GamePauseScreenSettingsView()
        {
            InitializeComponent();
        }
    }
}
