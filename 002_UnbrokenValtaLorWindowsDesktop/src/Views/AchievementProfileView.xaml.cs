using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class AchievementProfileView : Window
    {
        public AchievementProfileView()
        {
            InitializeComponent();
        }
    }
}
