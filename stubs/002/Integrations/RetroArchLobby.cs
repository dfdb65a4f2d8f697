// Stand-in for the libretro netplay lobby server (the list of RetroArch netplay sessions open on the internet).
// No server is reached here: the lobby is empty.
namespace Unbroken.ValtaLor.Windows
{
    public static partial class RetroArchNetplay
    {
        /// <summary>The sessions the lobby server lists now: none.</summary>
        public static RetroArchNetplayLobbyGame[] GetCurrentLobbyGames() => new RetroArchNetplayLobbyGame[0];
    }
}
