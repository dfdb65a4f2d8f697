// Stand-in for the Ubisoft Connect account and its web API (owned games and their pictures).
// No account can be reached here: nothing owned, no game found by id.
namespace Unbroken.ValtaLor.Windows.Integrations.Uplay
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Windows.Integrations.Uplay.Models;

    public static partial class Uplay
    {
        /// <summary>The account's games: none without an account (null means they could not be read).</summary>
        public static List<UplayGame> GetLibraryGames() => null;

        public static UplayGame GetGameById(string uplayGameId) => null;
    }
}

namespace Unbroken.ValtaLor.Windows.Integrations.Uplay.Models
{
    public class UplayGame
    {
        public string UplayId { get; set; }

        public string Name { get; set; }

        public string SortTitle { get; set; }

        public bool IsInstalled { get; set; }

        public string ThumbnailImageUrl { get; set; }

        public string BackgroundImageUrl { get; set; }

        public string LogoImageUrl { get; set; }
    }
}

namespace Unbroken.ValtaLor.Windows.Integrations.Uplay
{
    using System.Collections.Generic;

    public static partial class Uplay
    {
        /// <summary>Whether the Ubisoft Connect app is installed (its registry entry): not on this machine.</summary>
        public static bool IsInstalled => false;

        /// <summary>Installed Ubisoft games by id, from the app's registry entries: none here.</summary>
        public static Dictionary<string, string> GetInstalledIds() => new Dictionary<string, string>();
    }
}
