using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsRetroAchievementsPageView : UserControl
    {
        public OptionsRetroAchievementsPageView()
        {
            InitializeComponent();
        }
    }
}
