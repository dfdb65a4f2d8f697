using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public partial class DownloadMetadataAndMediaMenuAction
    {
        /// <summary>Queues the Steam trailer video of a Steam game that has no video yet.</summary>
        private static void SearchSteam(Game game) => QueueSteamTrailerVideo(game);
    }
}
