namespace Unbroken.ValtaLor.Search
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Unbroken.ValtaLor.Data;

    /// <summary>
    /// A ROM file of a game with the region and version read from its name, and the rules that choose the best of
    /// several files of one game (the preferred regions first, then good dumps, then the latest revision).
    /// </summary>
    public class RomFile
    {
        private static readonly Regex Tags = new Regex(@"[\(\[][^\)\]]*[\)\]]", RegexOptions.Compiled);

        public RomFile(string name, string fileName, string platform, GameBase game)
        {
            Name = name;
            FileName = fileName;
            Platform = platform;
            Game = game;
            Region = NamingHelper.GetRegionFromFileName(fileName);
        }

        public string Name { get; set; }

        public string FileName { get; set; }

        public string Platform { get; set; }

        public GameBase Game { get; set; }

        public string Region { get; set; }

        /// <summary>The name of the additional application that launches this file: its region and version, or its file name.</summary>
        public string GetAdditionalAppName(bool useFolderNames)
        {
            var version = GetRomVersion(FileName, useFolderNames);
            var parts = new[] { Region, version }.Where(p => !string.IsNullOrWhiteSpace(p)).ToList();
            return parts.Count > 0 ? "Play " + string.Join(" ", parts) + " Version" : "Play " + Path.GetFileNameWithoutExtension(FileName ?? string.Empty);
        }

        /// <summary>The tags of the file (or folder) name that are not its region, e.g. "(Rev 1) [!]"; null when none.</summary>
        public static string GetRomVersion(string fileName, bool useFolderNames)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return null;

            var name = useFolderNames ? Path.GetFileName(Path.GetDirectoryName(fileName) ?? string.Empty) : Path.GetFileNameWithoutExtension(fileName);
            var tags = Tags.Matches(name ?? string.Empty).Cast<Match>().Select(m => m.Value)
                .Where(t => NamingHelper.GetRegionFromFileName(t) == null)
                .ToList();
            return tags.Count == 0 ? null : string.Join(" ", tags);
        }

        /// <summary>The files best first: region by the order of the preferred regions, then verified and unaltered dumps, then the latest revision.</summary>
        public static List<RomFile> PrioritizeFiles(List<RomFile> files, IList<string> regions) =>
            (files ?? new List<RomFile>())
            .OrderBy(f => RegionRank(f.Region, regions))
            .ThenBy(f => DumpRank(f.FileName))
            .ThenByDescending(f => RevisionOf(f.FileName))
            .ThenBy(f => f.FileName, StringComparer.OrdinalIgnoreCase)
            .ToList();

        /// <summary>The MAME sets best first: region by the preferred regions, then parent sets before clones, then working ones.</summary>
        public static List<MameFileResult> PrioritizeMameFiles(List<MameFileResult> files, IList<string> regions) =>
            (files ?? new List<MameFileResult>())
            .OrderBy(f => RegionRank(f.Region, regions))
            .ThenBy(f => string.IsNullOrEmpty(f.CloneOf) ? 0 : 1)
            .ThenBy(f => string.Equals(f.Status, "good", StringComparison.OrdinalIgnoreCase) ? 0 : 1)
            .ThenBy(f => f.FilePath, StringComparer.OrdinalIgnoreCase)
            .ToList();

        private static int RegionRank(string region, IList<string> regions)
        {
            var index = regions?.IndexOf(regions.FirstOrDefault(r => string.Equals(r, region, StringComparison.OrdinalIgnoreCase))) ?? -1;
            if (index >= 0)
                return index;
            return string.IsNullOrEmpty(region) ? int.MaxValue : int.MaxValue - 1;
        }

        private static int DumpRank(string fileName)
        {
            var name = Path.GetFileName(fileName ?? string.Empty);
            if (name.Contains("[!]"))
                return 0;
            if (Regex.IsMatch(name, @"\[(b|h|o|t|f|a|p)\d*[^\]]*\]") || Regex.IsMatch(name, @"\((Beta|Proto|Demo|Sample|Hack)[^\)]*\)", RegexOptions.IgnoreCase))
                return 2;
            return 1;
        }

        private static int RevisionOf(string fileName)
        {
            var match = Regex.Match(Path.GetFileName(fileName ?? string.Empty), @"\((?:Rev|v)\s*([0-9]+|[A-Z])", RegexOptions.IgnoreCase);
            if (!match.Success)
                return 0;
            return int.TryParse(match.Groups[1].Value, out var number) ? number : char.ToUpperInvariant(match.Groups[1].Value[0]) - 'A' + 1;
        }
    }
}
