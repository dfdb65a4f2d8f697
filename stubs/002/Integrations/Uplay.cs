// Stand-in for the Ubisoft Connect account and its web API (owned games and their pictures).
// No account can be reached here: nothing owned, no game found by id. The launcher and the games installed
// through it are read from its registry entries by the real code (src/Unbroken/ValtaLor/Windows/Integrations/Uplay/Uplay.cs).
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
