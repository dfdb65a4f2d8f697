/*
 * Wizard page where the user picks an image pack path, a platform, an image type and an optional
 * region. The constructor fills the three choice lists once, each sorted alphabetically. Setting
 * Path, whether typed or chosen through BrowseFileCommand, tries to preselect platform, image type
 * and region from the file name. Validate checks platform, then image type, then path. The first
 * failure shows an error, moves focus to the matching control in the view and returns false.
 */
using System.Linq;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ImagePackWizardPlatformSelectViewModel : WizardPageViewModelBase
    {
        public System.Windows.Input.ICommand BrowseFileCommand
        {
            get
            {
                // A new command is built on every read. Its callback assigns Path rather than the
                // field, so the file-name matching in the Path setter runs for browsed files too.
                return new Unbroken.ValtaLor.Windows.Desktop.Commands.BrowseFileCommand((string path) =>
                {
                    Path = path;
                }, Unbroken.ValtaLor.Properties.Strings.LabelArchiveBrowseFilter, null);
            }
        }

        public string BrowseLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelBrowseEllipsis;
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. The Path setter raises the notification
        /// itself when it changes this value, and so do the matching Platform and Region
        /// properties.
        /// </summary>
        public string ImageType { get; set; }

        public Caliburn.Micro.BindableCollection<string> ImageTypes
        {
            get
            {
                return this.imageTypes;
            }
        }

        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                // Notification for Path is raised before the matching, so the view shows the new
                // path even when nothing in the name matches.
                this.path = value;
                base.NotifyOfPropertyChange(() => this.Path);

                if (!string.IsNullOrWhiteSpace(this.path))
                {
                   // Only the file name without extension is matched. For "C:\packs\Alpha Two.zip"
                   // the name is "Alpha Two".
                   var name = System.IO.Path.GetFileNameWithoutExtension(path);
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        // Candidates are tried longest first, so a longer entry wins over a
                        // shorter one it contains. With "Alpha" and "Alpha Two" in the list, the
                        // name "AlphaTwo set" matches "Alpha Two" through its space-stripped form.
                        // The plain "Alpha" is never reached. Contains here is case-sensitive.
                        var platform = Platforms.OrderByDescending(x => x.Length).FirstOrDefault(p => name.Contains(p) || name.Contains(p.Replace(" ", "")));

                        // FirstOrDefault returns null when no entry matches, so the current
                        // selection is kept, not cleared.
                        if (!string.IsNullOrWhiteSpace(platform))
                        {
                            Platform = platform;
                            base.NotifyOfPropertyChange(() => this.Platform);
                        }

                        var imageType = this.ImageTypes.OrderByDescending(x => x.Length).FirstOrDefault(p => name.Contains(p) || name.Contains(p.Replace(" ", "")));

                        if (!string.IsNullOrWhiteSpace(imageType))
                        {
                            ImageType = imageType;
                            base.NotifyOfPropertyChange(() => this.ImageType);
                        }

                        // Regions holds an empty entry, and every name contains the empty string.
                        // Because it is shortest, it is tried last and is returned only when no
                        // real region matches. The whitespace check below then skips it, so the
                        // current Region stays.
                        var region = Regions.OrderByDescending(x => x.Length).FirstOrDefault(p => name.Contains(p) || name.Contains(p.Replace(" ", "")));

                        if (!string.IsNullOrWhiteSpace(region))
                        {
                            Region = region;
                            base.NotifyOfPropertyChange(() => this.Region);
                        }
                   }
                }
            }
        }

        public string Platform { get; set; }

        public Caliburn.Micro.BindableCollection<string> Platforms
        {
            get
            {
                return this.platforms;
            }
        }

        public string Region { get; set; }

        public Caliburn.Micro.BindableCollection<string> Regions
        {
            get
            {
                return this.regions;
            }
        }

        public string SelectImagePathLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelImagePackColon;
            }
        }

        public string SelectImageTypeLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelImageTypeColon;
            }
        }

        public string SelectPlatformLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelPlatform;
            }
        }

        public string SelectRegionLabel
        {
            get
            {
                return Unbroken.ValtaLor.Properties.Strings.LabelRegionLeaveBlankToAssignNoneColon;
            }
        }

        private Caliburn.Micro.BindableCollection<string> imageTypes;

        private string path;

        private Caliburn.Micro.BindableCollection<string> platforms;

        private Caliburn.Micro.BindableCollection<string> regions;


        public ImagePackWizardPlatformSelectViewModel()
        {
            this.Title = Unbroken.ValtaLor.Properties.Strings.LabelImagePackOptions;
            // Image types come from the plugin data list and platforms from the names in
            // Root.DataManager.Platforms, both sorted ascending.
            this.imageTypes = new Caliburn.Micro.BindableCollection<string>((from x in Unbroken.ValtaLor.Plugins.Data.ImageTypes.GetList()
                                                                             orderby x
                                                                             select x).ToArray<string>());
            this.platforms = new Caliburn.Micro.BindableCollection<string>((from x in Root.DataManager.Platforms.Values
                                                                             select x.Name into x
                                                                             orderby x
                                                                             select x).ToArray<string>());
            // The empty string is added before the sorted regions so it stays first in the list.
            // It is the "none" choice that the region label describes.
            this.regions = new Caliburn.Micro.BindableCollection<string>();
            this.Regions.Add("");
            this.Regions.AddRange((from x in Root.DataManager.GetAllRegions(true, true, true, false, false, false, false, false, null)
                                   orderby x
                                   select x).ToArray<string>());
            // Region defaults to that empty first entry. Validate never checks Region, so blank is
            // accepted.
            this.Region = this.Regions.First<string>();
        }



        /// <summary>
        /// Activation, cancel and deactivation need no work on this page. All state lives in the
        /// properties.
        /// </summary>
        public override void OnActivated()
        {
        }


        public override void OnCancelled()
        {
        }


        public override void OnDeactivated()
        {
        }



        public override bool Validate()
        {
            bool result;
            // Checks run in a fixed order, and only the first failure is reported. A blank or
            // whitespace-only value counts as missing.
            if (!string.IsNullOrWhiteSpace(this.Platform))
            {
                if (string.IsNullOrWhiteSpace(this.ImageType))
                {
                    MessageBoxManager.ShowError(this.WizardViewModel.Window, Unbroken.ValtaLor.Properties.Strings.ErrorPleaseSelectAnImageType);
                    // The control is looked up by name in the bound view. If the view is missing,
                    // or the name is not a ComboBox, the null-conditional skips the focus call but
                    // still returns false.
                    System.Windows.Controls.ComboBox comboBox = ((System.Windows.FrameworkElement)this.View)?.FindName("ImageTypeBox") as System.Windows.Controls.ComboBox;
                    ((System.Windows.UIElement)comboBox)?.Focus();
                    result = false;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(this.Path))
                    {
                        MessageBoxManager.ShowError(this.WizardViewModel.Window, Unbroken.ValtaLor.Properties.Strings.ErrorSelectImagePathLocation);
                        System.Windows.Controls.TextBox textBox = ((System.Windows.FrameworkElement)this.View)?.FindName("PathTextBox") as System.Windows.Controls.TextBox;
                        ((System.Windows.UIElement)textBox)?.Focus();
                        result = false;
                    }
                    else
                    {
                        bool flag;
                        try
                        {
                            // Either an existing file or an existing directory is accepted as an
                            // image pack path.
                            if (!System.IO.File.Exists(this.Path) && !System.IO.Directory.Exists(this.Path))
                            {
                                MessageBoxManager.ShowError(this.WizardViewModel.Window, Unbroken.ValtaLor.Properties.Strings.ErrorPathProvidedDoesNotExist);
                                System.Windows.Controls.TextBox textBox2 = ((System.Windows.FrameworkElement)this.View)?.FindName("PathTextBox") as System.Windows.Controls.TextBox;
                                ((System.Windows.UIElement)textBox2)?.Focus();
                                flag = false;
                                return flag;
                            }
                            flag = true;
                        }
                        catch
                        {
                            // Any exception thrown while checking the path is reported the same
                            // way as a path that does not exist.
                            MessageBoxManager.ShowError(this.WizardViewModel.Window, Unbroken.ValtaLor.Properties.Strings.ErrorPathProvidedDoesNotExist);
                            System.Windows.Controls.TextBox textBox3 = ((System.Windows.FrameworkElement)this.View)?.FindName("PathTextBox") as System.Windows.Controls.TextBox;
                            ((System.Windows.UIElement)textBox3)?.Focus();
                            flag = false;
                        }
                        // flag is true only when the existence check passed without throwing.
                        result = flag;
                    }
                }
            }
            else
            {
                MessageBoxManager.ShowError(this.WizardViewModel.Window, Unbroken.ValtaLor.Properties.Strings.ErrorPleaseSelectAPlatform);
                ((System.Windows.UIElement)(((System.Windows.FrameworkElement)this.View)?.FindName("PlatformBox") as System.Windows.Controls.ComboBox))?.Focus();
                result = false;
            }
            return result;
        }
    }
}
