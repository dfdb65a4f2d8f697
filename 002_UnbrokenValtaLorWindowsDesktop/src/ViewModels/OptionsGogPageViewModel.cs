/*
 * Backs the GOG options page: it loads the GOG profile name and the "launch with Galaxy" flag from
 * Root.DataManager.Settings, and Save writes them back. It also starts two jobs: a background
 * association of games to GOG, and an achievement scan. The constructor hooks two static events of
 * OptionsPageViewModelBase. One mirrors the shared "disable achievement warnings" flag into this
 * page. The other lets this page stop or save before any achievement scan starts. The association
 * runs on a worker through Threading.Queue, reads cancellation and reports progress through
 * App.MainViewModel.WorkingViewModel, then returns its results through Threading.Invoke to close
 * the working view and show the counts.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Processes;
using GogIntegration = Unbroken.ValtaLor.Windows.Integrations.Gog.Gog;

#pragma warning disable CS1591

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsGogPageViewModel : OptionsPageViewModelBase
    {
        public OptionsGogPageViewModel(string title) : base(title)
        {
            GogProfileName = Root.DataManager.Settings.GogProfileName;
            GalaxyLaunchValue = Root.DataManager.Settings.GogLaunchWithClient;
            // The handlers are attached to static events of the base class, so they run for
            // changes and scans raised from any page, not only this one.
            OptionsPageViewModelBase.OnDisableCheevoWarningChanged += OnDisableCheevoWarningsChanged;
            OptionsPageViewModelBase.OnBeforeAchievementScan += OnBeforeScan;
            // The field is assigned directly rather than through the property, so
            // SetDisableCheevoWarning is not called during construction.
            m_DisableCheevoWarnings = Root.DataManager.Settings.DisableCheevoWarnings;
        }

        public bool DisableCheevoWarnings
        {
            get => m_DisableCheevoWarnings;
            // The setter never writes m_DisableCheevoWarnings itself; in this class the field
            // changes only in the constructor and in OnDisableCheevoWarningsChanged.
            set => SetDisableCheevoWarning(value);
        }

        public string DisableCheevoWarningsLabel => Properties.Strings.LabelDisableAchievementWarnings;

        public string ScanNowLabel => Properties.Strings.LabelScanNow;

        public string ScanMessage => Properties.Strings.MessageGogAchievementsScan;

        public string PrivacyUrl => "https://www.gog.com/account/settings/privacy";

        /// <summary>
        /// A new ActionCommand is built on every read of this property.
        /// </summary>
        public ICommand PrivacyUrlCommand => new ActionCommand(OpenPrivacyUrl);

        public string ProfileMessagePart1 => Properties.Strings.LabelGogCredentialsPopupContentPart1;

        public string ProfileMessagePart2 => Properties.Strings.LabelGogCredentialsPopupContentPart2;

        public string ProfileNameLabel => Properties.Strings.LabelProfileNameColon;

        /// <summary>
        /// Plain field-backed property with no change notification, so code that changes it must
        /// notify itself, as ClearProfileName does.
        /// </summary>
        public string GogProfileName
        {
            get => m_GogProfileName;
            set => m_GogProfileName = value;
        }

        public string LaunchWithGalaxyLabel => Properties.Strings.LabelLaunchWithGalaxy;

        public bool GalaxyLaunchValue
        {
            get => m_GalaxyLaunchValue;
            set => m_GalaxyLaunchValue = value;
        }

        public string RunProcessLabel => Properties.Strings.LabelRunProcessNow;

        public string AssociationExplanationPt1Label => Properties.Strings.LabelGogAssociationExplanationPt1;

        public string AssociationExplanationPt2Label => Properties.Strings.LabelGogAssociationExplanationPt2;

        public string GroupHeaderLabel => Properties.Strings.LabelGogGameAssocation;

        /// <summary>
        /// Runs before a scan; proceed is passed by ref so one handler can veto the scan for all of
        /// them. A veto already set by an earlier handler is kept untouched.
        /// </summary>
        private void OnBeforeScan(ref bool proceed)
        {
            if (!proceed) return;
            // string.Equals is ordinal and treats two nulls as equal. For example, saved "abc" and
            // edited "abc" skip the prompt, but saved "abc" and edited "abd" reach it.
            if (string.Equals(Root.DataManager.Settings.GogProfileName, GogProfileName)) return;

            // The prompt defaults to No, and any answer other than Yes cancels the scan rather
            // than scanning with a stale profile name.
            if (MessageBoxManager.PromptYesNo(Properties.Strings.MessageGogUnsavedChanges, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                proceed = false;
                return;
            }

            // Save stores the Galaxy launch flag along with the profile name, so answering Yes
            // commits both page values.
            Save();
        }

        public void ClearProfileName()
        {
            // This sets an empty string, not null. If the saved name is null, the two no longer
            // compare equal in OnBeforeScan, and the next scan prompts about unsaved changes.
            GogProfileName = string.Empty;
            NotifyOfPropertyChange(() => GogProfileName);
        }

        private void OnDisableCheevoWarningsChanged(bool value)
        {
            // The handler writes the field instead of the property, so SetDisableCheevoWarning is
            // not called again from inside its own event.
            m_DisableCheevoWarnings = value;
            NotifyOfPropertyChange(() => DisableCheevoWarnings);
        }

        /// <summary>
        /// Copies both page values into Root.DataManager.Settings; the disable-warnings flag is not
        /// written here.
        /// </summary>
        public override void Save()
        {
            Root.DataManager.Settings.GogProfileName = GogProfileName;
            Root.DataManager.Settings.GogLaunchWithClient = GalaxyLaunchValue;
        }

        public void AssociateGames()
        {
            // Refuses to start while the working view is visible, except when the visible work is
            // the bulk image download queue.
            if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
            {
                MessageBoxManager.ShowError(Properties.Strings.ErrorExistingProcessRunning);
                return;
            }

            // The indeterminate view appears before the job is queued, so the page shows as busy
            // at once; the first progress report then replaces it with counts.
            App.MainViewModel.WorkingViewModel.ShowIndeterminate(Properties.Strings.LabelAssociatingGamesToGog, string.Empty);
            // The association runs on a worker, so the UI thread stays free to show progress and
            // take a cancel.
            Threading.Queue(AssociateGamesInBackground);
        }

        public void ScanLibrary()
        {
            if (OptionsPageViewModelBase.CheckAchievementScan())
            {
                new global::ValtaLor.Writers.AchievementScanner(null, false).OnSelect();
            }
        }

        /// <summary>
        /// Static because it touches no page state; the integration fills in both counts and is
        /// handed the cancel check and the progress callback.
        /// </summary>
        private static void AssociateGamesInBackground()
        {
            GogIntegration.AssociateGamesToGog(out var associatedCount, out var totalCount,
                IsAssociationCancelled, ReportAssociationProgress);

            // Once association returns, this runs through Threading.Invoke at Input priority: it
            // hides the working view, starts the image download queue, then shows the result.
            Threading.Invoke(() =>
            {
                App.MainViewModel.WorkingViewModel.Hide();
                ImageDownloaderHelp.ProcessQueue();
                // The message gets the associated count first and the total second, for example 12
                // and 40.
                MessageBoxManager.ShowInfo(string.Format(Properties.Strings.MessageGamesAssociatedToGog,
                    associatedCount, totalCount));
            }, DispatcherPriority.Input);
        }

        /// <summary>
        /// Called by the integration while it works; it returns the Cancelled flag of the shared
        /// working view.
        /// </summary>
        private static bool IsAssociationCancelled()
        {
            return App.MainViewModel.WorkingViewModel.Cancelled;
        }

        /// <summary>
        /// Every progress report goes through Threading.Invoke, so it runs at Input priority
        /// instead of on the worker.
        /// </summary>
        private static void ReportAssociationProgress(int current, int total)
        {
            Threading.Invoke(() =>
                App.MainViewModel.WorkingViewModel.ReportProgress(current, total,
                    Properties.Strings.LabelAssociatingGamesToGog, string.Empty), DispatcherPriority.Input);
        }

        private void OpenPrivacyUrl()
        {
            Root.OpenWebLink(PrivacyUrl);
        }

        private bool m_DisableCheevoWarnings;
        private string m_GogProfileName;
        private bool m_GalaxyLaunchValue;
    }
}
