/*
 * Backs the DOSBox page of the add/edit game dialog: it holds whether the game runs under DOSBox,
 * plus an optional configuration file and custom DOSBox executable. OnFormLoad stores the root
 * dialog model and its sibling pages, sets the starting state from the saved game, and then
 * subscribes to the ScummVM, emulation and additional-apps pages. Those events can switch DOSBox
 * off and make it unavailable, or force it on. DosboxEnabled controls whether DOSBox may be
 * chosen, and UseDosbox records the choice. Turning UseDosbox off clears both paths, and Save
 * writes DOSBox settings only when both flags are true.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AddEditGameDosBoxPageViewModel : AddEditGamePageViewModelBase
    {
        #region Fields
        /// <summary>
        /// The three sibling and window references stay null until OnFormLoad runs, so every use of
        /// them goes through a null-conditional access.
        /// </summary>
        private AddEditGameLaunchingPageViewModel m_LaunchPageViewModel;
        private AddEditGameRootFolderPageViewModel m_RootFolderViewModel;
        private AddEditGameViewModel m_WindowViewModel;

        /// <summary>
        /// Set when DOSBox is made unavailable by ScummVM or emulation, and cleared whenever
        /// DosboxEnabled is set to true.
        /// </summary>
        private string m_DisabledReason;
        private string m_DosboxConfigPath;
        private string m_DosboxCustomExePath;
        private bool m_DosboxEnabled;
        /// <summary>
        /// The ScummVM and emulator handlers write this field directly rather than through
        /// UseDosbox, so that OnUseDosboxChanged is not raised while they switch DOSBox off.
        /// </summary>
        private bool m_IsUsingDosBox;
        private Visibility m_DosboxConfigCreateVisibility;
        private Visibility m_DosboxConfigEditVisibility;
        #endregion

        /// <summary>
        /// Raised only from the UseDosbox setter, and only when the value actually changes.
        /// </summary>
        public event Action<bool> OnUseDosboxChanged;

        #region Properties
        public string BrowseLabel => Strings.LabelBrowse + "...";

        public bool ChildrenEnabled => UseDosbox;

        public string CreateLabel => Strings.LabelCreateNoSpecial + "...";

        public string DisabledReason
        {
            get => m_DisabledReason;
            set
            {
                m_DisabledReason = value;
                NotifyOfPropertyChange(() => DisabledReason);
            }
        }

        public Visibility DosboxConfigCreateVisibility
        {
            get => m_DosboxConfigCreateVisibility;
            set
            {
                m_DosboxConfigCreateVisibility = value;
                NotifyOfPropertyChange(() => DosboxConfigCreateVisibility);
            }
        }

        public Visibility DosboxConfigEditVisibility
        {
            get => m_DosboxConfigEditVisibility;
            set
            {
                m_DosboxConfigEditVisibility = value;
                NotifyOfPropertyChange(() => DosboxConfigEditVisibility);
            }
        }

        /// <summary>
        /// Every assignment also flips which button is shown: an empty or whitespace path shows
        /// Create and hides Edit, and any other text does the reverse.
        /// </summary>
        public string DosboxConfigPath
        {
            get => m_DosboxConfigPath;
            set
            {
                m_DosboxConfigPath = value;

                if (string.IsNullOrWhiteSpace(m_DosboxConfigPath))
                {
                    DosboxConfigCreateVisibility = Visibility.Visible;
                    DosboxConfigEditVisibility = Visibility.Collapsed;
                }
                else
                {
                    DosboxConfigCreateVisibility = Visibility.Collapsed;
                    DosboxConfigEditVisibility = Visibility.Visible;
                }

                NotifyOfPropertyChange(() => DosboxConfigPath);
            }
        }

        /// <summary>
        /// A new command is built on every read, so the dialog's starting folder follows the
        /// current path: the folder of its full path, or an empty string when no path is set.
        /// </summary>
        public BrowseFileCommand DosboxConfigPathBrowseCommand => new BrowseFileCommand(
            SetDosboxConfigPath,
            Strings.LabelAllFilesBrowseFilter,
            string.IsNullOrWhiteSpace(DosboxConfigPath)
                ? string.Empty
                : Path.GetDirectoryName(FileHelper.GetFullPath(DosboxConfigPath)));

        /// <summary>
        /// Suggests dosbox.conf as the file name inside the folder chosen by GetInitialDirectory,
        /// and hands the chosen target to CreateDosboxConfig.
        /// </summary>
        public SaveFileCommand DosboxConfigPathCreateCommand => new SaveFileCommand(
            CreateDosboxConfig,
            GetInitialDirectory(),
            "dosbox.conf");

        /// <summary>
        /// Passes a getter instead of the current value, so the path is read when the command runs
        /// and reflects later edits.
        /// </summary>
        public DosboxConfigEditCommand DosboxConfigPathEditCommand => new DosboxConfigEditCommand(GetDosboxConfigPath);

        public string DosboxConfigPathExplanation => Strings.MessageDosboxConfigurationExplanation;

        public string DosboxConfigPathLabel => Strings.LabelCustomDosBoxConfigurationPathColon;

        public BrowseFileCommand DosboxCustomExeBrowseCommand => new BrowseFileCommand(
            SetDosboxCustomExePath,
            Strings.LabelApplicationBrowseFilter,
            string.IsNullOrWhiteSpace(DosboxCustomExePath)
                ? string.Empty
                : Path.GetDirectoryName(FileHelper.GetFullPath(DosboxCustomExePath)));

        public string DosboxCustomExePath
        {
            get => m_DosboxCustomExePath;
            set
            {
                m_DosboxCustomExePath = value;
                NotifyOfPropertyChange(() => DosboxCustomExePath);
            }
        }

        public string DosboxCustomExePathExplanation => Strings.MessageDosboxCustomVersionExplanation;

        public string DosboxCustomExePathLabel => Strings.LabelCustomDosBoxVersionColon;

        /// <summary>
        /// Enabling only clears DisabledReason and leaves UseDosbox as it was. Disabling forces
        /// UseDosbox off, and through its setter this also empties both paths.
        /// </summary>
        public bool DosboxEnabled
        {
            get => m_DosboxEnabled;
            set
            {
                m_DosboxEnabled = value;

                if (m_DosboxEnabled)
                {
                    DisabledReason = string.Empty;
                }
                else
                {
                    UseDosbox = false;
                }

                NotifyOfPropertyChange(() => DosboxEnabled);
            }
        }

        public string EditLabel => Strings.LabelEditBare + "...";

        /// <summary>
        /// The early return on an unchanged value stops the event from firing again and keeps the
        /// paths from being cleared again when nothing changed.
        /// </summary>
        public bool UseDosbox
        {
            get => m_IsUsingDosBox;
            set
            {
                if (m_IsUsingDosBox == value)
                {
                    return;
                }

                m_IsUsingDosBox = value;
                if (!m_IsUsingDosBox)
                {
                    DosboxConfigPath = string.Empty;
                    DosboxCustomExePath = string.Empty;
                }

                OnUseDosboxChanged?.Invoke(m_IsUsingDosBox);

                NotifyOfPropertyChange(() => ChildrenEnabled);
                NotifyOfPropertyChange(() => UseDosbox);
            }
        }

        public string UseDosboxLabel => Strings.LabelUseDosBoxBare;
        #endregion

        public AddEditGameDosBoxPageViewModel() : base(Strings.LabelDosBox)
        {
        }

        #region Methods
        /// <summary>
        /// Copies the bundled default configuration from the application's ThirdParty\DOSBox folder
        /// to the chosen target. A missing source or a failed copy shows an error and leaves
        /// DosboxConfigPath unchanged.
        /// </summary>
        private void CreateDosboxConfig(string targetPath)
        {
            var path = Path.Combine(
                Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox"),
                "dosbox.conf");

            if (!File.Exists(path))
            {
                MessageBoxManager.ShowError(
                    m_WindowViewModel?.Window ?? App.MainView,
                    Strings.ErrorDefaultDosboxConfigurationDoesntExist);
                return;
            }

            try
            {
                // File.Copy without an overwrite flag throws when the destination exists, so any
                // existing file at the target is deleted first.
                if (File.Exists(targetPath))
                {
                    File.Delete(targetPath);
                }

                File.Copy(path, targetPath);
            }
            catch (Exception e)
            {
                MessageBoxManager.ShowError(
                    m_WindowViewModel?.Window ?? App.MainView,
                    string.Format(Strings.ErrorDosboxConfigurationSaveFail, e.Message));
                return;
            }

            // Reached only after a successful copy. It stores the path in relative form, which
            // turns the Create button into Edit.
            DosboxConfigPath = FileHelper.GetRelativePath(targetPath);
        }

        /// <summary>
        /// Tries candidate folders in order and uses the first that exists: the root folder page's
        /// folder, then the folder of the launch page's application, then Games under the
        /// application root, and finally the application root itself.
        /// </summary>
        private string GetInitialDirectory()
        {
            var rootFolder = m_RootFolderViewModel?.RootFolder;
            if (!string.IsNullOrEmpty(rootFolder))
            {
                var path = FileHelper.GetFullPath(m_RootFolderViewModel.RootFolder.Trim());
                try
                {
                    if (Directory.Exists(path))
                    {
                        return path;
                    }
                }
                catch (Exception e)
                {
                    // An exception while checking the folder is logged and ignored, and the search
                    // moves on to the next candidate.
                    Root.Logging.PublishIgnoredException(e);
                }
            }

            var applicationPath = m_LaunchPageViewModel?.ApplicationPath;
            if (!string.IsNullOrEmpty(applicationPath))
            {
                var fullExePath = FileHelper.GetFullPath(m_LaunchPageViewModel.ApplicationPath.Trim());
                try
                {
                    // For a full application path of C:\Games\Foo\foo.exe this yields
                    // C:\Games\Foo.
                    var fullRootPath = Path.GetDirectoryName(fullExePath);
                    if (!string.IsNullOrEmpty(fullRootPath) && Directory.Exists(fullRootPath))
                    {
                        return fullRootPath;
                    }
                }
                catch (Exception e)
                {
                    Root.Logging.PublishIgnoredException(e);
                }
            }

            var gamesDirectory = Path.Combine(NamingHelper.RootFolder, "Games");
            return Directory.Exists(gamesDirectory)
                ? gamesDirectory
                : NamingHelper.RootFolder;
        }

        /// <summary>
        /// Called when another page makes an additional application the default. The DOSBox setting
        /// follows that application's UseDosBox flag.
        /// </summary>
        private void HandleAdditionalAppMadeDefault(AdditionalApplication additionalApplication)
        {
            if (additionalApplication == null)
            {
                return;
            }

            // Check for built in DOSBox emulation
            if (additionalApplication.UseDosBox)
            {
                // Enabling comes first because Save persists DOSBox only when DosboxEnabled and
                // UseDosbox are both true.
                DosboxEnabled = true;
                UseDosbox = true;
            }
            else
            {
                UseDosbox = false;
            }
        }

        /// <summary>
        /// Sibling pages are cached before anything else so that GetInitialDirectory and the
        /// handlers can reach them. ScummVM takes precedence over emulation when deciding why
        /// DOSBox is unavailable.
        /// </summary>
        public override void OnFormLoad(AddEditGameViewModel rootModel)
        {
            m_WindowViewModel = rootModel;
            m_LaunchPageViewModel = rootModel.GetChild<AddEditGameLaunchingPageViewModel>();
            m_RootFolderViewModel = rootModel.GetChild<AddEditGameRootFolderPageViewModel>();

            if (!rootModel.Game.UseDosBox)
            {
                if (rootModel.Game.UseScummVm)
                {
                    UseDosbox = false;
                    DosboxEnabled = false;
                    DisabledReason = Strings.MessageDosBoxCannotBeEnabledWithScummVm;
                }
                else if (!string.IsNullOrWhiteSpace(rootModel.Game.EmulatorId) || rootModel.GetChild<AddEditGameEmulationPageViewModel>()?.UseEmulator == true)
                {
                    UseDosbox = false;
                    DosboxEnabled = false;
                    DisabledReason = Strings.MessageDosBoxCannotBeEnabledWithEmulation;
                }
                else
                {
                    // Set false by default but give the user the option to enable
                    UseDosbox = false;
                    DosboxEnabled = true;
                }
            }
            else
            {
                UseDosbox = true;
                DosboxEnabled = true;
            }

            // Paths are loaded only after UseDosbox has been settled, so a later switch-off cannot
            // wipe them. A game without DOSBox starts with empty paths.
            DosboxConfigPath = UseDosbox
                ? rootModel.Game?.DosBoxConfigurationPath ?? string.Empty
                : string.Empty;

            DosboxCustomExePath = UseDosbox
                ? rootModel.Game?.CustomDosBoxVersionPath ?? string.Empty
                : string.Empty;

            // The event subscriptions are attached last, after the initial state has been set.
            var scummVm = rootModel.GetChild<AddEditGameScummVmPageViewModel>();
            if (scummVm != null)
            {
                scummVm.OnUseScummVmChanged += HandleUseScummVmChanged;
            }

            var emulation = rootModel.GetChild<AddEditGameEmulationPageViewModel>();
            if (emulation != null)
            {
                emulation.OnUseEmulatorChanged += HandleUseEmulatorChanged;
            }

            var extraApps = rootModel.GetChild<AddEditGameAdditionalAppsPageViewModel>();
            if (extraApps != null)
            {
                extraApps.OnAdditionalAppMadeDefault += HandleAdditionalAppMadeDefault;
            }
        }

        /// <summary>
        /// When DOSBox is disabled or unused, both paths are saved as empty strings, even if the
        /// fields still hold text.
        /// </summary>
        public override void Save(Game game)
        {
            game.UseDosBox = DosboxEnabled && UseDosbox;
            game.DosBoxConfigurationPath = !DosboxEnabled || !UseDosbox
                ? string.Empty
                : DosboxConfigPath;
            game.CustomDosBoxVersionPath = !DosboxEnabled || !UseDosbox
                ? string.Empty
                : DosboxCustomExePath;
        }

        /// <summary>
        /// Every combination of values is accepted, so this page never blocks saving.
        /// </summary>
        public override bool ValidateValues()
        {
            return true;
        }

        private void SetDosboxConfigPath(string config)
        {
            DosboxConfigPath = config;
        }

        private string GetDosboxConfigPath()
        {
            return DosboxConfigPath;
        }

        private void SetDosboxCustomExePath(string path)
        {
            DosboxCustomExePath = path;
        }

        /// <summary>
        /// Turning ScummVM on switches DOSBox off, clears its paths and makes it unavailable with a
        /// reason. Turning ScummVM off only makes DOSBox available again and leaves UseDosbox off.
        /// </summary>
        private void HandleUseScummVmChanged(bool useScummVm)
        {
            if (useScummVm)
            {
                // The field is written directly and both bound properties are notified by hand,
                // which skips the setter and its OnUseDosboxChanged event.
                m_IsUsingDosBox = false;
                NotifyOfPropertyChange(() => UseDosbox);
                NotifyOfPropertyChange(() => ChildrenEnabled);

                DosboxConfigPath = string.Empty;
                DosboxCustomExePath = string.Empty;
                DosboxEnabled = false;
                DisabledReason = Strings.MessageDosBoxCannotBeEnabledWithScummVm;
            }
            else
            {
                DosboxEnabled = true;
            }
        }

        /// <summary>
        /// Behaves the same way as the ScummVM handler, but with the emulation-specific reason
        /// text.
        /// </summary>
        private void HandleUseEmulatorChanged(bool useEmulator)
        {
            if (useEmulator)
            {
                m_IsUsingDosBox = false;
                NotifyOfPropertyChange(() => UseDosbox);
                NotifyOfPropertyChange(() => ChildrenEnabled);

                DosboxConfigPath = string.Empty;
                DosboxCustomExePath = string.Empty;
                DosboxEnabled = false;
                DisabledReason = Strings.MessageDosBoxCannotBeEnabledWithEmulation;
            }
            else
            {
                DosboxEnabled = true;
            }
        }
        #endregion

        /// <summary>
        /// Opens the configuration editor for the path returned by the supplied getter. CanExecute
        /// returns true in every case, so the command's availability does not depend on the path.
        /// </summary>
        public class DosboxConfigEditCommand : ICommand
        {
            private readonly Func<string> m_GetPathFunc;

            public DosboxConfigEditCommand(Func<string> getPathFunc)
            {
                m_GetPathFunc = getPathFunc;
            }

            public event EventHandler CanExecuteChanged;

            #region Methods
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // Without a getter the command does nothing.
                if (m_GetPathFunc == null)
                {
                    return;
                }

                // The path is trimmed and made full before the existence check. An existing file
                // opens DosBoxConfigForm as a modal dialog with no owner, and anything else shows
                // an error.
                var path = FileHelper.GetFullPath(m_GetPathFunc().Trim());
                if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    using (var form = new DosBoxConfigForm(path))
                    {
                        form.ShowDialog(null);
                    }
                }
                else
                {
                    MessageBoxManager.ShowError(Strings.ErrorDosboxConfigurationDoesntExist);
                }
            }
            #endregion
        }
    }
}
