using System.Windows.Controls;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsGamePausePageView : UserControl
    {
        public OptionsGamePausePageView()
        {
            InitializeComponent();
        }

        private void OnPauseKeyDown(object sender, KeyEventArgs e)
        {
            (DataContext as OptionsGamePausePageViewModel)?.SetPauseKey(e.Key == Key.System ? e.SystemKey : e.Key);
            e.Handled = true;
        }
    }
}
