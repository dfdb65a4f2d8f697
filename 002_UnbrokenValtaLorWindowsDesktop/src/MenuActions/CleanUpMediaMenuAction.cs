/*
 * Runs a two-step media clean-up for one platform or with no platform set. An options dialog
 * collects which media kinds to scan and whether to scan rough, and a grid dialog then receives
 * those choices. Nothing starts while another working process is visible. The sidebar is
 * repopulated after the grid closes or after any failure.
 */
using Caliburn.Micro;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class CleanUpMediaMenuAction : MenuActionBase
    {
        private readonly Unbroken.ValtaLor.Windows.Data.Platform _Platform;

        /// <summary>
        /// The name must match exactly. A null, blank or unknown name, or a match that is not the
        /// Windows data Platform type, leaves _Platform null, and that null is passed to both view
        /// models.
        /// </summary>
        public CleanUpMediaMenuAction(string platform = null)
        {
            _Platform = string.IsNullOrWhiteSpace(platform) ? null : Root.DataManager.Platforms.Values.FirstOrDefault(p => p.Name == platform) as Unbroken.ValtaLor.Windows.Data.Platform;
        }

        public override void OnSelect()
        {
            if (App.MainViewModel.WorkingVisible)
            {
                MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
            }
            else
            {
                try
                {
                    var optionsViewModel = new CleanUpMediaViewModel(_Platform);
                    var windowManager = new WindowManager();
                    windowManager.ShowDialog(optionsViewModel);
                    if (!optionsViewModel.Cancelled)
                    {
                        Root.DataManager.ReloadIfNeeded();
                        var gridViewModel = new CleanUpMediaGridViewModel(optionsViewModel.Images, optionsViewModel.Videos, optionsViewModel.Manuals, optionsViewModel.Music, optionsViewModel.ScanRough, _Platform);
                        windowManager.ShowDialog(gridViewModel);
                        App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from either dialog or from the reload ends up here, and the
                    // sidebar is still refreshed so it shows whatever the clean-up had already
                    // changed.
                    MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorOccurredWhileCleaningUpImages, ex.Message));
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true);
                }
            }
        }

        public static void Go()
        {
            new CleanUpMediaMenuAction().OnSelect();
        }

        public static void Go(string platformName)
        {
            new CleanUpMediaMenuAction(platformName).OnSelect();
        }
    }
}
