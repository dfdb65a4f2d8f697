namespace Unbroken.ValtaLor.Search
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    // The controller support of the local games database: &lt;GameControllerSupport&gt; (DatabaseID, Controller,
    // Category, Required) and &lt;MameControllerSupport&gt; (FileName, Controller, Category, Required) records of Metadata/Metadata.xml.
    public static partial class LocalDb
    {
        private static ILookup<int, LocalDbControllerSupport> _gameControllers;
        private static ILookup<string, LocalDbControllerSupport> _mameControllers;
        private static string _controllersPath;

        /// <summary>The controllers that the game (found by platform and exact title) supports.</summary>
        public static List<LocalDbControllerSupport> GetGameControllerSupport(string platform, string title)
        {
            var result = new List<LocalDbControllerSupport>();
            if (string.IsNullOrWhiteSpace(title))
                return result;

            LoadControllers();
            foreach (var found in Search(title, null, platform, null, false, false).OfType<LocalDbSearchResult>())
            {
                result.AddRange(_gameControllers[found.Game.ValtaLorDbId]);
            }

            return result;
        }

        /// <summary>The controllers that the MAME rom (by file name without extension) supports.</summary>
        public static List<LocalDbControllerSupport> GetMameControllerSupport(string fileNameWithoutExtension)
        {
            if (string.IsNullOrWhiteSpace(fileNameWithoutExtension))
                return new List<LocalDbControllerSupport>();

            LoadControllers();
            return _mameControllers[fileNameWithoutExtension].ToList();
        }

        private static void LoadControllers()
        {
            lock (Sync)
            {
                if (_gameControllers != null && _controllersPath == DatabasePath)
                    return;

                var games = new List<KeyValuePair<int, LocalDbControllerSupport>>();
                var mame = new List<KeyValuePair<string, LocalDbControllerSupport>>();
                if (File.Exists(DatabasePath))
                {
                    var root = XDocument.Load(DatabasePath).Root;
                    foreach (var element in root.Elements("GameControllerSupport"))
                    {
                        if (int.TryParse((string)element.Element("DatabaseID"), out var id) && ReadControllerSupport(element) is LocalDbControllerSupport support)
                            games.Add(new KeyValuePair<int, LocalDbControllerSupport>(id, support));
                    }

                    foreach (var element in root.Elements("MameControllerSupport"))
                    {
                        var fileName = (string)element.Element("FileName");
                        if (!string.IsNullOrWhiteSpace(fileName) && ReadControllerSupport(element) is LocalDbControllerSupport support)
                            mame.Add(new KeyValuePair<string, LocalDbControllerSupport>(fileName, support));
                    }
                }

                _gameControllers = games.ToLookup(p => p.Key, p => p.Value);
                _mameControllers = mame.ToLookup(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
                _controllersPath = DatabasePath;
            }
        }

        private static LocalDbControllerSupport ReadControllerSupport(XElement element)
        {
            var controller = (string)element.Element("Controller");
            if (string.IsNullOrWhiteSpace(controller))
                return null;

            return new LocalDbControllerSupport
            {
                Controller = controller,
                Category = (string)element.Element("Category") ?? string.Empty,
                Required = ReadBool(element, "Required")
            };
        }
    }

    /// <summary>A controller that a game of the local database supports.</summary>
    public class LocalDbControllerSupport
    {
        public string Controller { get; set; }

        public string Category { get; set; }

        /// <summary>Whether the game needs this controller.</summary>
        public bool Required { get; set; }
    }
}
