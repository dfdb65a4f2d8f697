/*
 * Opens the options dialog and, unless it was cancelled, pushes the new settings out to the open
 * views. Both OnSelect variants queue their work through Threading.Queue and reload data if
 * needed. They then build OptionsViewModel and show it modally inside Threading.Invoke at Input
 * priority, keeping MainViewModel.OptionsOpen set while the dialog is up. After it closes, they
 * rebuild colors, repopulate the side bar, raise change notifications for the fade brush and the
 * side bar and details font properties, and re-initialize KeyboardAutomation. The generic variant
 * first moves the dialog to the page of type T; Go and Go<T> are the static entry points.
 */
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions;

public class OptionsMenuAction
    : MenuActionBase
{
    public override void OnSelect()
    {
        // The whole sequence is queued as one unit, and the WaitCursor scope spans the reload, the
        // dialog and the refresh that follows.
        Threading.Queue(() =>
            {
                using (new WaitCursor())
                {
                    // Data is reloaded before the view model is built, so the dialog starts from
                    // current values.
                    Root.DataManager.ReloadIfNeeded();

                    // The variable stays null until the Invoke callback runs, so the cancel check
                    // below depends on Threading.Invoke finishing that callback before it returns.
                    OptionsViewModel viewModel = null;
                    Threading.Invoke(() =>
                        {
                            var manager = new WindowManager();
                            viewModel = new OptionsViewModel();
                            // OptionsOpen brackets the modal ShowDialog call, which returns only
                            // when the window closes, so the flag is true exactly while the dialog
                            // is shown.
                            App.MainViewModel.OptionsOpen = true;
                            manager.ShowDialog(viewModel);
                            App.MainViewModel.OptionsOpen = false;
                        },
                        priority: DispatcherPriority.Input
                    );

                    // A cancelled dialog leaves colors, fonts and keyboard bindings untouched, and
                    // leaving the using block still disposes the WaitCursor.
                    if (viewModel.IsCancelled)
                    {
                        return; // Don't apply changes
                    }

                    // Colors are rebuilt first so that NotifyColors and the repopulated side bar
                    // pick up the new values.
                    ViewModelBase.InitializeColors();
                    App.MainViewModel.NotifyColors();
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, true);

                    // Each notification makes bindings re-read that property. The null-conditional
                    // chains skip a line when the side bar or details view model is absent.
                    App.MainViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.BackgroundFadeBrush);
                    App.MainViewModel?.SideBarViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.SideBarViewModel.FontFamily);
                    App.MainViewModel?.SideBarViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.SideBarViewModel.FontSize);
                    App.MainViewModel?.SideBarViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.SideBarViewModel.FontWeight);
                    App.MainViewModel?.SideBarViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.SideBarViewModel.FontStyle);

                    // The large, small and title font groups each raise family, size, weight and
                    // style separately, which gives twelve notifications.
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.LargeFontFamily);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.LargeFontSize);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.LargeFontWeight);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.LargeFontStyle);

                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.SmallFontFamily);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.SmallFontSize);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.SmallFontWeight);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.SmallFontStyle);

                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.TitleFontFamily);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.TitleFontSize);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.TitleFontWeight);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.TitleFontStyle);

                    // Keyboard automation is set up again with the pause and screenshot key
                    // settings and the main view model's GamePause state, so keys changed in the
                    // dialog are passed on. The other arguments are fixed at false and 0.
                    KeyboardAutomation.Initialize(
                        false,
                        0,
                        0,
                        0,
                        0,
                        0,
                        Root.DataManager.Settings.KeyboardGamePause,
                        0,
                        App.MainViewModel.GamePause,
                        App.MainViewModel.GamePauseValid,
                        Root.DataManager.Settings.KeyboardScreenshot,
                        0
                    );
                }
            }
        );
    }

    /// <summary>
    /// Follows the same flow as OnSelect, except that the dialog opens on the page of type T and
    /// the side bar repopulation passes false as its last argument.
    /// </summary>
    private void OnSelect<T>()
            where T : OptionsPageViewModelBase
    {
        Threading.Queue(() =>
            {
                using (new WaitCursor())
                {
                    Root.DataManager.ReloadIfNeeded();

                    OptionsViewModel model = null;
                    Threading.Invoke(() =>
                        {
                            var manager = new WindowManager();
                            model = new OptionsViewModel();
                            // GoToPage<T> runs before the dialog is shown, so the window opens
                            // already on the requested page.
                            model.GoToPage<T>();
                            App.MainViewModel.OptionsOpen = true;
                            // The dialog is shown through a second Invoke nested in the first,
                            // also at Input priority. OptionsOpen is reset only after this inner
                            // call returns.
                            Threading.Invoke(() => manager.ShowDialog(model),
                                priority: DispatcherPriority.Input
                            );
                            App.MainViewModel.OptionsOpen = false;
                        },
                        priority: DispatcherPriority.Input
                    );

                    // A cancelled dialog skips the refresh below, as in OnSelect.
                    if (model.IsCancelled)
                    {
                        return;
                    }
                    
                    // The refresh from here down repeats OnSelect's, so any new notification must
                    // be added to both methods.
                    ViewModelBase.InitializeColors();
                    App.MainViewModel.NotifyColors();
                    App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, false);

                    App.MainViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.BackgroundFadeBrush);
                    App.MainViewModel?.SideBarViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.SideBarViewModel.FontFamily);
                    App.MainViewModel?.SideBarViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.SideBarViewModel.FontSize);
                    App.MainViewModel?.SideBarViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.SideBarViewModel.FontWeight);
                    App.MainViewModel?.SideBarViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.SideBarViewModel.FontStyle);

                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.LargeFontFamily);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.LargeFontSize);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.LargeFontWeight);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.LargeFontStyle);

                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.SmallFontFamily);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.SmallFontSize);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.SmallFontWeight);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.SmallFontStyle);

                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.TitleFontFamily);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.TitleFontSize);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.TitleFontWeight);
                    App.MainViewModel?.GameDetailsViewModel?.NotifyOfPropertyChange(() => App.MainViewModel.GameDetailsViewModel.TitleFontStyle);

                    // Keyboard automation is re-initialized with the same arguments as in
                    // OnSelect, using the key settings just saved.
                    KeyboardAutomation.Initialize(
                        false,
                        0,
                        0,
                        0,
                        0,
                        0,
                        Root.DataManager.Settings.KeyboardGamePause,
                        0,
                        App.MainViewModel.GamePause,
                        App.MainViewModel.GamePauseValid,
                        Root.DataManager.Settings.KeyboardScreenshot,
                        0
                    );
                }
            }
        );
    }

    /// <summary>
    /// This entry point opens the dialog on its default page.
    /// </summary>
    public static void Go()
    {
        new OptionsMenuAction()
            .OnSelect();
    }

    /// <summary>
    /// T picks the options page to open and must derive from OptionsPageViewModelBase.
    /// </summary>
    public static void Go<T>()
            where T : OptionsPageViewModelBase
    {
        new OptionsMenuAction()
            .OnSelect<T>();
    }
}
