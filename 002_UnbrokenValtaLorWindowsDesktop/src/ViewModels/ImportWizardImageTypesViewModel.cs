using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The wizard page where the image types to download are chosen, with the rough-match and media-limit options.
    /// </summary>
    public class ImportWizardImageTypesViewModel : WizardPageViewModelBase
    {
        public class ImageTypeDownload : PropertyChangedBase
        {
            private bool _Download;

            public ImageTypeDownload(string imageType, bool download)
            {
                ImageType = imageType;
                _Download = download;
            }

            public string ImageType { get; }

            public bool Download
            {
                get { return _Download; }
                set
                {
                    _Download = value;
                    NotifyOfPropertyChange(() => Download);
                }
            }
        }

        private bool _RemoveRoughMatches;
        private int? _MediaLimit;

        /// <param name="imageTypes">Each image type with whether it is chosen at first.</param>
        public ImportWizardImageTypesViewModel(IEnumerable<KeyValuePair<string, bool>> imageTypes)
        {
            Title = Strings.LabelImageTypeColon;
            ImageTypes = new BindableCollection<ImageTypeDownload>(
                (imageTypes ?? Enumerable.Empty<KeyValuePair<string, bool>>())
                    .Where(t => !string.IsNullOrWhiteSpace(t.Key))
                    .Select(t => new ImageTypeDownload(t.Key, t.Value)));
            _RemoveRoughMatches = Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
            _MediaLimit = Root.DataManager.Settings.ImportDefaultMediaLimit;
        }

        public BindableCollection<ImageTypeDownload> ImageTypes { get; }

        /// <summary>Whether images that only roughly match the game are left out.</summary>
        public bool RemoveRoughMatches
        {
            get { return _RemoveRoughMatches; }
            set
            {
                _RemoveRoughMatches = value;
                NotifyOfPropertyChange(() => RemoveRoughMatches);
            }
        }

        /// <summary>The most images of one type to download for a game; null for no limit.</summary>
        public int? MediaLimit
        {
            get { return _MediaLimit; }
            set
            {
                _MediaLimit = value > 0 ? value : null;
                NotifyOfPropertyChange(() => MediaLimit);
            }
        }
    }
}
