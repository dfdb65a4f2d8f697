namespace Unbroken.ValtaLor
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Names and paths: the program's folder, file names made valid, titles read from file names.
    /// </summary>
    public static class NamingHelper
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".webp", ".ico" };

        private static readonly string[] KnownRegions =
        {
            "World", "USA", "Europe", "Japan", "Asia", "Australia", "Brazil", "Canada", "China", "France", "Germany",
            "Hong Kong", "Italy", "Korea", "Netherlands", "Russia", "Spain", "Sweden", "Taiwan", "United Kingdom", "North America",
        };

        private static readonly (string Code, string Region)[] RegionCodes =
        {
            ("U", "USA"), ("E", "Europe"), ("J", "Japan"), ("W", "World"), ("UE", "World"), ("JU", "World"), ("JUE", "World"),
            ("A", "Australia"), ("B", "Brazil"), ("C", "China"), ("F", "France"), ("G", "Germany"), ("K", "Korea"), ("UK", "United Kingdom"),
        };

        private static string rootFolder;

        /// <summary>
        /// The program's folder: the folder of the running program, or the folder above it when the program sits in Core/.
        /// </summary>
        public static string RootFolder
        {
            get
            {
                if (rootFolder == null)
                {
                    var folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    if (string.Equals(Path.GetFileName(folder), "Core", StringComparison.OrdinalIgnoreCase))
                    {
                        folder = Path.GetDirectoryName(folder);
                    }

                    rootFolder = folder;
                }

                return rootFolder;
            }

            set => rootFolder = value;
        }

        /// <summary>Makes a text usable as a file name: characters that Windows does not allow become '_'.</summary>
        public static string CoerceValidFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }

            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { ':', '*', '?', '"', '<', '>', '|', '/', '\\', '\'' }).ToArray();
            var result = new StringBuilder(name.Length);
            foreach (var c in name)
            {
                result.Append(invalid.Contains(c) ? '_' : c);
            }

            return result.ToString().Trim().TrimEnd('.');
        }

        /// <summary>A title reduced for comparing: lower case, no leading article, no punctuation or spaces, '&amp;' as "and".</summary>
        public static string GetTitleForComparing(string title)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                return string.Empty;
            }

            var text = title.Trim().ToLowerInvariant().Replace("&", " and ");
            text = Regex.Replace(text, @"^(the|a|an)\s+", string.Empty);
            text = Regex.Replace(text, @",\s*(the|a|an)\b", string.Empty);
            return new string(text.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// The title in a file name: the name without folder and extension, with tags in () and [] removed, '_' as spaces,
        /// and a trailing ", The" moved to the front.
        /// </summary>
        public static string GetTitleFromFileName(string fileName, string folder = null, string platform = null, bool keepTags = false)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return string.Empty;
            }

            var name = FileNameOf(fileName.TrimEnd('\\', '/'));
            if (!string.IsNullOrEmpty(Path.GetExtension(name)) && Path.GetExtension(name).Length <= 5 && !Path.GetExtension(name).Contains(" "))
            {
                name = Path.GetFileNameWithoutExtension(name);
            }

            if (!keepTags)
            {
                name = Regex.Replace(name, @"\s*[\(\[][^\)\]]*[\)\]]", string.Empty);
            }

            name = Regex.Replace(name.Replace('_', ' '), @"\s+", " ").Trim();
            var article = Regex.Match(name, @"^(.*), (The|A|An)(\s*[-:].*)?$");
            if (article.Success)
            {
                name = article.Groups[2].Value + " " + article.Groups[1].Value + article.Groups[3].Value;
            }

            return name;
        }

        /// <summary>The region in a file name's tags, e.g. "(USA)", "(Europe, Australia)" or "(U)"; null when none.</summary>
        public static string GetRegionFromFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            foreach (Match tag in Regex.Matches(FileNameOf(fileName), @"[\(\[]([^\)\]]+)[\)\]]"))
            {
                var parts = tag.Groups[1].Value.Split(',').Select(p => p.Trim()).ToArray();
                var regions = parts.Select(p => KnownRegions.FirstOrDefault(r => string.Equals(r, p, StringComparison.OrdinalIgnoreCase))).ToArray();
                if (regions.All(r => r != null))
                {
                    return regions.Length == 1 ? regions[0] : parts.Length > 1 && regions.Contains("USA") && regions.Contains("Europe") ? "World" : regions[0];
                }

                var code = RegionCodes.FirstOrDefault(c => string.Equals(c.Code, parts[0], StringComparison.Ordinal));
                if (parts.Length == 1 && code.Region != null)
                {
                    return code.Region;
                }
            }

            return null;
        }

        /// <summary>The disc number in a file name, from "(Disc 2)", "(Disc 2 of 3)", "(CD2)" or "Disk 2"; null when none.</summary>
        public static int? ParseDiscNumberFromFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            var match = Regex.Match(FileNameOf(fileName), @"\b(?:Disc|Disk|CD|DVD)\s*([0-9]+)", RegexOptions.IgnoreCase);
            return match.Success ? int.Parse(match.Groups[1].Value) : (int?)null;
        }

        /// <summary>
        /// The disc number in a file name, with the disk side(s) it names: "Disk 2 Side A" gives 2 and A; "Disk 1 Sides A &amp; B"
        /// gives 1, A and B (sideB is null when one side is named, both are null when none is).
        /// </summary>
        public static int? ParseDiscNumberFromFileName(string fileName, out string sideA, out string sideB)
        {
            sideA = null;
            sideB = null;
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            var match = Regex.Match(FileNameOf(fileName), @"\bSides?\s*([A-Z])\b(?:\s*(?:&|and|\+|-|,)\s*([A-Z])\b)?", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                sideA = match.Groups[1].Value.ToUpperInvariant();
                sideB = match.Groups[2].Success ? match.Groups[2].Value.ToUpperInvariant() : null;
            }

            return ParseDiscNumberFromFileName(fileName);
        }

        /// <summary>The file name in a path written with either separator (library paths are Windows paths).</summary>
        private static string FileNameOf(string path) => path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);

        public static bool IsImage(string path) =>
            !string.IsNullOrEmpty(path) && ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant());
    }
}
