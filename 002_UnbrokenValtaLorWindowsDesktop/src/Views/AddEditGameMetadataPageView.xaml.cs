using System.Windows.Controls;
using System.Windows.Input;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AddEditGameMetadataPageView : UserControl
    {
        public AddEditGameMetadataPageView()
        {
            InitializeComponent();
        }

        // The platform is taken when the box loses focus (not per key: a partial name would set its emulator), and on Enter,
        // before the dialog's default button saves the game
        private void PlatformKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                ((ComboBox)sender).GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
        }
    }
}
