namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Unbroken.ValtaLor.Data;

    /// <summary>
    /// A platform of the library (a system such as "Nintendo Entertainment System"), with its games and media.
    /// </summary>
    public class Platform : PlatformBase, Unbroken.ValtaLor.Plugins.Data.IPlatform
    {
        public Platform()
        {
        }

        public Platform(string name)
        {
            Name = name;
        }

        /// <summary>The games of this platform in the library.</summary>
        public List<Game> GetAllGames(bool includeHidden, bool includeBroken) =>
            (Root.DataManager?.Games.Values ?? Enumerable.Empty<GameBase>())
                .OfType<Game>()
                .Where(g => string.Equals(g.Platform, Name, StringComparison.OrdinalIgnoreCase))
                .Where(g => (includeHidden || !g.Hide) && (includeBroken || !g.Broken))
                .ToList();

        /// <summary>The folder where this platform's games are placed: the one set, or Games/&lt;name&gt;.</summary>
        public string GetGamesFolderPath(bool full)
        {
            var folder = !string.IsNullOrWhiteSpace(Folder) ? Folder : Path.Combine("Games", NamingHelper.CoerceValidFileName(Name ?? string.Empty));
            return full ? FileHelper.GetFullPath(folder) : folder;
        }

        public string[] GetPlatformBannerImagePaths() => PlatformMedia.GetImagePaths(Name, "Banner");
        public string[] GetPlatformClearLogoImagePaths() => PlatformMedia.GetImagePaths(Name, "Clear Logo");
        public string[] GetPlatformDeviceImagePaths() => PlatformMedia.GetImagePaths(Name, "Device");
        public string[] GetPlatformFanartImagePaths() => PlatformMedia.GetImagePaths(Name, "Fanart");
        public string[] GetPlatformDefaultBoxImagePaths() => PlatformMedia.GetImagePaths(Name, "Default Box");
        public string[] GetPlatformDefault3DBoxImagePaths() => PlatformMedia.GetImagePaths(Name, "Default Box - 3D");
        public string[] GetPlatformDefaultCartImagePaths() => PlatformMedia.GetImagePaths(Name, "Default Cart");
        public string[] GetPlatformDefault3DCartImagePaths() => PlatformMedia.GetImagePaths(Name, "Default Cart - 3D");
    }
}
