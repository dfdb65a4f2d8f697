/*
 * Builds image packs for games and pairs loose image files with library games. CreateFile copies
 * each existing source image into a fresh temp folder under a name built from the item's title and
 * region. It then archives that folder with SevenZip into saveFolder/fileName and returns a
 * success flag plus an error message. MatchImagesToGames lists every image under a folder and the
 * games on one platform. It then runs seven matching passes, each stricter than the last, and
 * removes what each pass matched before the next begins. It returns the matched pairs, then the
 * unmatched games, then the unmatched files, each with a target path remapped from folder to
 * newFolder.
 */
using System.IO;
using Unbroken.ValtaLor;
using RegExp = System.Text.RegularExpressions.Regex;
using System;
using System.Collections.Generic;
using System.Linq;
#nullable disable
namespace Unbroken.Records
{
    internal static class AdapterExceptionRecord
    {
        /// <summary>
        /// Returns true on success and false with error set otherwise. saveFolder and fileName are
        /// cast to string, so a non-string argument throws InvalidCastException instead of
        /// returning false. progress receives the source file name, a 1-based position and
        /// images.Count.
        /// </summary>
        internal static bool CreateFile(
      object saveFolder,
      object fileName,
      IList<AdapterExceptionRecord.ImagePackItem> images,
      out string error,
      Action<string, int, int> progress = null)
        {
            error = null;
            // A blank or nonexistent save folder goes straight to the else branch, so nothing is
            // copied or archived.
            if (!string.IsNullOrWhiteSpace((string)saveFolder) && Directory.Exists((string)saveFolder))
            {
                if (string.IsNullOrWhiteSpace((string)fileName))
                {
                    error = "Filename is null";
                    return false;
                }
                // A null list counts as success, and no temp folder or archive is created.
                if (images == null)
                    return true;
                string tempFolderPath = Unbroken.ValtaLor.Windows.Paths.GetTempFolderPath();
                // The GUID name gives each call its own staging folder, so concurrent or earlier
                // runs cannot mix files into this archive.
                string path2 = Path.Combine(tempFolderPath, Guid.NewGuid().ToString());
                int count = images.Count;
                int num1 = 0;
                foreach (AdapterExceptionRecord.ImagePackItem image in (IEnumerable<AdapterExceptionRecord.ImagePackItem>)images)
                {
                    ++num1;
                    // Progress fires before the existence check, so items with missing files still
                    // advance the counter and the last call always reports count of count.
                    if (progress != null)
                        progress(Path.GetFileName(image.FilePath), num1, count);
                    if (!string.IsNullOrWhiteSpace(image.FilePath) && File.Exists(image.FilePath))
                    {
                        try
                        {
                            // The staging folder is created lazily, only once a source file
                            // actually exists.
                            if (!Directory.Exists(path2))
                                Directory.CreateDirectory(path2);
                            string targetName = image.GetPackFileName();
                            string targetPath = Path.Combine(path2, targetName);
                            // Name clashes get a two-digit suffix. If "Halo[USA].png" is taken,
                            // the loop tries "Halo[USA]-01.png", then "Halo[USA]-02.png", and so
                            // on until a free name is found.
                            for (int n = 1; File.Exists(targetPath); ++n)
                                targetPath = Path.Combine(path2, Path.GetFileNameWithoutExtension(targetName) + "-" + n.ToString("00") + Path.GetExtension(targetName));
                            File.Copy(image.FilePath, targetPath);
                        }
                        catch (Exception ex)
                        {
                            // Any copy failure aborts the whole pack and returns the exception
                            // message.
                            error = ex.Message;
                            return false;
                        }
                    }
                }
                try
                {
                    // The archive is written to saveFolder combined with fileName, from every file
                    // ("*") in the staging folder.
                    if (!Unbroken.ValtaLor.Windows.SevenZip.CreateArchive(Path.Combine((string)saveFolder, (string)fileName), path2, "*"))
                    {
                        error = "Creating the archive failed";
                        return false;
                    }
                    // The staging folder is deleted only after the archive reports success.
                    Directory.Delete(path2, true);
                    return true;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    return false;
                }
            }
            else
            {
                error = "Save location is null";
                return false;
            }
        }

        /// <summary>
        /// Returns an empty list when folder, platform or imageType is blank, when imageType is not
        /// in the plugin image type list, when the folder does not exist, or when no game is on the
        /// platform. The pool sets r.Games and r.Files shrink pass by pass.
        /// </summary>
        internal static IList<AdapterExceptionRecord.ImagePackRecord> MatchImagesToGames(object folder, object newFolder, object platform, object imageType)
        {
            var r = new PlatformFilter();
            r.Platform = (string)platform;
            if (!string.IsNullOrWhiteSpace((string)folder) && !string.IsNullOrWhiteSpace(r.Platform) && !string.IsNullOrWhiteSpace((string)imageType))
            {
                if (Unbroken.ValtaLor.Plugins.Data.ImageTypes.GetList()?.Contains((string)imageType) == true && Directory.Exists((string)folder))
                {
                    // Games come from the data manager's Games values, filtered by
                    // PlatformFilter.IsOnPlatform, and are placed in a set so they can be removed
                    // by reference.
                    r.Games = new HashSet<Unbroken.ValtaLor.Data.GameBase>(((IEnumerable<Unbroken.ValtaLor.Data.GameBase>)((Unbroken.ValtaLor.Data.DataManagerBase)Unbroken.ValtaLor.Windows.Root.DataManager).Games.Values).Where<Unbroken.ValtaLor.Data.GameBase>(new Func<Unbroken.ValtaLor.Data.GameBase, bool>(r.IsOnPlatform)));
                    if (!r.Games.Any<Unbroken.ValtaLor.Data.GameBase>())
                        return (IList<AdapterExceptionRecord.ImagePackRecord>)new List<AdapterExceptionRecord.ImagePackRecord>();
                    // Files are collected recursively from every subfolder and kept only if
                    // NamingHelper.IsImage accepts them.
                    r.Files = new HashSet<string>();
                    foreach (string enumerateFile in Directory.EnumerateFiles((string)folder, "*.*", SearchOption.AllDirectories))
                    {
                        if (NamingHelper.IsImage(enumerateFile))
                            r.Files.Add(enumerateFile);
                    }
                    // gameBaseList and stringList hold what to remove after the current pass.
                    // resultList keeps the matched records across all passes.
                    List<Unbroken.ValtaLor.Data.GameBase> gameBaseList = new List<Unbroken.ValtaLor.Data.GameBase>();
                    List<string> stringList = new List<string>();
                    List<AdapterExceptionRecord.ImagePackRecord> resultList = new List<AdapterExceptionRecord.ImagePackRecord>();

                    // Records a pair and derives the new path by replacing every occurrence of
                    // folder with newFolder. For example, with folder "C:\in" and newFolder
                    // "D:\out", "C:\in\a\x.png" becomes "D:\out\a\x.png".
                    void AddMatch(Unbroken.ValtaLor.Data.GameBase game, string file)
                    {
                        gameBaseList.Add(game);
                        stringList.Add(file);
                        resultList.Add(new AdapterExceptionRecord.ImagePackRecord(game, file, (string)null, file.Replace((string)folder, (string)newFolder)));
                    }

                    // Removal is deferred to the end of each pass because the passes enumerate
                    // r.Games and r.Files, and changing a HashSet during enumeration throws
                    // InvalidOperationException.
                    void RemoveMatched()
                    {
                        gameBaseList.ForEach(new Action<Unbroken.ValtaLor.Data.GameBase>(r.RemoveGame));
                        gameBaseList.Clear();
                        stringList.ForEach(new Action<string>(r.RemoveFile));
                        stringList.Clear();
                    }

                    // Exact application file name or database id in brackets
                    foreach (Unbroken.ValtaLor.Data.GameBase game in r.Games)
                    {
                        // Games that are not Windows Data.Game are queued for removal without a
                        // record, so after this pass they drop out of the pool and never appear in
                        // the result.
                        if (!(game is Unbroken.ValtaLor.Windows.Data.Game))
                        {
                            gameBaseList.Add(game);
                            continue;
                        }
                        // Games with neither an application path nor a database id are left in the
                        // pool for the later passes.
                        if (string.IsNullOrWhiteSpace(game.ApplicationPath) && !game.ValtaLorDbId.HasValue)
                        {
                            continue;
                        }
                        foreach (string file in r.Files)
                        {
                            string name = Path.GetFileNameWithoutExtension(file);
                            if (string.IsNullOrWhiteSpace(name))
                                continue;
                            // Matches either the application's bare file name, or a name ending
                            // with the id in brackets. For example, "Doom [1234]" matches
                            // ValtaLorDbId 1234.
                            if ((!string.IsNullOrWhiteSpace(game.ApplicationPath) && name.Equals(Path.GetFileNameWithoutExtension(game.ApplicationPath)))
                                || (game.ValtaLorDbId.HasValue && name.EndsWith($"[{game.ValtaLorDbId.Value}]")))
                            {
                                AddMatch(game, file);
                                break;
                            }
                        }
                    }
                    RemoveMatched();

                    // Numbered file names such as "Title-01"
                    foreach (Unbroken.ValtaLor.Data.GameBase game in r.Games)
                    {
                        if (!(game is Unbroken.ValtaLor.Windows.Data.Game) || string.IsNullOrWhiteSpace(game.Title))
                        {
                            gameBaseList.Add(game);
                            continue;
                        }
                        foreach (string file in r.Files)
                        {
                            // Skips files already claimed by another game earlier in this pass,
                            // since they are not removed from r.Files until RemoveMatched runs.
                            if (stringList.Contains(file))
                                continue;
                            // Bracketed tags are removed first. "Halo-01[USA]" becomes "Halo-01",
                            // which passes the "-\d{2}" test, and dropping the last three
                            // characters leaves "Halo" to compare with the coerced title.
                            string input = RegExp.Replace(Path.GetFileNameWithoutExtension(file), "\\[[^\\]]*\\]", string.Empty);
                            if (!string.IsNullOrWhiteSpace(input) && RegExp.IsMatch(input, "-\\d{2}"))
                            {
                                input = input.Remove(input.Length - 3);
                                if (input.Equals(NamingHelper.CoerceValidFileName(game.Title)))
                                {
                                    AddMatch(game, file);
                                    break;
                                }
                            }
                        }
                    }
                    RemoveMatched();

                    // Application file name without tags
                    foreach (Unbroken.ValtaLor.Data.GameBase game in r.Games)
                    {
                        if (!(game is Unbroken.ValtaLor.Windows.Data.Game))
                        {
                            gameBaseList.Add(game);
                            continue;
                        }
                        if (string.IsNullOrWhiteSpace(game.ApplicationPath))
                            continue;
                        foreach (string file in r.Files)
                        {
                            // StripTags removes parenthesised and bracketed tags from both names.
                            // "Doom (USA) [!]" and "Doom (Europe)" both become "Doom" and
                            // therefore match.
                            string fileName = StripTags(Path.GetFileNameWithoutExtension(file));
                            if (string.IsNullOrWhiteSpace(fileName))
                                continue;
                            string appName = StripTags(Path.GetFileNameWithoutExtension(game.ApplicationPath));
                            if (!string.IsNullOrWhiteSpace(appName) && fileName.Equals(appName))
                            {
                                AddMatch(game, file);
                                break;
                            }
                        }
                    }
                    RemoveMatched();

                    // Comparable title of the application file name
                    foreach (Unbroken.ValtaLor.Data.GameBase game in r.Games)
                    {
                        if (!(game is Unbroken.ValtaLor.Windows.Data.Game))
                        {
                            gameBaseList.Add(game);
                            continue;
                        }
                        if (string.IsNullOrWhiteSpace(game.ApplicationPath))
                            continue;
                        foreach (string file in r.Files)
                        {
                            // Same as the previous pass, but both stripped names go through
                            // NamingHelper.GetTitleForComparing before the equality test, which
                            // tolerates looser differences.
                            string titleForComparing1 = NamingHelper.GetTitleForComparing(StripTags(Path.GetFileNameWithoutExtension(file)));
                            if (string.IsNullOrWhiteSpace(titleForComparing1))
                                continue;
                            string titleForComparing2 = NamingHelper.GetTitleForComparing(StripTags(Path.GetFileNameWithoutExtension(game.ApplicationPath)));
                            if (!string.IsNullOrWhiteSpace(titleForComparing2) && titleForComparing1.Equals(titleForComparing2))
                            {
                                AddMatch(game, file);
                                break;
                            }
                        }
                    }
                    RemoveMatched();

                    // Comparable title of an additional application's file name
                    foreach (Unbroken.ValtaLor.Data.GameBase game in r.Games)
                    {
                        if (!(game is Unbroken.ValtaLor.Windows.Data.Game))
                        {
                            gameBaseList.Add(game);
                            continue;
                        }
                        if (game.AdditionalApplications == null)
                            continue;
                        foreach (string file in r.Files)
                        {
                            string titleForComparing1 = NamingHelper.GetTitleForComparing(StripTags(Path.GetFileNameWithoutExtension(file)));
                            if (string.IsNullOrWhiteSpace(titleForComparing1))
                                continue;
                            bool found = false;
                            // A file matches the game if its comparable name equals that of any
                            // additional application. Null entries and blank paths are skipped,
                            // and found breaks out of both loops so each game takes at most one
                            // file.
                            foreach (Unbroken.ValtaLor.Data.AdditionalApplicationBase application in (IEnumerable<Unbroken.ValtaLor.Data.AdditionalApplicationBase>)game.AdditionalApplications)
                            {
                                if (string.IsNullOrWhiteSpace(application?.ApplicationPath))
                                    continue;
                                string titleForComparing2 = NamingHelper.GetTitleForComparing(StripTags(Path.GetFileNameWithoutExtension(application.ApplicationPath)));
                                if (!string.IsNullOrWhiteSpace(titleForComparing2) && titleForComparing1.Equals(titleForComparing2))
                                {
                                    AddMatch(game, file);
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                                break;
                        }
                    }
                    RemoveMatched();

                    // Comparable game title
                    foreach (Unbroken.ValtaLor.Data.GameBase game in r.Games)
                    {
                        if (!(game is Unbroken.ValtaLor.Windows.Data.Game))
                        {
                            gameBaseList.Add(game);
                            continue;
                        }
                        if (string.IsNullOrWhiteSpace(game.Title))
                            continue;
                        foreach (string file in r.Files)
                        {
                            string titleForComparing1 = NamingHelper.GetTitleForComparing(StripTags(Path.GetFileNameWithoutExtension(file)));
                            if (string.IsNullOrWhiteSpace(titleForComparing1))
                                continue;
                            // Compares the file's comparable name with the comparable form of the
                            // game's own title, not its application name.
                            string titleForComparing2 = NamingHelper.GetTitleForComparing(game.Title);
                            if (!string.IsNullOrWhiteSpace(titleForComparing2) && titleForComparing1.Equals(titleForComparing2))
                            {
                                AddMatch(game, file);
                                break;
                            }
                        }
                    }
                    RemoveMatched();

                    // Partial game title, longest file path wins
                    foreach (Unbroken.ValtaLor.Data.GameBase game in r.Games)
                    {
                        if (!(game is Unbroken.ValtaLor.Windows.Data.Game))
                        {
                            gameBaseList.Add(game);
                            continue;
                        }
                        if (string.IsNullOrWhiteSpace(game.Title))
                            continue;
                        // input1 holds the best candidate so far. Among all unclaimed files whose
                        // comparable name contains, or is contained in, the game's comparable
                        // title, the one with the longest full path wins, and `<=` lets a later
                        // file of equal length replace an earlier one.
                        string input1 = null;
                        foreach (string str in r.Files)
                        {
                            if (!stringList.Contains(str))
                            {
                                string titleForComparing1 = NamingHelper.GetTitleForComparing(StripTags(Path.GetFileNameWithoutExtension(str)));
                                if (!string.IsNullOrWhiteSpace(titleForComparing1))
                                {
                                    string titleForComparing2 = NamingHelper.GetTitleForComparing(game.Title);
                                    // Both comparable names need at least four characters, so very
                                    // short titles cannot match by containment alone.
                                    if (!string.IsNullOrWhiteSpace(titleForComparing2) && titleForComparing2.Length >= 4 && titleForComparing1.Length >= 4 && (titleForComparing1.Contains(titleForComparing2) || titleForComparing2.Contains(titleForComparing1)) && (input1 == null || input1.Length <= str.Length))
                                        input1 = str;
                                }
                            }
                        }
                        if (input1 != null)
                            AddMatch(game, input1);
                    }
                    RemoveMatched();

                    // Games still in the pool after all passes get a record with no file.
                    foreach (Unbroken.ValtaLor.Data.GameBase game in r.Games)
                        resultList.Add(new AdapterExceptionRecord.ImagePackRecord(game, (string)null, (string)null, (string)null));
                    // Files still unclaimed get a record with no game, keeping their remapped
                    // target path.
                    foreach (string str in r.Files)
                        resultList.Add(new AdapterExceptionRecord.ImagePackRecord((Unbroken.ValtaLor.Data.GameBase)null, str, (string)null, str.Replace((string)folder, (string)newFolder)));
                    return (IList<AdapterExceptionRecord.ImagePackRecord>)resultList;
                }
            }
            return (IList<AdapterExceptionRecord.ImagePackRecord>)new List<AdapterExceptionRecord.ImagePackRecord>();
        }

        /// <summary>
        /// Removes every "(...)" group, trims, removes every "[...]" group, trims again and
        /// replaces "é" with "e". For example, "Pokémon Red (USA) [b]" gives "Pokemon Red".
        /// </summary>
        private static string StripTags(string name)
        {
            string stripped = RegExp.Replace(name, "\\([^\\)]*\\)", string.Empty).Trim();
            stripped = RegExp.Replace(stripped, "\\[[^\\]]*\\]", string.Empty).Trim();
            return stripped.Replace("é", "e");
        }

        public readonly struct ImagePackItem
        {
            private readonly string _filePath;
            private readonly string _gameTitle;
            private readonly string _region;

            /// <summary>
            /// Builds the staged name from the coerced title, an optional "[region]" and the source
            /// file's extension. For example, title "Halo", region "Europe" and "a.jpg" give
            /// "Halo[Europe].jpg", provided CoerceValidFileName leaves "Halo" unchanged. A blank
            /// FilePath gives an empty string.
            /// </summary>
            public string GetPackFileName()
            {
                if (string.IsNullOrWhiteSpace(this.FilePath))
                    return string.Empty;
                string title = NamingHelper.CoerceValidFileName(this.GameTitle);
                string region = this.GetRegion();
                string str = !string.IsNullOrWhiteSpace(region) ? "[" + region + "]" : string.Empty;
                string extension = Path.GetExtension(this.FilePath);
                return title + str + extension;
            }

            public string FilePath => this._filePath;

            public string GameTitle => this._gameTitle;

            public string GetRegion() => this._region;

            public ImagePackItem(string gameTitle, string filePath, string region)
            {
                this._filePath = filePath;
                this._gameTitle = gameTitle;
                this._region = region;
            }
        }

        /// <summary>
        /// Pairs a game and an image file, where either side may be null for unmatched entries.
        /// MatchImagesToGames always passes null for the region.
        /// </summary>
        public readonly struct ImagePackRecord
        {
            private readonly string _filePath;
            private readonly Unbroken.ValtaLor.Data.GameBase _game;
            private readonly string _region;
            private readonly string _newFilePath;

            public string FilePath => this._filePath;

            public Unbroken.ValtaLor.Data.GameBase Game => this._game;

            public string Region => this._region;

            public string GetNewFilePath() => this._newFilePath;

            public ImagePackRecord(
              Unbroken.ValtaLor.Data.GameBase game,
              string filePath,
              string region,
              string newFilePath)
            {
                this._filePath = filePath;
                this._game = game;
                this._region = region;
                this._newFilePath = newFilePath;
            }
        }

        /// <summary>
        /// Carries the platform name and the shrinking pools shared by the matching passes. Its
        /// methods are passed as delegates to Where and ForEach.
        /// </summary>
        private sealed class PlatformFilter
        {
            public string Platform;
            public HashSet<Unbroken.ValtaLor.Data.GameBase> Games;
            public HashSet<string> Files;

            internal bool IsOnPlatform(Unbroken.ValtaLor.Data.GameBase g)
            {
                if (g == null)
                    return false;
                // A game with a null Platform yields a null bool? and therefore false, so only an
                // explicit match counts.
                bool? nullable = g.Platform?.Equals(this.Platform);
                return nullable.HasValue && nullable.GetValueOrDefault();
            }

            internal void RemoveGame(Unbroken.ValtaLor.Data.GameBase g)
            {
                this.Games.Remove(g);
            }

            internal void RemoveFile(string f)
            {
                this.Files.Remove(f);
            }
        }
    }
}
