using System.ComponentModel;
using System.Windows;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class WizardView : Window
    {
        public WizardView()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            (DataContext as WizardViewModel)?.OnWindowClosing();
        }
    }
}
