namespace Unbroken.ValtaLor.Windows.Search
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Unbroken.ValtaLor.Search;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The index of the library's rom files that exist on disk (each game's application file and its additional
    /// applications' files), read again before an audit so the audit sees the files as they are now.
    /// </summary>
    public static class RomFiles
    {
        private static readonly object m_Lock = new object();
        private static List<RomFile> m_Files = new List<RomFile>();

        /// <summary>The rom files found by the last <see cref="PopulateFiles"/>.</summary>
        public static IReadOnlyList<RomFile> Files
        {
            get
            {
                lock (m_Lock)
                {
                    return m_Files;
                }
            }
        }

        /// <summary>Looks up every game's (and additional application's) file on disk and keeps the ones that exist.</summary>
        public static void PopulateFiles()
        {
            var files = new List<RomFile>();
            foreach (var game in Root.DataManager?.GetAllGames() ?? new List<Game>())
            {
                Add(files, game.ApplicationPath, game);
                if (game.AdditionalApplications != null)
                {
                    foreach (var app in game.AdditionalApplications)
                    {
                        Add(files, app.ApplicationPath, game);
                    }
                }
            }

            lock (m_Lock)
            {
                m_Files = files;
            }
        }

        private static void Add(List<RomFile> files, string applicationPath, Game game)
        {
            if (string.IsNullOrWhiteSpace(applicationPath) || applicationPath.IndexOf("://", StringComparison.Ordinal) >= 0)
            {
                return;
            }

            var path = FileHelper.GetFullPath(applicationPath);
            if (File.Exists(path))
            {
                files.Add(new RomFile(Path.GetFileNameWithoutExtension(path), path, game.Platform, game));
            }
        }
    }
}
