namespace Unbroken.ValtaLor.Search
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Properties;

    /// <summary>
    /// One rom file of a set of versions of a game (regions, revisions, discs), and the rules that order such a set so
    /// that the version of the user's preferred region comes first.
    /// </summary>
    public class RomFile
    {
        public RomFile(string name, string fileName, string platform, GameBase game)
        {
            this.Name = name;
            this.FileName = fileName;
            this.Platform = platform;
            this.Game = game;
            this.Region = NamingHelper.GetRegionFromFileName(fileName);
        }

        /// <summary>The file name without extension.</summary>
        public string Name { get; }

        /// <summary>The file's path.</summary>
        public string FileName { get; }

        public string Platform { get; }

        public GameBase Game { get; }

        public string Region { get; }

        /// <summary>The name of the additional application that starts this version: "Play (USA) (Rev 1) Version".</summary>
        public string GetAdditionalAppName(bool useFolderNames)
        {
            var version = GetRomVersion(this.FileName, useFolderNames);
            return string.Format(CultureInfo.CurrentCulture, Strings.LabelPlayVersion, string.IsNullOrWhiteSpace(version) ? this.Name : version);
        }

        /// <summary>
        /// The version text of a rom: the tags in () and [] of its file name (of its folder's name when the games are
        /// named after their folders), e.g. "(USA) (Rev 1)"; empty when it has none.
        /// </summary>
        public static string GetRomVersion(string fileName, bool useFolderNames)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return string.Empty;

            var name = fileName.TrimEnd('\\', '/');
            if (useFolderNames)
                name = Path.GetDirectoryName(name) ?? name;
            name = name.Substring(name.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            if (!useFolderNames)
                name = Path.GetFileNameWithoutExtension(name);

            return string.Join(" ", Regex.Matches(name, @"[\(\[][^\)\]]*[\)\]]").Cast<Match>().Select(m => m.Value));
        }

        /// <summary>The files ordered best first: preferred region (in the order of <paramref name="regions"/>), then no bad dumps, fewest extra tags, name.</summary>
        public static List<RomFile> PrioritizeFiles(List<RomFile> files, IList<string> regions)
        {
            return files
                .OrderBy(f => RegionRank(f.Region, regions))
                .ThenBy(f => IsBadDump(f.FileName) ? 1 : 0)
                .ThenBy(f => GetRomVersion(f.FileName, false).Length)
                .ThenBy(f => f.FileName, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>The MAME files ordered best first: parents before clones, then preferred region, then name.</summary>
        public static List<MameFileResult> PrioritizeMameFiles(List<MameFileResult> files, IList<string> regions)
        {
            return files
                .Where(f => f != null)
                .OrderBy(f => string.IsNullOrEmpty(f.CloneOf) ? 0 : 1)
                .ThenBy(f => RegionRank(f.Region, regions))
                .ThenBy(f => f.FilePath, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private static int RegionRank(string region, IList<string> regions)
        {
            if (regions == null || string.IsNullOrEmpty(region))
                return int.MaxValue;
            for (var i = 0; i < regions.Count; i++)
            {
                if (string.Equals(regions[i], region, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return int.MaxValue - 1;
        }

        private static bool IsBadDump(string fileName) =>
            fileName != null && Regex.IsMatch(Path.GetFileName(fileName), @"\[(b|h|o|t|f)[0-9]*\]");
    }
}
