namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class CleanUpMediaGridView
    {
        public CleanUpMediaGridView()
        {
            InitializeComponent();
        }
    }
}
