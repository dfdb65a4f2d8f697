using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsGamesSuggestionPageView : UserControl
    {
        public OptionsGamesSuggestionPageView()
        {
            InitializeComponent();
        }
    }
}
