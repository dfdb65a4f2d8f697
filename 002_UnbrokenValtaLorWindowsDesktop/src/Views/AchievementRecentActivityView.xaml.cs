using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AchievementRecentActivityView : UserControl
    {
        public AchievementRecentActivityView()
        {
            InitializeComponent();
        }
    }
}
