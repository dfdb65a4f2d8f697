/*
 * Wizard page that gathers the options for creating an image pack: image type, platform, optional
 * region and the destination zip path. The constructor fills the three choice lists and preselects
 * the first entry of each. Browsing for a folder joins it with a default filename built from the
 * current platform, image type and region. Validate accepts only a non-blank path whose directory
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ImagePackWizardCreationOptionsViewModel : WizardPageViewModelBase
    {
        #region Properties

        /// <summary>
        /// Each read builds a new BrowseFolderCommand that passes the chosen folder to
        /// PathBrowseFolderAction.
        /// </summary>
        public ICommand BrowseFolderCommand
        {
            get { return new BrowseFolderCommand(PathBrowseFolderAction, null); }
        }

        public string BrowseLabel
        {
            get { return Strings.LabelBrowseEllipsis; }
        }

        public string ImageType { get; set; }

        public string ImageTypeLabel
        {
            get { return Strings.LabelImageTypeColon; }
        }

        public BindableCollection<string> ImageTypes { get; }

        /// <summary>
        /// Raises change notification so the view shows a path set in code by the browse action.
        /// </summary>
        public string Path
        {
            get { return path; }
            set
            {
                path = value;
                NotifyOfPropertyChange(() => Path);
            }
        }

        public string PathLabel
        {
            get { return Strings.LabelDestinationColon; }
        }

        public string Platform { get; set; }

        public string PlatformLabel
        {
            get { return Strings.LabelPlatform; }
        }

        public BindableCollection<string> Platforms { get; }

        public string Region { get; set; }

        public string RegionLabel
        {
            get { return Strings.LabelPreferredRegionLeaveBlankIfNoPreference; }
        }

        public BindableCollection<string> Regions { get; }

        #endregion

        #region Fields

        private string path;

        #endregion

        #region Constructors

        public ImagePackWizardCreationOptionsViewModel()
        {
            Title = Strings.LabelImagePackOptions;
            ImageTypes = new BindableCollection<string>(
                Plugins.Data.ImageTypes.GetList().OrderBy(p => p));
            ImageType = ImageTypes.FirstOrDefault();
            // Lists only platforms that at least one loaded game uses, matched by name with
            // Equals, sorted alphabetically, so platforms without games never appear.
            Platforms =
                new BindableCollection<string>(
                    Root.DataManager.Platforms.Values.Select(p => p.Name)
                        .Where(
                            p =>
                                Root.DataManager.Games.Values.Any(
                                    g => g.Platform.Equals(p)))
                        .OrderBy(p => p));
            Platform = Platforms.FirstOrDefault();
            Regions = new BindableCollection<string>();
            // The empty first entry means no preferred region and is the default selection.
            Regions.Add(string.Empty);
            Regions.AddRange(
                Root.DataManager.GetAllRegions(true, true, true, false, false, false, false, false)
                    .OrderBy(r => r));
            Region = Regions.FirstOrDefault();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns an empty string unless both Platform and ImageType are non-blank. A non-blank
        /// ScrapeAs replaces the platform name. Example: platform P with blank ScrapeAs, image type
        /// T and region R give "P - T (R).zip", and with no region "P - T.zip".
        /// </summary>
        private string BuildDefaultFilename()
        {
            if ((string.IsNullOrWhiteSpace(Platform) == false)
                && (string.IsNullOrWhiteSpace(ImageType) == false))
            {
                PlatformBase platform;
                var scrapeAs = Root.DataManager.Platforms.TryGetValue(Platform, out platform)
                    ? platform.ScrapeAs
                    : null;
                // A blank ScrapeAs becomes null so that the ?? below falls back to the platform
                // name.
                if (string.IsNullOrWhiteSpace(scrapeAs)) scrapeAs = null;
                if (!string.IsNullOrWhiteSpace(Region))
                {
                    return string.Format(
                        "{0} - {1} ({2}).zip",
                        scrapeAs ?? Platform,
                        ImageType,
                        Region);
                }
                return string.Format(
                    "{0} - {1}.zip",
                    scrapeAs ?? Platform,
                    ImageType);
            }
            return string.Empty;
        }

        public override void OnActivated()
        {
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        private void PathBrowseFolderAction(string folder)
        {
            // Overwrites any typed path. When the default filename is empty, Combine returns the
            // folder alone.
            Path = System.IO.Path.Combine(folder, BuildDefaultFilename());
        }

        public override bool Validate()
        {
            // A blank path is rejected first. Focus goes to a control named PathTextBox if the
            // view has one.
            if (string.IsNullOrWhiteSpace(Path))
            {
                MessageBoxManager.ShowError(
                    WizardViewModel.Window,
                    Strings.ErrorSelectPathForImagePackBeforeContinuing);

                var textBox = View?.FindName("PathTextBox") as TextBox;

                textBox?.Focus();
                return false;
            }

            try
            {
                // A root path such as C:\ yields null here and fails the blank check. Malformed
                // paths can throw, and the catch below reports them.
                var directory = System.IO.Path.GetDirectoryName(Path);
                if (string.IsNullOrWhiteSpace(directory)
                    || (System.IO.Directory.Exists(directory) == false))
                {
                    MessageBoxManager.ShowError(
                        WizardViewModel.Window,
                        Strings.ErrorPathProvidedDoesNotExist);

                    var textBox = View?.FindName("PathTextBox") as TextBox;

                    textBox?.Focus();
                    return false;
                }

                // Only the directory must exist; the zip file itself need not exist yet.
                return true;
            }
            catch
            {
                // Any exception from the path checks is reported with the same message as a
                // missing directory.
                MessageBoxManager.ShowError(
                    WizardViewModel.Window,
                    Strings.ErrorPathProvidedDoesNotExist);

                var textBox = View?.FindName("PathTextBox") as TextBox;

                textBox?.Focus();
                return false;
            }
        }

        #endregion
    }
}
