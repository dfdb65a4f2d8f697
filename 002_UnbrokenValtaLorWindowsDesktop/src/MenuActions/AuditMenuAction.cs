using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class AuditMenuAction : DownloadMetadataAndMediaMenuAction
    {
        private readonly string platformName;

        public AuditMenuAction(string platform) : base(null, null)
        {
            platformName = platform;
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (App.MainViewModel.WorkingVisible)
                {
                    MessageBoxManager.ShowError(Properties.Strings.ErrorExistingProcessRunning);
                    return;
                }

                Data.Platform platform;
                if (!string.IsNullOrWhiteSpace(platformName))
                {
                    platform = (Platform) Root.DataManager.Platforms.GetOrAdd(platformName,
                        s => new Platform(s));
                }
                else
                {
                    platform = null;
                }

                Search.RomFiles.PopulateFiles();

                var vm = new AuditViewModel(platform);
                var wm = new Caliburn.Micro.WindowManager();
                wm.ShowWindow(vm);

                App.MainViewModel.SideBarViewModel.Repopulate(true, forceAll: true);
            }
        }
    }
}
