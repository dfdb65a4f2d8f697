using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Notifications;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.Processes;

/// <summary>
/// The stores' automatic imports (the …AutoImport settings of Manage Storefronts and Options), run once the library has loaded:
/// what <see cref="Scanning"/> finds and the library lacks is added, the installed state of the stores' games follows what is
/// installed now, and the user is told of new games and of store sign-ins that have expired.
/// </summary>
public static class AutomaticImports
{
    public static void Run()
    {
        var added = AddGames(Scanning.ScanForGames(out var hasExpiredCredentials));
        var installedChanged = UpdateInstalled(Scanning.ScanForInstalledGames());
        if (added.Count > 0 || installedChanged)
        {
            Root.DataManager.Save(true);
            App.MainViewModel?.SideBarViewModel?.Repopulate(true, true, platformEmulatorMapsChanged: true);
        }

        if (added.Count > 0)
        {
            ImageDownloaderHelp.ProcessQueue();
            NotificationCenter.SendAutomaticImportNotification();
        }

        if (hasExpiredCredentials)
        {
            NotificationCenter.SendExpiredCredentialsNotification();
        }
    }

    // The key a game has among the scan's results (and among the ignored games, as deleting it records it): gog://<id> for a
    // GOG game, ea://<id> for an EA game, else what launches it.
    private static string GetKey(Game game) => !string.IsNullOrWhiteSpace(game.GogAppId) ? "gog://" + game.GogAppId
        : !string.IsNullOrWhiteSpace(game.OriginAppId) ? "ea://" + game.OriginAppId : game.ApplicationPath;

    /// <summary>
    /// The games found that the library has not (nor had and deleted) become games of the Windows platform, as the store
    /// describes them, their store posters queued for download; returns them.
    /// </summary>
    internal static List<Game> AddGames(IDictionary<string, AutoImportGame> found)
    {
        var data = Root.DataManager;
        var known = new HashSet<string>(data.Games.Values.OfType<Game>().Select(GetKey).Where(k => !string.IsNullOrEmpty(k)), StringComparer.OrdinalIgnoreCase);
        var added = new List<Game>();
        foreach (var pair in found)
        {
            var item = pair.Value;
            var gog = item as AutoImportGogGame;
            if (known.Contains(pair.Key) || (item.ApplicationPath != null && known.Contains(item.ApplicationPath)) || data.IgnoredGameIds.ContainsKey(pair.Key))
            {
                continue;
            }

            var game = new Game
            {
                Title = item.Title,
                Platform = "Windows",
                ApplicationPath = item.ApplicationPath ?? (gog == null ? null : Gog.GetGameApplicationPath(gog.GogAppId)),
                RootFolder = gog?.GameFolder,
                GogAppId = gog?.GogAppId,
                Installed = item.IsInstalled,
                PlayTime = item.PlayTime,
                LastPlayedDate = item.LastPlayed,
                HasGogAchievements = gog != null && item.HasAchievements,
                HasSteamAchievements = gog == null && item.HasAchievements,
                OriginAppId = pair.Key.StartsWith("ea://", StringComparison.Ordinal) ? pair.Key.Substring("ea://".Length) : null,
                OriginInstallPath = item.EaRegistryKey,
                DateAdded = DateTime.Now,
                DateModified = DateTime.Now
            };
            data.Platforms.GetOrAdd(game.Platform, p => new Platform(p));
            data.Games.TryAdd(game.Id, game);
            known.Add(pair.Key);
            added.Add(game);
            if (!string.IsNullOrWhiteSpace(item.PosterUrl))
            {
                BulkImageDownloader.Queue(game, new[] { new BulkImageDownloader.Download(game.Id, item.PosterUrl, item.PosterImageType) }, false, null);
            }
        }

        return added;
    }

    /// <summary>
    /// The library's games of the stores scanned (those with a game installed) are installed when found among the installed
    /// games, and not installed otherwise; returns whether any changed.
    /// </summary>
    internal static bool UpdateInstalled(IDictionary<string, AutoImportGame> installed)
    {
        var stores = new HashSet<string>(installed.Keys.Select(GetStore), StringComparer.OrdinalIgnoreCase);
        var changed = false;
        foreach (var game in Root.DataManager.Games.Values.OfType<Game>())
        {
            var key = GetKey(game);
            if (string.IsNullOrEmpty(key) || !stores.Contains(GetStore(key)))
            {
                continue;
            }

            var isInstalled = installed.ContainsKey(key);
            if (game.Installed != isInstalled)
            {
                game.Installed = isInstalled;
                changed = true;
            }
        }

        return changed;
    }

    private static string GetStore(string key)
    {
        var end = key.IndexOf("://", StringComparison.Ordinal);
        return end < 0 ? string.Empty : key.Substring(0, end);
    }
}
