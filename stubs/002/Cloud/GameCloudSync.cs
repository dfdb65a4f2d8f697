// Stand-in for the games database's cloud sync of a library (play statistics, removed games, favourites sent to the account).
// No server is reached here: the account takes nothing, as a server with no account would answer.
namespace Unbroken.ValtaLor.Cloud
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Data;

    public static class GameCloudSync
    {
        /// <summary>Sends the games' statistics (and the removed game ids and favourites when given); true when the account took them.</summary>
        public static bool SendGames(string token, string installationId, IList<GameBase> games, IList<string> removedGameIds, bool includeFavorites) => false;
    }
}
