namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsMappingsPageView
    {
        public OptionsMappingsPageView()
        {
            InitializeComponent();
        }
    }
}
