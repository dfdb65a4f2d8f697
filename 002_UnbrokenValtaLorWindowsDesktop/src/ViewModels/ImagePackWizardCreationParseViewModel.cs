using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Create image pack wizard: finds, for each game of the chosen platform, its image of the chosen type (and
    /// region), fills the preview page with them and moves on (to the "no images" page when there are none).
    /// </summary>
    public class ImagePackWizardCreationParseViewModel : WizardPageViewModelBase
    {
        private volatile bool m_Cancelled;

        public ImagePackWizardCreationParseViewModel()
        {
            Title = Strings.LabelCreatingImagePackEllipsis;
            ShowBackButton = false;
            ShowNextButton = false;
        }

        public override void OnActivated()
        {
            m_Cancelled = false;
            var options = WizardViewModel?.GetPage<ImagePackWizardCreationOptionsViewModel>();
            var platform = options?.Platform;
            var imageType = options?.ImageType;
            var region = options?.Region;
            Threading.Queue(() =>
            {
                var items = FindImages(platform, imageType, region);
                Threading.Invoke(() =>
                {
                    if (m_Cancelled || WizardViewModel?.ActivePageViewModel != this)
                        return;

                    var preview = WizardViewModel.GetPage<ImagePackWizardCreationPreviewViewModel>();
                    preview.Items.Clear();
                    preview.Items.AddRange(items);
                    if (items.Count > 0)
                        WizardViewModel.GoToPageType(typeof(ImagePackWizardCreationPreviewViewModel));
                    else
                        WizardViewModel.GoToPageType(typeof(ImagePackWizardNoImagesViewModel));
                }, DispatcherPriority.Input);
            });
        }

        /// <summary>The first image of the type (in the region's folder when a region is given) of each game of the platform, by title.</summary>
        internal static List<ImagePackWizardCreationPreviewViewModel.Item> FindImages(string platform, string imageType, string region)
        {
            var items = new List<ImagePackWizardCreationPreviewViewModel.Item>();
            if (string.IsNullOrWhiteSpace(platform) || string.IsNullOrWhiteSpace(imageType))
                return items;

            var games = Root.DataManager.Games.Values.OfType<Game>()
                .Where(g => string.Equals(g.Platform, platform, StringComparison.OrdinalIgnoreCase))
                .OrderBy(g => g.Title, StringComparer.CurrentCultureIgnoreCase);
            foreach (var game in games)
            {
                var path = (string.IsNullOrWhiteSpace(region)
                        ? game.GetImageFilePaths(imageType, false)
                        : game.GetImageFilePaths(imageType, region))
                    .FirstOrDefault();
                if (string.IsNullOrWhiteSpace(path))
                    continue;

                items.Add(new ImagePackWizardCreationPreviewViewModel.Item(game.Title, path, game.ValtaLorDbId?.ToString(CultureInfo.InvariantCulture)));
            }

            return items;
        }

        public override void OnCancelled()
        {
            m_Cancelled = true;
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate() => true;
    }
}
