namespace Unbroken.ValtaLor.Search
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;

    /// <summary>
    /// Builds the MAME list of a full set: the machines that the user's MAME knows (its <c>-listxml</c> output), with the
    /// category (catver.ini), players (nplayers.ini), languages (languages.ini) and series (series.ini) of each, as one
    /// "MameFile" table (written to Metadata/Mame.xml and read back by <see cref="LocalDb.GetMameFullSet"/>).
    /// </summary>
    public static class MameDataExtractor
    {
        private static readonly string[] Columns =
        {
            "FileName", "Name", "CloneOf", "Manufacturer", "Year", "Category", "Players", "PlayMode", "Languages", "Series",
            "Status", "Source", "Version", "Region", "IsBios", "IsDevice", "IsMechanical", "Runnable", "RequiresChd", "IsVertical",
            "Buttons", "Controls"
        };

        /// <summary>Runs the user's MAME with -listxml and reads its list with the four ini files.</summary>
        public static DataSet GetMameDataSet(string mamePath, string catverIni, string nplayersIni, string languagesIni, string seriesIni)
        {
            var listXml = Path.Combine(Path.GetTempPath(), "mame-listxml-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var start = new ProcessStartInfo(mamePath, "-listxml")
                {
                    WorkingDirectory = Path.GetDirectoryName(mamePath) ?? string.Empty,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using (var process = Process.Start(start))
                using (var output = File.Create(listXml))
                {
                    process.StandardOutput.BaseStream.CopyTo(output);
                    process.WaitForExit();
                }

                using (var reader = File.OpenText(listXml))
                    return GetMameDataSet(reader, catverIni, nplayersIni, languagesIni, seriesIni);
            }
            finally
            {
                try { File.Delete(listXml); } catch (IOException) { }
            }
        }

        /// <summary>Reads a MAME -listxml document with the four ini files into the MameFile table.</summary>
        public static DataSet GetMameDataSet(TextReader listXml, string catverIni, string nplayersIni, string languagesIni, string seriesIni)
        {
            var categories = ReadIniValues(catverIni, "Category");
            var players = ReadIniValues(nplayersIni, "NPlayers");
            var languages = ReadIniSections(languagesIni);
            var series = ReadIniSections(seriesIni);

            var dataSet = new DataSet("Mame");
            var table = dataSet.Tables.Add("MameFile");
            foreach (var column in Columns)
                table.Columns.Add(column, typeof(string));

            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = true };
            using (var reader = XmlReader.Create(listXml, settings))
            {
                reader.ReadToFollowing("machine");
                while (!reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element || reader.Name != "machine")
                    {
                        reader.Read();
                        continue;
                    }

                    // ReadFrom leaves the reader on the node after the machine (often the next machine).
                    var machine = (System.Xml.Linq.XElement)System.Xml.Linq.XNode.ReadFrom(reader);
                    var name = (string)machine.Attribute("name");
                    if (string.IsNullOrEmpty(name))
                        continue;

                    var description = (string)machine.Element("description") ?? name;
                    var controls = machine.Element("input")?.Elements("control").ToList() ?? new List<System.Xml.Linq.XElement>();
                    var rotate = (string)machine.Element("display")?.Attribute("rotate");
                    categories.TryGetValue(name, out var category);
                    players.TryGetValue(name, out var nplayers);

                    var row = table.NewRow();
                    row["FileName"] = name;
                    row["Name"] = description;
                    row["CloneOf"] = (string)machine.Attribute("cloneof") ?? string.Empty;
                    row["Manufacturer"] = (string)machine.Element("manufacturer") ?? string.Empty;
                    row["Year"] = (string)machine.Element("year") ?? string.Empty;
                    row["Category"] = category ?? string.Empty;
                    row["Players"] = nplayers ?? (string)machine.Element("input")?.Attribute("players") ?? string.Empty;
                    row["PlayMode"] = GetPlayMode(nplayers, (string)machine.Element("input")?.Attribute("players"));
                    row["Languages"] = string.Join(";", languages.Where(l => l.Value.Contains(name)).Select(l => l.Key));
                    row["Series"] = series.FirstOrDefault(s => s.Value.Contains(name)).Key ?? string.Empty;
                    row["Status"] = (string)machine.Element("driver")?.Attribute("status") ?? string.Empty;
                    row["Source"] = (string)machine.Attribute("sourcefile") ?? string.Empty;
                    row["Version"] = GetVersion(description);
                    row["Region"] = GetRegion(description);
                    row["IsBios"] = YesNo((string)machine.Attribute("isbios"));
                    row["IsDevice"] = YesNo((string)machine.Attribute("isdevice"));
                    row["IsMechanical"] = YesNo((string)machine.Attribute("ismechanical"));
                    row["Runnable"] = ((string)machine.Attribute("runnable") ?? "yes") != "no" ? "true" : "false";
                    row["RequiresChd"] = machine.Elements("disk").Any() ? "true" : "false";
                    row["IsVertical"] = rotate == "90" || rotate == "270" ? "true" : "false";
                    row["Buttons"] = controls.Select(c => int.TryParse((string)c.Attribute("buttons"), out var b) ? b : 0).DefaultIfEmpty(0).Max().ToString();
                    row["Controls"] = string.Join(";", controls.Select(c => (string)c.Attribute("type")).Where(t => !string.IsNullOrEmpty(t)).Distinct());
                    table.Rows.Add(row);
                }
            }

            return dataSet;
        }

        private static string YesNo(string value) => value == "yes" ? "true" : "false";

        /// <summary>"Single Player", "Multiplayer" or "Cooperative" (players at once) from nplayers.ini's "2P sim"/"2P alt".</summary>
        private static string GetPlayMode(string nplayers, string inputPlayers)
        {
            if (!string.IsNullOrEmpty(nplayers))
            {
                var match = Regex.Match(nplayers, @"(\d+)P\s*(sim|alt)?", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    var count = int.Parse(match.Groups[1].Value);
                    if (count <= 1)
                        return "Single Player";
                    return match.Groups[2].Value.Equals("sim", StringComparison.OrdinalIgnoreCase) ? "Multiplayer; Cooperative" : "Multiplayer";
                }
            }

            return int.TryParse(inputPlayers, out var players) && players > 1 ? "Multiplayer" : "Single Player";
        }

        private static readonly string[] Regions = { "World", "USA", "US", "Europe", "Japan", "Asia", "Korea", "Taiwan", "Hong Kong", "China", "Brazil", "Spain", "Italy", "Germany", "France", "UK", "Australia" };

        /// <summary>The region named in a MAME description's parentheses, e.g. "Street Fighter II (World 910522)" is World.</summary>
        internal static string GetRegion(string description)
        {
            foreach (Match group in Regex.Matches(description ?? string.Empty, @"\(([^)]*)\)"))
            {
                foreach (var region in Regions)
                {
                    if (Regex.IsMatch(group.Groups[1].Value, @"\b" + Regex.Escape(region) + @"\b"))
                        return region == "US" ? "USA" : region;
                }
            }

            return string.Empty;
        }

        /// <summary>The text in a MAME description's parentheses (its version), e.g. "World 910522".</summary>
        internal static string GetVersion(string description)
        {
            var match = Regex.Match(description ?? string.Empty, @"\((.*)\)\s*$");
            return match.Success ? match.Groups[1].Value : string.Empty;
        }

        /// <summary>The "name=value" lines of one section of an ini file.</summary>
        private static Dictionary<string, string> ReadIniValues(string path, string section)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in ReadIni(path).Where(e => e.Section.Equals(section, StringComparison.OrdinalIgnoreCase)))
            {
                var equals = entry.Line.IndexOf('=');
                if (equals > 0)
                    values[entry.Line.Substring(0, equals).Trim()] = entry.Line.Substring(equals + 1).Trim();
            }

            return values;
        }

        /// <summary>The sections of an ini file that list machine names one a line (languages.ini, series.ini).</summary>
        private static Dictionary<string, HashSet<string>> ReadIniSections(string path)
        {
            var sections = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in ReadIni(path))
            {
                if (entry.Line.Contains("=") || entry.Section.Equals("FOLDER_SETTINGS", StringComparison.OrdinalIgnoreCase) || entry.Section.Equals("ROOT_FOLDER", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (!sections.TryGetValue(entry.Section, out var names))
                    sections[entry.Section] = names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                names.Add(entry.Line);
            }

            return sections;
        }

        private static IEnumerable<(string Section, string Line)> ReadIni(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                yield break;

            var section = string.Empty;
            foreach (var raw in File.ReadLines(path))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";", StringComparison.Ordinal))
                    continue;

                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (section.Length > 0)
                    yield return (section, line);
            }
        }
    }
}
