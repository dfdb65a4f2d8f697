// Stand-in for the GOG account and web API (a public profile's owned games, game details, association
// of library games with GOG ids). No account can be reached here: nothing owned, no details.
// Games installed in a folder are read from their goggame-*.info files by the real code
// (src/Unbroken/ValtaLor/Windows/Integrations/Gog/Gog.cs).
namespace Unbroken.ValtaLor.Windows.Integrations.Gog
{
    using System;
    using System.Collections.Generic;

    public static partial class Gog
    {
        /// <summary>The public profile's games: none can be fetched here (null means they could not be read).</summary>
        public static List<GameData> GetOwnedGamesFromPublicAccount(string profileName) => null;

        public static void AssociateGamesToGog(out int associatedCount, out int totalCount, Func<bool> cancelled, Action<int, int> progress)
        {
            associatedCount = 0;
            totalCount = 0;
        }

        public class GameData
        {
            public string GogAppId { get; set; }

            public string Title { get; set; }

            public string AppPath { get; set; }

            public bool HasAchievements { get; set; }

            public DateTime? LastPlayed { get; set; }

            public int Playtime { get; set; }
        }
    }
}

namespace Unbroken.ValtaLor.Windows.Integrations.Gog.Models
{
    using System;

    /// <summary>A game's details on GOG's store: none can be fetched here.</summary>
    public class GogGame
    {
        public static GogGame FromGameId(string gameId) => null;

        public string Id { get; set; }

        public string Description { get; set; }

        public DateTime? ReleaseDate { get; set; }

        public string[] Publishers { get; set; }

        public string[] Developers { get; set; }

        public string[] Tags { get; set; }

        public string Rating { get; set; }

        public string Series { get; set; }

        public bool HasControllerSupport { get; set; }

        public bool HasAchievements { get; set; }

        /// <summary>The game's page on GOG's store.</summary>
        public string StoreUrl { get; set; }

        public string[] BoxArtImages { get; set; }

        public string[] ScreenShots { get; set; }
    }
}
