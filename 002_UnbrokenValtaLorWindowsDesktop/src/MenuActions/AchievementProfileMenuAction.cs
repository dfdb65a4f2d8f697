using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class AchievementProfileMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            var wm = new Caliburn.Micro.WindowManager();
            var vm = new AchievementProfileViewModel();
            Threading.Invoke(() =>
            {
                wm.ShowDialog(vm);
            }, DispatcherPriority.Input);
        }

        public static void Go()
        {
            new AchievementProfileMenuAction().OnSelect();
        }
    }
}
