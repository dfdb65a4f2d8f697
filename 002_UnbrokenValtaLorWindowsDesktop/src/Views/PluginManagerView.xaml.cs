namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class PluginManagerView
    {
        public PluginManagerView()
        {
            InitializeComponent();
        }
    }
}
