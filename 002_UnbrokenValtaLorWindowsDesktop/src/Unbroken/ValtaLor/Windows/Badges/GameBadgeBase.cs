using System.Drawing;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Badges
{
    /// <summary>
    /// The program's own badges: each says from the game's data whether it shows on the game.
    /// </summary>
    public abstract class GameBadgeBase : IGameBadge
    {
        protected GameBadgeBase(string name, string uniqueId)
        {
            Name = name;
            UniqueId = uniqueId;
        }

        public string Name { get; }

        public string UniqueId { get; }

        /// <summary>The picture shown where no Images\Badges\&lt;name&gt;.png exists: the program's one plain placeholder.</summary>
        public Image DefaultIcon => Properties.Resources.Badge;

        public bool GetAppliesToGame(IGame game) => game is Game g && AppliesTo(g);

        public abstract bool AppliesTo(Game game);

        /// <summary>Whether the game works with (or needs) a controller of the category.</summary>
        protected static bool SupportsController(Game game, string category) =>
            game.Controllers?.Any(c => c.SupportLevel > 0 && !string.IsNullOrEmpty(c.ControllerId) &&
                                       Root.DataManager.GameControllers.TryGetValue(c.ControllerId, out GameController controller) &&
                                       string.Equals(controller.Category, category, System.StringComparison.OrdinalIgnoreCase)) == true;

        /// <summary>The files of the game's folder under Saves (saved games), or of its States sub-folder (save states).</summary>
        protected static bool HasSaveFiles(Game game, bool states)
        {
            var folder = Path.Combine(NamingHelper.RootFolder, "Saves", NamingHelper.CoerceValidFileName(game.Platform ?? string.Empty),
                NamingHelper.CoerceValidFileName(game.Title ?? string.Empty));
            if (states)
                folder = Path.Combine(folder, "States");
            return Directory.Exists(folder) && Directory.EnumerateFiles(folder).Any();
        }
    }
}
