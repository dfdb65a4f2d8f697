namespace Unbroken.ValtaLor.Search
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Unbroken.ValtaLor.Data;

    // The MAME part of the local games database: &lt;MameFile&gt; records of Metadata/Metadata.xml
    // (FileName, Name, CloneOf, Developer, Publisher, Year, Genre, PlayMode, Series, Status, Source, Version, Region).
    public static partial class LocalDb
    {
        private static Dictionary<string, XElement> _mameFiles;
        private static string _mameFilesPath;

        /// <summary>The database's record of a MAME rom file; null when it has none.</summary>
        public static MameFileResult GetMameFileResult(string filePath)
        {
            var result = GetMameFileResult(filePath, false, null);
            return result.Found ? result : null;
        }

        /// <summary>
        /// The database's record of a MAME rom file, for the given game; never null (Found tells whether the database knows
        /// the file). With <paramref name="includeClones"/> the clones of the rom are read too.
        /// </summary>
        public static MameFileResult GetMameFileResult(string filePath, bool includeClones, GameBase game)
        {
            var name = string.IsNullOrEmpty(filePath) ? string.Empty : Path.GetFileNameWithoutExtension(filePath.Substring(filePath.LastIndexOfAny(new[] { '\\', '/' }) + 1));
            var result = new MameFileResult { FilePath = filePath, FileNameWithoutExtension = name, Game = game };
            var files = GetMameFiles();
            if (!files.TryGetValue(name, out var element))
                return result;

            result.Found = true;
            result.Name = (string)element.Element("Name");
            result.CloneOf = (string)element.Element("CloneOf");
            result.Developer = (string)element.Element("Developer");
            result.Publisher = (string)element.Element("Publisher");
            result.Year = (string)element.Element("Year");
            result.Genre = (string)element.Element("Genre");
            result.PlayMode = (string)element.Element("PlayMode");
            result.Series = (string)element.Element("Series");
            result.Status = (string)element.Element("Status");
            result.Source = (string)element.Element("Source");
            result.Version = (string)element.Element("Version");
            result.Region = (string)element.Element("Region");
            if (includeClones)
            {
                result.Clones = files.Values
                    .Where(e => string.Equals((string)e.Element("CloneOf"), name, StringComparison.OrdinalIgnoreCase))
                    .Select(e => GetMameFileResult((string)e.Element("FileName"), false, null))
                    .ToList();
            }

            return result;
        }

        /// <summary>Reads the MAME records of the database file again (after a download).</summary>
        public static void ForceMameMetadataRefresh()
        {
            lock (Sync)
            {
                _mameFiles = null;
                _gameControllers = null;
            }
        }

        private static Dictionary<string, XElement> GetMameFiles()
        {
            lock (Sync)
            {
                if (_mameFiles == null || _mameFilesPath != DatabasePath)
                {
                    _mameFilesPath = DatabasePath;
                    _mameFiles = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
                    if (File.Exists(DatabasePath))
                    {
                        foreach (var element in XDocument.Load(DatabasePath).Root.Elements("MameFile"))
                        {
                            var fileName = (string)element.Element("FileName");
                            if (!string.IsNullOrEmpty(fileName) && !_mameFiles.ContainsKey(fileName))
                                _mameFiles.Add(fileName, element);
                        }
                    }
                }

                return _mameFiles;
            }
        }
    }
}
