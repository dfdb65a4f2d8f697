using System;
using System.Diagnostics;
using System.IO;
using Unbroken.ValtaLor.Windows.Integrations.Gog;

namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// GOG and Origin games started through their store's client when Options ask for it (GogLaunchWithClient,
    /// OriginLaunchWithClient): GOG Galaxy runs the game by its GOG id and folder, the EA app / Origin by its offer id.
    /// </summary>
    public static class ClientLaunching
    {
        /// <summary>How the game starts through its client, or null when it starts as usual.</summary>
        public static ProcessStartInfo GetStartInfo(Game game)
        {
            var settings = Root.DataManager?.Settings;
            if (settings == null || game == null)
                return null;
            if (settings.OriginLaunchWithClient && game.HasOriginAppId(out var originAppId))
                return new ProcessStartInfo("origin2://game/launch?offerIds=" + Uri.EscapeDataString(originAppId) + "&autoDownload=1") { UseShellExecute = true };
            if (!settings.GogLaunchWithClient || string.IsNullOrWhiteSpace(game.GogAppId))
                return null;
            var client = Gog.GetGalaxyClientPath();
            if (client == null)
                return null;
            var folder = !string.IsNullOrWhiteSpace(game.RootFolder) ? FileHelper.GetFullPath(game.RootFolder)
                : string.IsNullOrWhiteSpace(game.ApplicationPath) ? null : Path.GetDirectoryName(FileHelper.GetFullPath(game.ApplicationPath));
            var arguments = "/command=runGame /gameId=" + game.GogAppId + (folder == null ? string.Empty : " /path=\"" + folder + "\"");
            return new ProcessStartInfo(client, arguments) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(client) };
        }
    }
}
