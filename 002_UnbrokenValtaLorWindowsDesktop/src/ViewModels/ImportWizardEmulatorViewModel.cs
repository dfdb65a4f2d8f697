/*
 * Runs the import wizard page where the user picks an emulator, and lets them add, edit or delete
 * emulators in the shared Root.DataManager store. Each add, edit or delete reloads the data,
 * saves, and rebuilds the sorted Emulators list through ReloadEmulators. Changing the selection
 * toggles the RetroArch options (the core list and the download flag) and rebuilds the plugin's
 * import actions as checkboxes inside the view's "EmulatorActions" StackPanel. If that happens
 * before a view is attached, the rebuild is deferred until AttachView. Validate blocks the page
 * while the core list is shown but no core is chosen.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Search;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ImportWizardEmulatorViewModel : WizardPageViewModelBase
    {

        #region Constructors

        /// <summary>
        /// skipPageFunc and backTypeFunc are not called here; OnActivated calls them on each
        /// activation, so their answers can change between visits.
        /// </summary>
        public ImportWizardEmulatorViewModel(Func<bool> skipPageFunc, Func<Type> backTypeFunc)
        {
            m_BackTypeFunc = backTypeFunc;
            m_SkipPageFunc = skipPageFunc;
            m_DownloadRetroArchCoreVisibility = Visibility.Collapsed;
            Title = Strings.LabelWhatEmulatorWouldYouLikeToUse;
            m_Emulators = new BindableCollection<Emulator>();
            m_Cores = new BindableCollection<String>();
            CoreVisibility = System.Windows.Visibility.Collapsed;
            // Runs last because it clears and fills m_Emulators, which must already exist.
            ReloadEmulators();
        }

        #endregion

        #region Fields

        private readonly Func<Boolean> m_SkipPageFunc;
        private readonly Func<Type> m_BackTypeFunc;
        private Boolean m_DownloadRetroArchCore;
        /// <summary>
        /// Set when RefreshEmulatorActions runs with no view; AttachView reads it to perform the
        /// missed rebuild.
        /// </summary>
        private Boolean m_RefreshActionsPending;
        private String m_Core;
        private Visibility m_CoreVisibility;
        private Visibility m_DownloadRetroArchCoreVisibility;
        private Emulator m_Emulator;
        private readonly BindableCollection<String> m_Cores;
        private List<EmulatorImportAction> m_EmulatorActions;
        private readonly BindableCollection<Emulator> m_Emulators;

        #endregion

        #region Binding Properties

        public String AddEmulatorLabel => Strings.LabelAddEllipsis;

        public String Core
        {
            get => m_Core;
            set
            {
                m_Core = value;
                NotifyOfPropertyChange(() => Core);
            }
        }

        public String CoreLabel => Strings.LabelCoreColon;

        public Visibility CoreVisibility
        {
            get => m_CoreVisibility;
            set
            {
                m_CoreVisibility = value;
                NotifyOfPropertyChange(() => CoreVisibility);
            }
        }

        public BindableCollection<String> Cores => m_Cores;

        public String DeleteEmulatorLabel => Strings.LabelDelete;

        public String EditEmulatorLabel => Strings.LabelEditEllipsis;

        public List<EmulatorImportAction> EmulatorActions
        {
            get => m_EmulatorActions;
            private set => m_EmulatorActions = value;
        }

        public String DownloadRetroArchCoreLabel => Strings.LabelDownloadRetroArchCore;

        public Emulator Emulator
        {
            get => m_Emulator;
            set
            {
                if (m_Emulator == value)
                    return;

                m_Emulator = value;
                // Either test marks RetroArch, case-insensitively: a title "RetroArch 64" matches,
                // and so does a path "D:\Emu\RetroArch.exe" whatever the title.
                Boolean isRetroArch = value?.Title?.Contains("retroarch", StringComparison.OrdinalIgnoreCase) == true || (value?.ApplicationPath?.EndsWith("retroarch.exe", StringComparison.OrdinalIgnoreCase) == true);
                // Through the setter, this also sets DownloadRetroArchCore to true when shown and
                // false when hidden.
                DownloadRetroArchCoreVisibility = isRetroArch ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                if (!isRetroArch)
                {
                    Core = null;
                    Cores.Clear();
                    CoreVisibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    SetupRetroArchStuff();
                }

                // Runs for every change, including null, so the action panel is always cleared or
                // rebuilt for the new selection.
                RefreshEmulatorActions();

                NotifyOfPropertyChange(() => Emulator);
            }
        }

        public Boolean DownloadRetroArchCore
        {
            get => m_DownloadRetroArchCore;
            set
            {
                if (m_DownloadRetroArchCore == value)
                    return;

                m_DownloadRetroArchCore = value;
                NotifyOfPropertyChange(() => DownloadRetroArchCore);
            }
        }

        public Visibility DownloadRetroArchCoreVisibility
        {
            get => m_DownloadRetroArchCoreVisibility;
            set
            {
                if (m_DownloadRetroArchCoreVisibility == value)
                    return;

                m_DownloadRetroArchCoreVisibility = value;
                // Because of the equality guard, the flag is reset only when visibility actually
                // flips; moving between two RetroArch entries keeps whatever the user last chose.
                DownloadRetroArchCore = value == Visibility.Visible;
                NotifyOfPropertyChange(() => DownloadRetroArchCoreVisibility);
            }
        }

        public BindableCollection<Emulator> Emulators => m_Emulators;

        public String EmulatorLabel => Strings.LabelChooseAnEmulator;

        #endregion

        #region Methods

        public void AddEmulator()
        {
            try
            {
                using (new WaitCursor())
                {
                    // Brings the store up to date before the dialog is queued; any exception here
                    // is caught and discarded by the empty catch.
                    Root.DataManager.ReloadIfNeeded();
                    // AddEditEmulator then dispatches DoAddEmulator at Input priority, so the
                    // dialog opens after the current input work.
                    Threading.PriorityQueue(AddEditEmulator);
                }
            }
            catch
            {
            }
        }

        public override void AttachView(Object view, Object context = null)
        {
            base.AttachView(view, context);
            // Completes a refresh requested while View was still null.
            if (m_RefreshActionsPending)
                RefreshEmulatorActions();
        }

        public void DeleteEmulator()
        {
            if (Emulator == null)
                return;

            try
            {
                using (new WaitCursor())
                {
                    Root.DataManager.ReloadIfNeeded();
                    // Compares against the store's values; if the selection was removed elsewhere,
                    // the user is told and the stale list is rebuilt.
                    if (!Root.DataManager.Emulators.Values.Contains(Emulator))
                    {
                        MessageBoxManager.ShowError(WizardViewModel.Window, Strings.ErrorSelectedEmulatorNoLongerExists);
                        ReloadEmulators();
                        return;
                    }

                    // No is the default answer, so anything but an explicit Yes cancels.
                    if (MessageBoxManager.PromptYesNo(WizardViewModel.Window, Strings.MessageAreYouSureDeleteEmulator, MessageBoxResult.No) != MessageBoxResult.Yes)
                        return;

                    // Removal is by Id and is saved straight away before the list is rebuilt.
                    Root.DataManager.Emulators.TryRemove(Emulator.Id, out _);
                    Root.DataManager.Save();
                    ReloadEmulators();
                }
            }
            catch
            {
            }
        }

        public void EditEmulator()
        {
            try
            {
                using (new WaitCursor())
                {
                    Root.DataManager.ReloadIfNeeded();
                    // Checks by Id, unlike DeleteEmulator, which checks the instance.
                    if (!Root.DataManager.Emulators.ContainsKey(Emulator.Id))
                    {
                        MessageBoxManager.ShowError(WizardViewModel.Window, Strings.ErrorSelectedEmulatorNoLongerExists);
                        ReloadEmulators();
                        return;
                    }

                    Threading.PriorityQueue(DoEditEmulator);
                }
            }
            catch
            {
            }
        }

        public override void OnActivated()
        {
            // Recomputed on each activation so Back follows the current wizard path.
            BackType = m_BackTypeFunc();
            // NextPage is requested, but the rest of the method still runs.
            if (m_SkipPageFunc?.Invoke() == true)
                WizardViewModel?.NextPage();

            // With no emulators the current selection is left as is.
            if (Emulators.Count == 0)
                return;

            // Cleared first so that, when the platform has no listed default, the page starts with
            // nothing selected.
            Emulator = null;
            String platform = WizardViewModel?.GetPage<ImportWizardPlatformSelectViewModel>()?.Platform;
            if (!String.IsNullOrWhiteSpace(platform))
            {
                Emulator defaultForPlatform = Root.DataManager.GetDefaultEmulatorForPlatform(platform);
                if (defaultForPlatform == null || !Emulators.Contains(defaultForPlatform))
                    return;

                Emulator = defaultForPlatform;
            }
        }

        public override void OnCancelled() { }

        public override void OnDeactivated() { }

        private void RefreshEmulatorActions()
        {
            // Without a view there is no panel to fill, so the work is recorded and left to
            // AttachView.
            if (View == null)
            {
                m_RefreshActionsPending = true;
                return;
            }

            m_RefreshActionsPending = false;
            // If no StackPanel named "EmulatorActions" is found, EmulatorActions keeps its
            // previous list.
            if (!(((FrameworkElement)View).FindName("EmulatorActions") is StackPanel panel))
                return;

            EmulatorActions = new List<EmulatorImportAction>();
            panel.Children.Clear();
            ImportWizardPlatformSelectViewModel page = WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();
            // ScrapeAs wins when set: ScrapeAs "Arcade" with Platform "MAME" gives "Arcade".
            String platform = !String.IsNullOrWhiteSpace(page.ScrapeAs) ? page.ScrapeAs : page.Platform;
            // The list and panel are already cleared, so no emulator or no platform leaves them
            // empty.
            if (m_Emulator == null || String.IsNullOrWhiteSpace(platform))
                return;

            EmulatorPlugin emulatorController = Root.GetBestEmulatorController(Emulator, platform);
            if (emulatorController == null)
                return;

            // A null result from GetImportActions becomes an empty list.
            EmulatorActions = emulatorController.GetImportActions()?.ToList() ?? new List<EmulatorImportAction>();
            foreach (EmulatorImportAction action in EmulatorActions)
            {
                // Only boolean actions get a control; other action types stay in EmulatorActions
                // without one.
                if (action is BooleanEmulatorImportAction booleanAction)
                {
                    var checkBox = new CheckBox
                    {
                        Margin        = new Thickness(0, 0, 0, 24),
                        Content       = booleanAction.Label,
                        IsChecked     = booleanAction.DefaultValue,
                        IsThreeState  = false
                    };
                    checkBox.DataContext = booleanAction;
                    // The binding replaces the IsChecked value set above, so the box shows the
                    // action's Value, and each click writes back immediately.
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("Value") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    panel.Children.Add(checkBox);
                }
            }
        }

        private void ReloadEmulators()
        {
            m_Emulators.Clear();
            // Keeps only Emulator instances whose Id is not Guid.Empty's string, sorted by Title;
            // a null DataManager or result leaves the list empty.
            var emulators = Root.DataManager?.GetAllEmulators()?.Where(e => e is Emulator emulator && emulator.Id?.Equals(Guid.Empty.ToString()) != true).Select(e => (Emulator)e).OrderBy(e => e.Title).ToList();
            if (emulators?.Count > 0)
                Emulators.AddRange(emulators);
        }

        private void SetupRetroArchStuff()
        {
            Cores.Clear();
            ImportWizardPlatformSelectViewModel platformPage = WizardViewModel?.GetPage<ImportWizardPlatformSelectViewModel>();
            // Cores are offered only when the emulator has no platform entry equal
            // (case-sensitive) to the wizard's platform.
            if (!Emulator.Platforms.Any(p => p.Platform.Equals(platformPage?.Platform)))
            {
                // Case-insensitive set, so cores differing only in case appear once.
                HashSet<String> cores = new HashSet<String>(StringComparer.InvariantCultureIgnoreCase);
                LocalDbEmulator localEmu = LocalDbWindows.GetEmulators().FirstOrDefault(emu => emu.Name.Equals("retroarch", StringComparison.InvariantCultureIgnoreCase));
                if (localEmu?.Platforms != null)
                {
                    foreach (LocalDbEmulatorPlatform emuPlatform in localEmu.Platforms)
                    {
                        // Each RetroArch platform command line in the local database may yield one
                        // core name; blank results are skipped.
                        String core = LocalDbWindows.GetCommandLineOrCore(true, emuPlatform.CommandLine, true);
                        if (!String.IsNullOrWhiteSpace(core))
                            cores.Add(core);
                    }
                }

                Cores.AddRange(cores.OrderBy(core => core));
                // The first core alphabetically is preselected; an empty list leaves Core null,
                // which Validate rejects while the list is visible.
                Core = Cores.Count > 0 ? Cores[0] : null;

                CoreVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                CoreVisibility = System.Windows.Visibility.Collapsed;
            }
        }

        #endregion

        #region Overridden Methods

        public override Boolean Validate()
        {
            // Only a visible core list makes Core required.
            if (m_CoreVisibility == System.Windows.Visibility.Visible && Core == null)
                return false;

            return true;
        }

        #endregion

        private void AddEditEmulator()
        {
            Threading.Invoke(DoAddEmulator, System.Windows.Threading.DispatcherPriority.Input);
        }

        private void DoAddEmulator()
        {
            // The trimmed platform, or an empty string, seeds the new-emulator dialog.
            String platform = WizardViewModel?.GetPage<ImportWizardPlatformSelectViewModel>()?.Platform?.Trim() ?? String.Empty;
            AddEditEmulatorViewModel dialog = new AddEditEmulatorViewModel(platform, true);
            Boolean? emulator = new WindowManager().ShowDialog(dialog);
            if (emulator != true)
                return;

            // TryAdd is keyed by Id; if that Id already exists nothing is added, but Save and the
            // reload still run.
            Root.DataManager.Emulators.TryAdd(dialog.Emulator.Id, dialog.Emulator);
            Root.DataManager.Save();
            ReloadEmulators();
            // Selects the new emulator only if the rebuilt list contains it, for example not when
            // its Id is Guid.Empty's string.
            if (!Emulators.Contains(dialog.Emulator))
                return;

            Emulator = dialog.Emulator;
            NotifyOfPropertyChange(() => Emulator);
        }

        private void DoEditEmulator()
        {
            Threading.Invoke(EditAction, System.Windows.Threading.DispatcherPriority.Input);
        }

        private void EditAction()
        {
            // The dialog receives the selected instance; after OK only Save and a reload run, and
            // nothing is re-added to DataManager.Emulators.
            AddEditEmulatorViewModel dialog = new AddEditEmulatorViewModel(Emulator);
            Boolean? result = new WindowManager().ShowDialog(dialog);
            if (result != true)
                return;

            Root.DataManager.Save();
            ReloadEmulators();
        }
    }
}
