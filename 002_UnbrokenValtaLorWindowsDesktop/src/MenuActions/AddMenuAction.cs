using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class AddMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            var vm = new AddEditGameViewModel(App.MainViewModel.SideBarViewModel.SelectedFilterType ==
                                              Data.FilterTypes.Platform
                                              && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root
                                                  .DataManager
                                                  .Settings
                                                  .SidebarAllText
                                              && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root
                                                  .DataManager
                                                  .Settings
                                                  .SidebarNoneText
                                              && App.MainViewModel.SideBarViewModel.SelectedFilterValue != Root
                                                  .DataManager
                                                  .Settings
                                                  .SidebarExistsText
                ? App.MainViewModel.SideBarViewModel.SelectedFilterValue
                : string.Empty);
            var wm = new Caliburn.Micro.WindowManager();
            wm.ShowDialog(vm);
        }

        public static void Go()
        {
            new AddMenuAction().OnSelect();
        }
    }
}
