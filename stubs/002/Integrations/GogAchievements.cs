// Stand-in for the GOG achievement web API (a player's unlocked achievements of a game).
// No account can be reached here: the server has no data for any game, so nothing in the library changes.
namespace Unbroken.ValtaLor.Windows.Integrations.Gog
{
    using Unbroken.ValtaLor.Windows.Data;

    public static partial class Gog
    {
        /// <summary>Reads the player's achievements of the GOG game into it; the server answers nothing here.</summary>
        public static void UpdateAchievementProgress(Game game, string gogGameId)
        {
        }
    }
}
