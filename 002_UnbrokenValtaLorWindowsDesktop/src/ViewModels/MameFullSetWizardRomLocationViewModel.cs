/*
 * Wizard page state for choosing a MAME ROM folder and the full-set version it holds. The
 * constructor queues a load of installable MAME versions through Threading.PriorityQueue. Setting
 * the folder path, by typing or through the browse dialog, tries to pick a version from a "0.ddd"
 * pattern in the path. Next is enabled only when both a path and a version are set, and that state
 * is passed to the wizard only while this page is active. Validate then requires an existing
 * folder with at least 600 files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class MameFullSetWizardRomLocationViewModel : WizardPageViewModelBase
    {
        #region Public Properties

        /// <summary>
        /// A new command is built on every read. The dialog starts in the current folder path, or
        /// in a "Games" folder under NamingHelper.RootFolder when the path is blank.
        /// </summary>
        public System.Windows.Input.ICommand BrowseCommand
        {
            get
            {
                return new BrowseFolderCommand(
                    OnFolderSelected,
                    String.IsNullOrWhiteSpace(FolderPath) ? Path.Combine(NamingHelper.RootFolder, "Games") : FolderPath);
            }
        }

        public string BrowseLabel
        {
            get { return Properties.Strings.LabelBrowseEllipsis; }
        }

        /// <summary>
        /// The setter does not raise a change notification for FolderPath itself, so callers that
        /// change it from code must notify, as OnFolderSelected does.
        /// </summary>
        public string FolderPath
        {
            get { return m_FolderPath; }
            set
            {
                m_FolderPath = value;
                SelectVersionFromFolderPath();
                NotifyOfPropertyChange(() => MameVersionVisibility);
                UpdateNextEnabled();
            }
        }

        public string FolderPathLabel
        {
            get { return Properties.Strings.LabelPleaseEnterYourMameRomFolderPath; }
        }

        public string MameVersion
        {
            get { return m_MameVersion; }
            set
            {
                m_MameVersion = value;
                UpdateNextEnabled();
            }
        }

        /// <summary>
        /// The version selector stays hidden until a non-blank path exists and the version list has
        /// loaded with at least one entry.
        /// </summary>
        public System.Windows.Visibility MameVersionVisibility
        {
            get
            {
                return String.IsNullOrWhiteSpace(FolderPath)
                    ? Visibility.Collapsed
                    : (MameVersions == null
                        ? Visibility.Collapsed
                        : Visibility.Visible);
            }
        }

        /// <summary>
        /// Key is the emulator version Identifier and Value is its display Label. Version matching
        /// in SelectVersionFromFolderPath compares against the Value.
        /// </summary>
        public KeyValuePair<string, string>[] MameVersions
        {
            get { return m_MameVersions; }
            private set { m_MameVersions = value; }
        }

        public string PageContent
        {
            get { return Properties.Strings.LabelMameFullSetImportRomLocationContent; }
        }

        public string VersionLabel
        {
            get { return Properties.Strings.LabelFullSetVersionColon; }
        }

        #endregion Public Properties

        #region Public Constructors

        public MameFullSetWizardRomLocationViewModel()
        {
            Title = Properties.Strings.LabelWhereAreYourMameRomsLocated;
            // Next stays off until UpdateNextEnabled sees both a folder path and a version.
            NextButtonEnabled = false;
            Threading.PriorityQueue(LoadMameVersions);
        }

        #endregion Public Constructors

        #region Public Methods

        public override void OnActivated()
        {
            m_IsActive = true;
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
            m_IsActive = false;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// For example, "Roms\MAME 0.150" matches "0.150", which parses to 0.15 and formats back as
        /// "0.150" before it is compared with each label. The method does nothing if the path is
        /// blank, the versions have not loaded, or no label matches. An earlier selection is then
        /// left unchanged.
        /// </summary>
        private void SelectVersionFromFolderPath()
        {
            if (!String.IsNullOrWhiteSpace(m_FolderPath)
                && MameVersions != null)
            {
                var versionMatch = Regex.Match(m_FolderPath, "0\\.\\d{3}");
                float versionNumber;
                if (versionMatch.Success
                    && float.TryParse(versionMatch.Value.Trim(), out versionNumber))
                {
                    var firstVersion = MameVersions
                        .FirstOrDefault(item => item.Value == versionNumber.ToString("F3"));
                    if (!String.IsNullOrWhiteSpace(firstVersion.Key))
                    {
                        MameVersion = firstVersion.Key;
                        NotifyOfPropertyChange(() => MameVersion);
                    }
                }
            }
        }

        private void UpdateNextEnabled()
        {
            // NextButtonEnabled is always kept current, but the wizard's own Next flag is only
            // pushed while this page is active. The push is dispatched at Input priority.
            NextButtonEnabled = !String.IsNullOrWhiteSpace(m_FolderPath) && !String.IsNullOrWhiteSpace(MameVersion);
            if (m_IsActive)
            {
                Threading.Invoke(ApplyNextEnabled, System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Directory.Exists returns false for a blank path, so a blank path gets the missing-folder
        /// error. Directory.GetFiles counts only files directly in the folder, not those in
        /// subfolders.
        /// </summary>
        public override bool Validate()
        {
            if (Directory.Exists(FolderPath))
            {
                if (Directory.GetFiles(FolderPath).Length < 600)
                {
                    MessageBoxManager.ShowError(WizardViewModel.Window,
                        Properties.Strings.ErrorFolderDoesNotContainFullMameRomset);
                    // Focus returns to the first TextBox found in the view so the user can correct
                    // the path.
                    var textBoxes = FindVisualChildren<TextBox>(View);
                    if (textBoxes != null)
                    {
                        textBoxes.FirstOrDefault()?.Focus();
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }

            MessageBoxManager.ShowError(WizardViewModel.Window,
                Properties.Strings.ErrorFolderDoesNotExist);
            var textBoxes1 = FindVisualChildren<TextBox>(View);
            if (textBoxes1 != null)
            {
                textBoxes1.FirstOrDefault()?.Focus();
            }
            return false;
        }

        /// <summary>
        /// The selected absolute path is stored in relative form. Assigning through the property
        /// runs version matching and the Next update.
        /// </summary>
        private void OnFolderSelected(string folderPath)
        {
            FolderPath = FileHelper.GetRelativePath(folderPath);
            NotifyOfPropertyChange(() => FolderPath);
        }

        private void LoadMameVersions()
        {
            // If no versions are returned, or the list is empty, both the version and the list are
            // cleared. This hides the selector and keeps Next disabled.
            var versions = Root.GetBestEmulatorController("MAME", "Arcade").GetInstallableVersions();
            if (versions != null)
            {
                var versionList = new List<KeyValuePair<string, string>>();
                versionList.AddRange(versions.Select(v => new KeyValuePair<string, string>(v.Identifier, v.Label)));
                if (!versionList.Any())
                {
                    MameVersion = null;
                    MameVersions = null;
                    NotifyOfPropertyChange(() => MameVersion);
                    NotifyOfPropertyChange(() => MameVersions);
                    NotifyOfPropertyChange(() => MameVersionVisibility);
                    UpdateNextEnabled();
                }
                else
                {
                    MameVersions = versionList.ToArray();
                    // The folder path may have been entered before the versions finished loading,
                    // so matching is run again here.
                    SelectVersionFromFolderPath();
                    NotifyOfPropertyChange(() => MameVersion);
                    NotifyOfPropertyChange(() => MameVersions);
                    NotifyOfPropertyChange(() => MameVersionVisibility);
                    UpdateNextEnabled();
                }
            }
            else
            {
                MameVersion = null;
                MameVersions = null;
                NotifyOfPropertyChange(() => MameVersion);
                NotifyOfPropertyChange(() => MameVersions);
                NotifyOfPropertyChange(() => MameVersionVisibility);
                UpdateNextEnabled();
            }
        }

        /// <summary>
        /// This check guards against the queued call running after the user has moved to another
        /// page. The enabled state is worked out again at run time rather than captured earlier.
        /// </summary>
        private void ApplyNextEnabled()
        {
            var model = WizardViewModel;
            if (model == null
                || model.ActivePageViewModel != this)
            {
                return;
            }
            model.NextEnabled = !String.IsNullOrWhiteSpace(m_FolderPath) && !String.IsNullOrWhiteSpace(MameVersion);
        }

        #endregion Private Methods

        #region Private Fields

        /// <summary>
        /// This flag is set by OnActivated and cleared by OnDeactivated. It stops UpdateNextEnabled
        /// from changing the wizard's Next button for other pages.
        /// </summary>
        private bool m_IsActive;
        private string m_FolderPath;
        private string m_MameVersion;
        private KeyValuePair<string, string>[] m_MameVersions;

        #endregion Private Fields
    }
}
