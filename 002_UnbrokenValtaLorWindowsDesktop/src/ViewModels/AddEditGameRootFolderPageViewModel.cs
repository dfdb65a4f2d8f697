/*
 * Lets the user set a game's root folder on one page of the add/edit game dialog, or fills it in
 * from the launching page's application and configuration paths. OnFormLoad must run first: it
 * stores the parent dialog and sibling pages, sets the enabled state from the game's emulator and
 * ScummVM settings, and subscribes to those pages' change events so the page stays in step.
 * ValidateValues checks the folder against the application and configuration paths, can offer to
 * re-detect it, and returns false after moving focus back to this page. Save then copies the
 * folder to the game.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Properties;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AddEditGameRootFolderPageViewModel : AddEditGamePageViewModelBase
    {
        /// <summary>
        /// Set in OnFormLoad; supplies the owner window for message boxes and lets validation
        /// switch the dialog back to this page.
        /// </summary>
        private AddEditGameViewModel mParent;
        /// <summary>
        /// Sibling pages found through the parent in OnFormLoad; any can be null, so each use
        /// checks first.
        /// </summary>
        private AddEditGameEmulationPageViewModel mEmulationPage;
        private AddEditGameLaunchingPageViewModel mLaunchingPageViewModel;
        private AddEditGameScummVmPageViewModel mScummVMPage;
        private bool mPageEnabled;
        private string mDisabledReason;
        private string mRootFolder;
        /// <summary>
        /// Found by name in AttachView and made the focus target when validation fails.
        /// </summary>
        private TextBox m_RootFolderTextbox;

        public string BrowseLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelBrowse + "..."; } }

        public string DisabledReason
        {
            get { return mDisabledReason; }
            set
            {
                mDisabledReason = value;
                NotifyOfPropertyChange(() => DisabledReason);
            }
        }

        /// <summary>
        /// Disabling also clears RootFolder, so a game that uses an emulator or ScummVM saves an
        /// empty folder; enabling only clears the reason text.
        /// </summary>
        public bool PageEnabled
        {
            get { return mPageEnabled; }
            set
            {
                mPageEnabled = value;
                if (mPageEnabled)
                    DisabledReason = string.Empty;
                else
                    RootFolder = string.Empty;
                NotifyOfPropertyChange(() => PageEnabled);
            }
        }

        public string RootFolder
        {
            get { return mRootFolder; }
            set
            {
                mRootFolder = value;
                NotifyOfPropertyChange(() => RootFolder);
            }
        }

        /// <summary>
        /// A new command is built on every read, so the path it is given reflects the current
        /// RootFolder: its full path when one is typed, otherwise GetRecommendedRootFolder's
        /// choice.
        /// </summary>
        public BrowseFolderCommand RootFolderBrowseCommand
        {
            get { return new BrowseFolderCommand(SetRootFolder, !string.IsNullOrWhiteSpace(RootFolder) ? FileHelper.GetFullPath(RootFolder) : GetRecommendedRootFolder()); }
        }

        public string RootFolderLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelRootFolderColon; } }

        public string RootFolderMessage { get { return Unbroken.ValtaLor.Properties.Strings.MessageRootFolderExplanation; } }

        public AddEditGameRootFolderPageViewModel()
            : base(Unbroken.ValtaLor.Properties.Strings.LabelRootFolder)
        {
        }

        /// <summary>
        /// Nothing is stored when the view has no logical node named "RootFolder" or that node is
        /// not a TextBox; FocusElement then keeps its earlier value.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            var element = View;
            if (element == null)
                return;

            var textbox = LogicalTreeHelper.FindLogicalNode(element, "RootFolder") as TextBox;
            if (textbox == null)
                return;

            m_RootFolderTextbox = textbox;
            FocusElement = m_RootFolderTextbox;
        }

        /// <summary>
        /// Fills RootFolder from the launching page, but never overwrites a non-blank value and
        /// always clears it when an emulator or ScummVM is in use.
        /// </summary>
        private void DetectRootFolder()
        {
            if (mEmulationPage != null && mEmulationPage.UseEmulator || mScummVMPage != null && mScummVMPage.UseScummVm)
            {
                RootFolder = string.Empty;
                return;
            }

            if (!string.IsNullOrWhiteSpace(RootFolder))
                return;

            // Steam, http and https addresses are not local files, so they count as no path; any
            // other path is made absolute.
            var applicationPath = mLaunchingPageViewModel == null || string.IsNullOrWhiteSpace(mLaunchingPageViewModel.ApplicationPath) || mLaunchingPageViewModel.ApplicationPath.StartsWith("steam://", StringComparison.OrdinalIgnoreCase) || mLaunchingPageViewModel.ApplicationPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || mLaunchingPageViewModel.ApplicationPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? null : FileHelper.GetFullPath(mLaunchingPageViewModel.ApplicationPath);
            var addEditGameLaunchingPageViewModel = mLaunchingPageViewModel;
            var configurationPath = string.IsNullOrWhiteSpace(addEditGameLaunchingPageViewModel != null ? addEditGameLaunchingPageViewModel.ConfigurationPath : null) || mLaunchingPageViewModel.ConfigurationPath.StartsWith("steam://", StringComparison.OrdinalIgnoreCase) || mLaunchingPageViewModel.ConfigurationPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || mLaunchingPageViewModel.ConfigurationPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? null : FileHelper.GetFullPath(mLaunchingPageViewModel.ConfigurationPath);
            // The application's directory wins when the application file exists and the
            // configuration file is absent or lies under that directory. Example: app C:\G\X\x.exe
            // and config C:\G\X\cfg\a.ini give the relative form of C:\G\X.
            if (!string.IsNullOrWhiteSpace(applicationPath))
            {
                // The stored value is the relative form of the directory, while the prefix test
                // uses its full form.
                var str = FileHelper.GetRelativePath(Path.GetDirectoryName(applicationPath));
                var full = FileHelper.GetFullPath(str);
                if (File.Exists(applicationPath) && (configurationPath == null || !File.Exists(configurationPath) || configurationPath.StartsWith(full, StringComparison.OrdinalIgnoreCase)))
                {
                    RootFolder = str;
                    return;
                }
            }
            // Otherwise the configuration file's directory is used, but only if that file exists
            // and any existing application file lies under it; with config D:\D\a.ini and app
            // C:\G\X\x.exe, neither test passes and RootFolder stays blank.
            if (string.IsNullOrWhiteSpace(configurationPath))
                return;
            var str1 = FileHelper.GetRelativePath(Path.GetDirectoryName(configurationPath));
            var full1 = FileHelper.GetFullPath(str1);
            if (!File.Exists(configurationPath) || applicationPath != null && File.Exists(applicationPath) && !applicationPath.StartsWith(full1, StringComparison.OrdinalIgnoreCase))
                return;
            RootFolder = str1;
        }

        /// <summary>
        /// Picks a folder to hand to the browse command, in order: the current RootFolder if it is
        /// an existing directory, then the application's directory, then a "Games" folder under
        /// NamingHelper.RootFolder, then NamingHelper.RootFolder itself.
        /// </summary>
        private string GetRecommendedRootFolder()
        {
            if (!string.IsNullOrEmpty(RootFolder))
            {
                var fullPath = FileHelper.GetFullPath(RootFolder.Trim());
                // A malformed path can throw during the existence check; the error is logged and
                // the next choice is tried instead.
                try
                {
                    if (Directory.Exists(fullPath))
                        return fullPath;
                }
                catch (Exception ex)
                {
                    Root.Logging.PublishIgnoredException(ex);
                }
            }
            var addEditGameLaunchingPageViewModel = mLaunchingPageViewModel;
            if (!string.IsNullOrEmpty(addEditGameLaunchingPageViewModel != null ? addEditGameLaunchingPageViewModel.ApplicationPath : null))
            {
                var fullPath = FileHelper.GetFullPath(mLaunchingPageViewModel.ApplicationPath.Trim());
                try
                {
                    var directoryName = Path.GetDirectoryName(fullPath);
                    if (!string.IsNullOrEmpty(directoryName) && Directory.Exists(directoryName))
                        return directoryName;
                }
                catch (Exception ex)
                {
                    Root.Logging.PublishIgnoredException(ex);
                }
            }
            var path = Path.Combine(NamingHelper.RootFolder, "Games");
            return Directory.Exists(path) ? path : NamingHelper.RootFolder;
        }

        /// <summary>
        /// Must run before validation or auto-detection, since every sibling reference is null
        /// until now.
        /// </summary>
        public override void OnFormLoad(AddEditGameViewModel rootModel)
        {
            mParent = rootModel;
            mEmulationPage = rootModel.GetChild<AddEditGameEmulationPageViewModel>();
            mLaunchingPageViewModel = rootModel.GetChild<AddEditGameLaunchingPageViewModel>();
            mScummVMPage = rootModel.GetChild<AddEditGameScummVmPageViewModel>();
            // A game with an emulator id or ScummVM starts disabled; setting PageEnabled false
            // here also wipes RootFolder, which is why the saved folder is only loaded in the
            // enabled branch.
            PageEnabled = string.IsNullOrWhiteSpace(rootModel.Game.EmulatorId) && !rootModel.Game.UseScummVm;
            if (PageEnabled)
            {
                DisabledReason = string.Empty;
                RootFolder = rootModel.Game.RootFolder;
            }
            else
                DisabledReason = string.IsNullOrWhiteSpace(rootModel.Game.EmulatorId) ? Unbroken.ValtaLor.Properties.Strings.MessageRootFolderCannotBeEnabledWithScummVM : Unbroken.ValtaLor.Properties.Strings.MessageRootFolderCannotBeEnabledWithEmulation;
            // Each call adds another handler, so calling this more than once on the same pages
            // subscribes twice.
            if (mScummVMPage != null)
                mScummVMPage.OnUseScummVmChanged += HandleScummVmChanged;
            if (mEmulationPage == null)
                return;
            mEmulationPage.OnUseEmulatorChanged += HandleUseEmulatorChanged;
        }

        /// <summary>
        /// Writes the value as typed, untrimmed and possibly empty.
        /// </summary>
        public override void Save(Game game)
        {
            game.RootFolder = RootFolder;
        }

        /// <summary>
        /// Returns true to let the dialog continue; on false it has already shown any message,
        /// selected this page and focused the root folder box.
        /// </summary>
        public override bool ValidateValues()
        {
            // Emulated and ScummVM games have no root folder, so nothing is checked.
            if (mEmulationPage != null && mEmulationPage.UseEmulator || mScummVMPage != null && mScummVMPage.UseScummVm)
                return true;
            if (string.IsNullOrWhiteSpace(RootFolder))
            {
                // A blank folder is accepted only when neither the application path nor the
                // configuration path is an existing local file; Steam and web addresses count as
                // not local.
                if (string.IsNullOrWhiteSpace(mLaunchingPageViewModel?.ApplicationPath) || mLaunchingPageViewModel.ApplicationPath.Trim().StartsWith("steam://", StringComparison.OrdinalIgnoreCase) || mLaunchingPageViewModel.ApplicationPath.Trim().StartsWith("http://", StringComparison.OrdinalIgnoreCase) || mLaunchingPageViewModel.ApplicationPath.Trim().StartsWith("https://", StringComparison.OrdinalIgnoreCase) || !File.Exists(FileHelper.GetFullPath(mLaunchingPageViewModel.ApplicationPath.Trim())))
                {
                    string configurationPath;
                    if (mLaunchingPageViewModel == null)
                    {
                        configurationPath = null;
                    }
                    else
                    {
                        configurationPath = mLaunchingPageViewModel.ConfigurationPath;
                    }
                    if (string.IsNullOrWhiteSpace(configurationPath) || mLaunchingPageViewModel.ConfigurationPath.Trim().StartsWith("steam://", StringComparison.OrdinalIgnoreCase) || mLaunchingPageViewModel.ConfigurationPath.Trim().StartsWith("http://", StringComparison.OrdinalIgnoreCase) || mLaunchingPageViewModel.ConfigurationPath.Trim().StartsWith("https://", StringComparison.OrdinalIgnoreCase) || !File.Exists(FileHelper.GetFullPath(mLaunchingPageViewModel.ConfigurationPath.Trim())))
                        return true;
                }
                // At least one local file exists, so a folder is required and detection is tried
                // before reporting failure.
                DetectRootFolder();
                if (string.IsNullOrWhiteSpace(RootFolder))
                {
                    MessageBoxManager.ShowError(mParent?.Window ?? App.MainView, Unbroken.ValtaLor.Properties.Strings.ErrorCouldNotAutomaticallyUpdateRootFolder);
                    if (mParent != null)
                        mParent.SelectedPageViewModel = this;
                    FocusElement?.Focus();
                    return false;
                }
            }
            else
            {
                // A RootFolder that is not an existing directory skips the checks below and
                // passes.
                var rootFolderPath = FileHelper.GetFullPath(RootFolder.Trim());
                if (Directory.Exists(rootFolderPath))
                {
                    string fullPath;
                    // An existing application outside the root folder triggers a prompt; the
                    // prefix test compares full paths ignoring case.
                    if (mLaunchingPageViewModel != null && !string.IsNullOrWhiteSpace(mLaunchingPageViewModel.ApplicationPath) && !mLaunchingPageViewModel.ApplicationPath.Trim().StartsWith("steam://", StringComparison.OrdinalIgnoreCase) && !mLaunchingPageViewModel.ApplicationPath.Trim().StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !mLaunchingPageViewModel.ApplicationPath.Trim().StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        fullPath = FileHelper.GetFullPath(mLaunchingPageViewModel.ApplicationPath.Trim());
                        if (File.Exists(fullPath) && !fullPath.StartsWith(rootFolderPath, StringComparison.OrdinalIgnoreCase))
                        {
                            // Yes clears the folder and re-detects it from the paths; No blocks
                            // saving and returns the user to this page.
                            if (MessageBoxManager.PromptYesNo(mParent?.Window ?? App.MainView, Unbroken.ValtaLor.Properties.Strings.MessageApplicationPathNotInRootFolder) == MessageBoxResult.Yes)
                            {
                                RootFolder = string.Empty;
                                DetectRootFolder();
                                // Re-detection leaves RootFolder empty rather than null, so the
                                // trimmed length is enough here.
                                if (RootFolder.Trim().Length == 0)
                                {
                                    MessageBoxManager.ShowError(mParent?.Window ?? App.MainView, Unbroken.ValtaLor.Properties.Strings.ErrorCouldNotAutomaticallyUpdateRootFolder);
                                    if (mParent != null)
                                        mParent.SelectedPageViewModel = this;
                                    FocusElement?.Focus();
                                    return false;
                                }
                            }
                            else
                            {
                                if (mParent != null)
                                    mParent.SelectedPageViewModel = this;
                                FocusElement?.Focus();
                                return false;
                            }
                        }
                    }
                    string configurationPath;
                    if (mLaunchingPageViewModel == null)
                    {
                        configurationPath = null;
                    }
                    else
                    {
                        configurationPath = mLaunchingPageViewModel.ConfigurationPath;
                    }
                    // Same check for the configuration file, except that answering No here keeps
                    // the folder and lets validation pass.
                    if (!string.IsNullOrWhiteSpace(configurationPath) && !mLaunchingPageViewModel.ConfigurationPath.Trim().StartsWith("steam://", StringComparison.OrdinalIgnoreCase) && !mLaunchingPageViewModel.ConfigurationPath.Trim().StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !mLaunchingPageViewModel.ConfigurationPath.Trim().StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        fullPath = FileHelper.GetFullPath(mLaunchingPageViewModel.ConfigurationPath.Trim());
                        if (File.Exists(fullPath) && !fullPath.StartsWith(rootFolderPath, StringComparison.OrdinalIgnoreCase) && MessageBoxManager.PromptYesNo(mParent?.Window ?? App.MainView, Unbroken.ValtaLor.Properties.Strings.MessageConfigurationPathNotInRootFolder) == MessageBoxResult.Yes)
                        {
                            RootFolder = string.Empty;
                            DetectRootFolder();
                            if (string.IsNullOrWhiteSpace(RootFolder))
                            {
                                MessageBoxManager.ShowError(mParent?.Window ?? App.MainView, Unbroken.ValtaLor.Properties.Strings.ErrorCouldNotAutomaticallyUpdateRootFolder);
                                if (mParent != null)
                                    mParent.SelectedPageViewModel = this;
                                FocusElement?.Focus();
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Callback handed to the browse command; stores the chosen folder as given.
        /// </summary>
        private void SetRootFolder(string folder)
        {
            RootFolder = folder;
        }

        /// <summary>
        /// Raised by the ScummVM page; the reason is set after disabling because enabling clears it
        /// and disabling does not.
        /// </summary>
        private void HandleScummVmChanged(bool useScummVm)
        {
            if (!useScummVm)
            {
                PageEnabled = true;
            }
            else
            {
                PageEnabled = false;
                DisabledReason = Unbroken.ValtaLor.Properties.Strings.MessageRootFolderCannotBeEnabledWithScummVM;
            }
        }

        /// <summary>
        /// Mirrors HandleScummVmChanged for the emulation page, so turning either option off
        /// re-enables the page even if the other is still on.
        /// </summary>
        private void HandleUseEmulatorChanged(bool useEmulator)
        {
            if (!useEmulator)
            {
                PageEnabled = true;
            }
            else
            {
                PageEnabled = false;
                DisabledReason = Unbroken.ValtaLor.Properties.Strings.MessageRootFolderCannotBeEnabledWithEmulation;
            }
        }
    }
}
