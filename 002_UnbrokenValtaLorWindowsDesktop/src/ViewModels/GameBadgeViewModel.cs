/*
 * Thin view model that exposes one game badge's name and its image, taken from BadgeManager.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class GameBadgeViewModel : ViewModelBase
    {
        private readonly Plugins.Data.IGameBadge _Badge;

        public GameBadgeViewModel(Plugins.Data.IGameBadge badge)
        {
            _Badge = badge;
        }

        /// <summary>
        /// The image is fetched again from BadgeManager on every read of Icon.
        /// </summary>
        public System.Drawing.Image Icon => BadgeManager.GetImage(_Badge);

        public string Name => _Badge.Name;
    }
}
