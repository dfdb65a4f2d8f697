// Stand-in for the GOG achievement web API (a player's unlocked achievements of a game).
// No account can be reached here: no game has achievement data from it.
namespace Unbroken.ValtaLor.Windows.Integrations.Gog
{
    using Unbroken.ValtaLor.Windows.Data;

    public static partial class Gog
    {
        /// <summary>Reads the player's achievements of the GOG game; none can be read here.</summary>
        public static void UpdateAchievementProgress(Game game, string gogGameId)
        {
            game.HasGogAchievements = false;
        }
    }
}
