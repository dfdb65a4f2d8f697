namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Finds media files (images, videos, manuals, music) in a platform's media folders that belong to no game of
    /// that platform: a file belongs to a game by the game's own rule (its name, less a "-01" number and what follows,
    /// is the game's file-safe title or application file name; scanning rough, the same letters and digits ignoring
    /// case), or when the game points at it.
    /// </summary>
    public static class MediaCleanUp
    {
        public static List<string> FindUnusedFiles(IEnumerable<string> platforms, bool images, bool videos, bool manuals, bool music, bool scanRough)
        {
            var unused = new List<string>();
            foreach (var platform in platforms.Where(p => !string.IsNullOrWhiteSpace(p)).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var games = (Root.DataManager?.Games.Values ?? Enumerable.Empty<Unbroken.ValtaLor.Data.GameBase>())
                    .OfType<Game>()
                    .Where(g => string.Equals(g.Platform, platform, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                var names = new HashSet<string>(games.SelectMany(g => g.GetMediaFileNames()).Select(n => Key(n, scanRough)), StringComparer.OrdinalIgnoreCase);
                var pointedAt = new HashSet<string>(
                    games.SelectMany(g => new[] { g.ManualPath, g.MusicPath })
                        .Where(p => !string.IsNullOrWhiteSpace(p))
                        .Select(p => FileHelper.GetFullPath(p)),
                    StringComparer.OrdinalIgnoreCase);

                var folder = NamingHelper.CoerceValidFileName(platform);
                var kinds = new List<(bool Wanted, string Kind, string[] Extensions)>
                {
                    (images, "Images", Game.ImageExtensions),
                    (videos, "Videos", Game.VideoExtensions),
                    (manuals, "Manuals", Game.ManualExtensions),
                    (music, "Music", Game.MusicExtensions),
                };
                foreach (var kind in kinds.Where(k => k.Wanted))
                {
                    var root = Path.Combine(NamingHelper.RootFolder, kind.Kind, folder);
                    if (!Directory.Exists(root))
                    {
                        continue;
                    }

                    foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                                 .Where(f => kind.Extensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase)))
                    {
                        var belongs = Game.GetMediaNamesOf(Path.GetFileNameWithoutExtension(file)).Any(n => names.Contains(Key(n, scanRough)));
                        if (!belongs && !pointedAt.Contains(Path.GetFullPath(file)))
                        {
                            unused.Add(file);
                        }
                    }
                }
            }

            return unused;
        }

        private static string Key(string name, bool rough) =>
            rough ? new string(name.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray()) : name;
    }
}
