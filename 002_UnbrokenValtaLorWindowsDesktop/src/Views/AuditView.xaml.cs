namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AuditView
    {
        public AuditView()
        {
            InitializeComponent();
        }
    }
}
