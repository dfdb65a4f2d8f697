/*
 * Matches a folder of loose image files to the games of one platform, packs chosen images into an
 * archive, and copies one pack image into a game's image folders. MatchImagesToGames runs seven
 * passes over a shared ImageMatchContext, starting with exact application-path or database-id
 * matches and ending with partial title matches. After each pass, the games and files it paired
 * are removed from the context's remaining sets, so later and looser passes only see what is left.
 * The resulting ImagePackRecord list pairs games with files and target paths, and it also lists
 * every unpaired game and file. CreateFile stages ImagePackItem files under their pack names in a
 * temporary folder and archives that folder; ApplyImage places a single image according to the
 * download mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.Records;

namespace Unbroken.ValtaLor.Windows.ImagePacks
{
    static class ImagePackHelp
    {
        /// <summary>
        /// Puts an image of an image pack among the game's images of the type (and region) as the wizard's copy mode asks:
        /// with GalleryLibrary a game that has such images already is skipped, with GalleryReplace they are deleted first,
        /// otherwise the image is added beside them; the image type's folder is created when missing. True when copied.
        /// </summary>
        internal static bool ApplyImage(Game game, string file, string imageType, string region, DownloadMode mode, Action<string> addError)
        {
            // Existing images are gathered across all regions, not just the requested one, so the
            // skip and delete decisions below apply to the whole image type.
            var replaceTargets = game.GetImageFilePathsForAllRegions(imageType);
            if (replaceTargets is not null && replaceTargets.Length > 0)
            {
                if (mode == DownloadMode.GalleryLibrary)
                {
                    return false;
                }
                else if (mode == DownloadMode.GalleryReplace)
                {
                    // A failed delete is reported and the loop goes on, so one locked file does
                    // not stop the other deletions or the copy that follows.
                    foreach (var replaceTarget in replaceTargets)
                    {
                        try
                        {
                            File.Delete(replaceTarget);
                        }
                        catch
                        {
                            addError(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorFailedToRemoveExistingMediaWithReason, replaceTarget));
                        }
                    }
                }
            }

            var copied = false;
            // The destination is chosen by the game from the source file's extension, the type and
            // the region, so it keeps the source extension (for example .png stays .png).
            var destinationFilePath = game.GetNextAvailableImageFilePath(Path.GetExtension(file), imageType, region);
            try
            {
                // Creating the directory first is what lets a game with no folder for this image
                // type receive its first image; CreateDirectory does nothing when the folder
                // already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath));
                File.Copy(file, destinationFilePath);
                copied = true;
            }
            catch
            {
                addError(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorFailedToCopyImageWithReason, file));
            }
            // The caches are cleared even when the copy failed, because the GalleryReplace
            // deletions above may already have changed what is on disk.
            game.ClearAllImageCaches();
            return copied;
        }

        /// <summary>
        /// Copies each existing item file into a fresh temporary folder under its pack file name,
        /// archives that folder to saveFolder/fileName with SevenZip, and returns true on success.
        /// Failures return false with a message in error. A null image list returns true without
        /// writing any archive. The optional progress callback receives the source file name, the
        /// 1-based position and the total count.
        /// </summary>
        internal static bool CreateFile(
            string saveFolder,
            string fileName,
            IList<ImagePackItem> images,
            out string error,
            Action<string, int, int> progress = null )
        {
            error = null;
            // The save folder must already exist; it is not created here, and a missing or blank
            // folder goes to the else branch at the end.
            if(string.IsNullOrWhiteSpace(saveFolder) == false && Directory.Exists(saveFolder) == true)
            {
                if(string.IsNullOrWhiteSpace(fileName) == true)
                {
                    error = "Filename is null";
                    return false;
                }

                // A null list counts as success, and no temporary folder or archive is created.
                if(images == null) return true;

                var rootTemporaryFolder = Paths.GetTempFolderPath();

                string tempFolder;
                // The loop body runs once: it builds a single folder path under the temp root from
                // a new GUID and then leaves the loop. The folder itself is created later, on the
                // first file actually copied.
                while (true)
                {
                    tempFolder = Path.Combine(rootTemporaryFolder, Guid.NewGuid().ToString());
                    break;
                }

                var count = images.Count;
                var index = 0;
                foreach (var image in images)
                {
                    index++;
                    // Progress is reported before the existence check, so items with a blank or
                    // missing file still advance the count, for example 3 of 5.
                    progress?.Invoke(
                        Path.GetFileName(image.FilePath),
                        index,
                        count);
                    if(string.IsNullOrWhiteSpace(image.FilePath) == false && File.Exists(image.FilePath) == true)
                    {
                        try
                        {
                            // The check keeps CreateDirectory to the first copied file; items
                            // whose source file is missing never cause a folder to be made.
                            if(Directory.Exists(tempFolder) == false)
                                Directory.CreateDirectory(tempFolder);

                            var targetName = image.GetPackFileName();
                            var targetPath = Path.Combine(tempFolder, targetName);
                            // Two items with the same pack name would collide, so a two-digit
                            // suffix is added after the tag. For example, a second Doom[Box].png
                            // becomes Doom[Box]-01.png and a third becomes Doom[Box]-02.png.
                            // ToString("00") widens past 99, so 100 gives -100.
                            for (var n = 1; File.Exists(targetPath); n++)
                                targetPath = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(targetName) + "-" + n.ToString("00") + Path.GetExtension(targetName));
                            File.Copy(
                                image.FilePath,
                                targetPath);
                        }
                        catch (Exception e)
                        {
                            // The first copy failure aborts the whole pack, and files already
                            // staged are left in the temporary folder.
                            error = e.Message;
                            return false;
                        }
                    }
                }

                try
                {
                    // The "*" pattern archives everything staged in the temporary folder, so the
                    // archive holds exactly the files copied above.
                    if(SevenZip.CreateArchive(
                        Path.Combine(saveFolder, fileName),
                        tempFolder,
                        "*") == false)
                    {
                        error = "Creating the archive failed";
                        return false;
                    }
                    else
                    {
                        // The staging folder is deleted recursively only after a successful
                        // archive; when the archive fails, it stays on disk.
                        Directory.Delete(tempFolder, true);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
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
        /// Builds the pairing index used by ImagePackRecord.CreateIndex. Every game on the platform
        /// and every image file under sourceFolder ends up in exactly one record: paired, game-only
        /// or file-only. Blank arguments, an image type that is not in the plugin list, a missing
        /// folder or a platform with no games all give an empty list. The target path of a paired
        /// file is its path with the sourceFolder text replaced by targetFolder, and the region is
        /// always null.
        /// </summary>
        internal static IList<ImagePackRecord> MatchImagesToGames(
            string sourceFolder,
            string targetFolder,
            string platform,
            string imageType)
        {
            ImageMatchContext context = new ImageMatchContext();
            context.platform = platform;
            if (
                string.IsNullOrWhiteSpace(sourceFolder) == false &&
                string.IsNullOrWhiteSpace(context.platform) == false &&
                string.IsNullOrWhiteSpace(imageType) == false)
            {
                // Only image types known to the plugin image type list are accepted; any other
                // name returns the empty list at the end.
                if (Unbroken.ValtaLor.Plugins.Data.ImageTypes.GetList()?.Contains(imageType) == true &&
                    Directory.Exists(sourceFolder))
                {
                    context.remainingGames =
                        new HashSet<GameBase>(
                            Root.DataManager.Games.Values
                                .Where(context.IsOnPlatform));

                    // With no games on the platform there is nothing to pair, so no file-only
                    // records are produced either.
                    if (context.remainingGames.Any() == false) return new List<ImagePackRecord>();

                    context.remainingFiles = new HashSet<string>();

                    // All subfolders are searched; files that NamingHelper does not treat as
                    // images are never added and never appear in the results.
                    foreach(var f in Directory.EnumerateFiles(sourceFolder, "*.*", SearchOption.AllDirectories))
                    {
                        if(NamingHelper.IsImage(f))
                            context.remainingFiles.Add(f);
                    }

                    // games and files collect what a pass has paired. They are applied to the
                    // context only after the pass, because removing entries from the HashSets
                    // while enumerating them would throw.
                    var games = new List<GameBase>();
                    var files = new List<string>();

                    var results = new List<ImagePackRecord>();

                    foreach (var game in context.remainingGames)
                    {
                        var g = game as Game;
                        // A GameBase that is not a Game is queued for removal here and taken out
                        // by the first pass's removal step, so it never gets a record of any kind.
                        if (g == null)
                        {
                            games.Add(game);
                            continue;
                        }

                        if(string.IsNullOrWhiteSpace(game?.ApplicationPath))
                        {
                            // A game with neither an application path nor a database id has
                            // nothing this pass can match on; it stays in the remaining set for
                            // the title passes.
                            if(game == null || game.ValtaLorDbId == null)
                            {
                                continue;
                            }
                        }

                        foreach (var f in context.remainingFiles)
                        {
                            var imageName = Path.GetFileNameWithoutExtension(f);
                            if(string.IsNullOrWhiteSpace(imageName)) continue;
                            if(string.IsNullOrWhiteSpace(game.ApplicationPath) == false)
                            {
                                // Exact, case-sensitive match of names without extensions, for
                                // example Doom.png against C:\Games\Doom.exe. The break keeps one
                                // file per game. A file is not checked against earlier games in
                                // this pass, so several games can claim the same file here.
                                if(imageName.Equals(Path.GetFileNameWithoutExtension(game.ApplicationPath)))
                                {
                                    games.Add(game);
                                    files.Add(f);
                                    results.Add(new ImagePackRecord(
                                        g,
                                        f,
                                        null,
                                        f.Replace(sourceFolder, targetFolder)));
                                    break;
                                }
                            }

                            if(g.ValtaLorDbId != null)
                            {
                                // Matches a database id written as a bracketed suffix at the end
                                // of the name, for example an id of 42 matches Doom [42].png.
                                if(imageName.EndsWith(string.Format("[{0}]", g.ValtaLorDbId.Value)))
                                {
                                    games.Add(game);
                                    files.Add(f);
                                    results.Add(new ImagePackRecord(
                                        g,
                                        f,
                                        null,
                                        f.Replace(sourceFolder, targetFolder)));
                                    break;
                                }
                            }
                        }
                    }

                    // Applying the pass's matches shrinks the remaining sets, so each later pass
                    // only sees games and files that are still unpaired.
                    games.ForEach(context.RemoveGameMatchedByFileNameOrId);
                    games.Clear();
                    files.ForEach(context.RemoveFileMatchedByFileNameOrId);
                    files.Clear();

                    // Second pass: matches numbered pack names like the ones CreateFile writes on
                    // collisions. Tags in square brackets are stripped, a -NN number is required,
                    // and the last three characters are cut before comparing with the coerced
                    // title.
                    foreach (var game in context.remainingGames)
                    {
                        var g = game as Game;
                        if (g == null)
                        {
                            games.Add(game);
                            continue;
                        }

                        if(string.IsNullOrWhiteSpace(g.Title))
                        {
                            games.Add(game);
                            continue;
                        }

                        foreach (var f in context.remainingFiles)
                        {
                            // Skips files already claimed by an earlier game in this same pass, so
                            // here a file goes to at most one game.
                            if(files.Contains(f)) continue;

                            var imageName = Path.GetFileNameWithoutExtension(f);
                            imageName = Regex.Replace(
                                imageName,
                                @"\[[^\]]*\]",
                                string.Empty);

                            if(string.IsNullOrWhiteSpace(imageName)) continue;

                            if(Regex.IsMatch(
                                imageName,
                                @"-\d{2}") == false) continue;
                            
                            // Cutting three characters assumes the number sits at the end. For
                            // example, Doom[Box]-01 becomes Doom-01 after tag stripping and then
                            // Doom, which is compared with CoerceValidFileName of the title.
                            imageName = imageName.Remove(imageName.Length - 3);
                            if(imageName.Equals(NamingHelper.CoerceValidFileName(g.Title)))
                            {
                                games.Add(game);
                                files.Add(f);
                                results.Add(new ImagePackRecord(
                                    g,
                                    f,
                                    null,
                                    f.Replace(sourceFolder, targetFolder)));
                                break;
                            }
                        }
                    }

                    games.ForEach(context.RemoveGameMatchedByNumberedTitle);
                    games.Clear();
                    files.ForEach(context.RemoveFileMatchedByNumberedTitle);
                    files.Clear();

                    // Third pass: compares file names with the game's application file name after
                    // both lose parenthesised and bracketed groups and é becomes e. For example,
                    // Super Game (USA) [!].png matches Super Game (Europe).zip, because both
                    // reduce to Super Game.
                    foreach (var game in context.remainingGames)
                    {
                        var g = game as Game;
                        if (g == null)
                        {
                            games.Add(game);
                            continue;
                        }

                        // Games without an application path are passed over but not removed, so
                        // the title passes below can still match them.
                        if(string.IsNullOrWhiteSpace(game?.ApplicationPath))
                        {
                            continue;
                        }

                        foreach (var f in context.remainingFiles)
                        {
                            var imageName = Regex.Replace(
                                Path.GetFileNameWithoutExtension(f),
                                @"\([^\)]*\)",
                                string.Empty).Trim();
                            imageName = Regex.Replace(
                                    imageName,
                                    @"\[[^\]]*\]",
                                    string.Empty).Trim();
                            imageName = imageName.Replace("é", "e");

                            if(string.IsNullOrWhiteSpace(imageName)) continue;

                            var compareName = Regex.Replace(
                                Path.GetFileNameWithoutExtension(g.ApplicationPath),
                                @"\([^\)]*\)",
                                string.Empty).Trim();
                            compareName = Regex.Replace(
                                    compareName,
                                    @"\[[^\]]*\]",
                                    string.Empty).Trim();
                            compareName = compareName.Replace("é", "e");
                            if(string.IsNullOrWhiteSpace(compareName)) continue;

                            if(imageName.Equals(compareName))
                            {
                                games.Add(game);
                                files.Add(f);
                                results.Add(new ImagePackRecord(
                                    g,
                                    f,
                                    null,
                                    f.Replace(sourceFolder, targetFolder)));
                                break;
                            }
                        }
                    }

                    games.ForEach(context.RemoveGameMatchedByAppPath);
                    games.Clear();
                    files.ForEach(context.RemoveFileMatchedByAppPath);
                    files.Clear();

                    // Fourth pass: the same normalisation as the third, plus GetTitleForComparing
                    // on both sides, so it catches names that differ only in ways that helper
                    // ignores.
                    foreach (var game in context.remainingGames)
                    {
                        var g = game as Game;
                        if (g == null)
                        {
                            games.Add(game);
                            continue;
                        }

                        if(string.IsNullOrWhiteSpace(game?.ApplicationPath) == false)
                        {
                            
                            foreach (var f in context.remainingFiles)
                            {
                                var imageName = Regex.Replace(
                                    Path.GetFileNameWithoutExtension(f),
                                    @"\([^\)]*\)",
                                    string.Empty).Trim();
                                imageName = Regex.Replace(
                                        imageName,
                                        @"\[[^\]]*\]",
                                        string.Empty).Trim();
                                imageName = imageName.Replace("é", "e");
                                imageName = NamingHelper.GetTitleForComparing(imageName);

                                if(string.IsNullOrWhiteSpace(imageName)) continue;

                                var compareName = Regex.Replace(
                                    Path.GetFileNameWithoutExtension(g.ApplicationPath),
                                    @"\([^\)]*\)",
                                    string.Empty).Trim();
                                compareName = Regex.Replace(
                                        compareName,
                                        @"\[[^\]]*\]",
                                        string.Empty).Trim();
                                compareName = compareName.Replace("é", "e");
                                compareName = NamingHelper.GetTitleForComparing(compareName);
                                if(string.IsNullOrWhiteSpace(compareName)) continue;

                                if(imageName.Equals(compareName))
                                {
                                    games.Add(game);
                                    files.Add(f);
                                    results.Add(new ImagePackRecord(
                                        g,
                                        f,
                                        null,
                                        f.Replace(sourceFolder, targetFolder)));
                                    break;
                                }
                            }
                        }
                    }
                    
                    games.ForEach(context.RemoveGameMatchedByComparableAppPath);
                    games.Clear();
                    files.ForEach(context.RemoveFileMatchedByComparableAppPath);
                    files.Clear();

                    // Fifth pass: compares each file against the application paths of the game's
                    // additional applications, normalised as in the fourth pass. The first
                    // additional application that matches pairs the file with the game.
                    foreach (var game in context.remainingGames)
                    {
                        var g = game as Game;
                        if (g == null)
                        {
                            games.Add(game);
                            continue;
                        }

                        // Games with no additional applications list are left in the remaining set
                        // for the title passes.
                        if(g.AdditionalApplications == null) continue;

                        foreach (var f in context.remainingFiles)
                        {
                            var imageName = Regex.Replace(
                                Path.GetFileNameWithoutExtension(f),
                                @"\([^\)]*\)",
                                string.Empty).Trim();
                            imageName = Regex.Replace(
                                    imageName,
                                    @"\[[^\]]*\]",
                                    string.Empty).Trim();
                            imageName = imageName.Replace("é", "e");
                            imageName = NamingHelper.GetTitleForComparing(imageName);

                            if(string.IsNullOrWhiteSpace(imageName)) continue;

                            var isFoundCompareTitle = false;
                            foreach(var ad in g.AdditionalApplications)
                            {
                                if(string.IsNullOrWhiteSpace(ad?.ApplicationPath)) continue;

                                var compareName = Regex.Replace(
                                    Path.GetFileNameWithoutExtension(ad.ApplicationPath),
                                    @"\([^\)]*\)",
                                    string.Empty).Trim();
                                compareName = Regex.Replace(
                                        compareName,
                                        @"\[[^\]]*\]",
                                        string.Empty).Trim();
                                compareName = compareName.Replace("é", "e");
                                compareName = NamingHelper.GetTitleForComparing(compareName);
                                if(string.IsNullOrWhiteSpace(compareName)) continue;

                                if(imageName.Equals(compareName))
                                {
                                    games.Add(game);
                                    files.Add(f);
                                    results.Add(new ImagePackRecord(
                                        g,
                                        f,
                                        null,
                                        f.Replace(sourceFolder, targetFolder)));
                                    isFoundCompareTitle = true;
                                    break;
                                }
                            }

                            // The flag carries the inner match out to the file loop, so the game
                            // stops after its first paired file.
                            if(isFoundCompareTitle == true)
                                break;
                        }
                    }
                    
                    games.ForEach(context.RemoveGameMatchedByAdditionalApp);
                    games.Clear();
                    files.ForEach(context.RemoveFileMatchedByAdditionalApp);
                    files.Clear();

                    // Sixth pass: compares the normalised file name with the game title as passed
                    // through GetTitleForComparing. Games with a blank title are skipped and stay
                    // unpaired for the last pass.
                    foreach (var game in context.remainingGames)
                    {
                        var g = game as Game;
                        if (g == null)
                        {
                            games.Add(game);
                            continue;
                        }

                        if(string.IsNullOrWhiteSpace(g.Title)) continue;

                        foreach (var f in context.remainingFiles)
                        {
                            var imageName = Regex.Replace(
                                Path.GetFileNameWithoutExtension(f),
                                @"\([^\)]*\)",
                                string.Empty).Trim();
                            imageName = Regex.Replace(
                                    imageName,
                                    @"\[[^\]]*\]",
                                    string.Empty).Trim();
                            imageName = imageName.Replace("é", "e");
                            imageName = NamingHelper.GetTitleForComparing(imageName);

                            if(string.IsNullOrWhiteSpace(imageName)) continue;

                            var compareName = NamingHelper.GetTitleForComparing(g.Title);
                            if(string.IsNullOrWhiteSpace(compareName)) continue;

                            if(imageName.Equals(compareName))
                            {
                                games.Add(game);
                                files.Add(f);
                                results.Add(new ImagePackRecord(
                                    g,
                                    f,
                                    null,
                                    f.Replace(sourceFolder, targetFolder)));
                                break;
                            }
                        }
                    }

                    games.ForEach(context.RemoveGameMatchedByTitle);
                    games.Clear();
                    files.ForEach(context.RemoveFileMatchedByTitle);
                    files.Clear();

                    // Seventh pass: loose containment match. A file pairs when either normalised
                    // name contains the other, and both names must be at least four characters
                    // long so that very short titles do not match almost everything.
                    foreach (var game in context.remainingGames)
                    {
                        var g = game as Game;
                        if (g == null)
                        {
                            games.Add(game);
                            continue;
                        }

                        if(string.IsNullOrWhiteSpace(g.Title)) continue;

                        string bestFit = null;
                        foreach(var f in context.remainingFiles)
                        {
                            if(files.Contains(f)) continue;

                            var imageName = Regex.Replace(
                                Path.GetFileNameWithoutExtension(f),
                                @"\([^\)]*\)",
                                string.Empty).Trim();
                            imageName = Regex.Replace(
                                    imageName,
                                    @"\[[^\]]*\]",
                                    string.Empty).Trim();
                            imageName = imageName.Replace("é", "e");
                            imageName = NamingHelper.GetTitleForComparing(imageName);

                            if(string.IsNullOrWhiteSpace(imageName)) continue;

                            var compareName = NamingHelper.GetTitleForComparing(g.Title);
                            if(string.IsNullOrWhiteSpace(compareName)) continue;
                            
                            // The length limit applies after normalisation. For example, a title
                            // that reduces to Go never reaches the containment test.
                            if(compareName.Length < 4) continue;
                            if(imageName.Length < 4) continue;

                            if(imageName.Contains(compareName) ||
                                compareName.Contains(imageName))
                            {
                                // Among the containing files, the one with the longest full path
                                // wins. Because the test uses <=, a tie goes to the later file in
                                // the set's enumeration order.
                                if(bestFit == null || bestFit.Length <= f.Length)
                                {
                                    bestFit = f;
                                }
                            }
                        }

                        // Unlike the earlier passes, the choice is made after scanning all
                        // remaining files, so the pairing does not depend on which file comes
                        // first.
                        if(bestFit != null)
                        {
                            games.Add(game);
                            files.Add(bestFit);
                            results.Add(new ImagePackRecord(
                                g,
                                bestFit,
                                null,
                                bestFit.Replace(sourceFolder, targetFolder)));
                        }
                    }

                    games.ForEach(context.RemoveGameMatchedByPartialTitle);
                    games.Clear();
                    files.ForEach(context.RemoveFileMatchedByPartialTitle);
                    files.Clear();
                    
                    // Games still unpaired after all passes get a record with no file and no
                    // target, so callers can list them as missing an image.
                    foreach (var g in context.remainingGames)
                    {
                        results.Add(new ImagePackRecord(g, null, null, null));
                    }

                    // Files still unpaired get a record with no game; their target path is
                    // computed the same way as for matched files.
                    foreach (var f in context.remainingFiles)
                    {
                        results.Add(new ImagePackRecord(null, f, null, f.Replace(sourceFolder, targetFolder)));
                    }

                    return results;
                }
            }


            return new List<ImagePackRecord>();
        }
    }

        /// <summary>
        /// Describes one image to be packed: the source file, the game title it belongs to, and an
        /// optional tag that becomes part of the name inside the archive. CreateFile reads FilePath
        /// for the copy and GetPackFileName for the staged name.
        /// </summary>
        public readonly struct ImagePackItem
        {
            private readonly string filePath;

            private readonly string gameTitle;

            private readonly string tag;
            /// <summary>
            /// The name is the coerced title, then the tag in square brackets if one is set, then
            /// the source file's extension. For example, title Doom, tag Box and source cover.png
            /// give Doom[Box].png when coercion leaves the title unchanged. A blank file path gives
            /// an empty name.
            /// </summary>
            public string GetPackFileName()
            {
                if(string.IsNullOrWhiteSpace(FilePath)) return string.Empty;

                return (NamingHelper.CoerceValidFileName(this.GameTitle) +
                    (string.IsNullOrWhiteSpace(this.GetTag()) ?
                        string.Empty : ("[" + this.GetTag() + "]")) +
                        Path.GetExtension(this.FilePath));
            }
            public string FilePath
            {
                get
                {
                    return filePath;
                }
            }
            public string GameTitle
            {
                get
                {
                    return gameTitle;
                }
            }
            public string GetTag()
            {
                return tag;
            }
            public ImagePackItem(string gameTitle, string filePath, string tag)
            {
                this.filePath = filePath;
                this.gameTitle = gameTitle;
                this.tag = tag;
            }
        }
}

namespace Unbroken.Records
{
        /// <summary>
        /// Records one result of MatchImagesToGames. Game is null for a file that matched no game,
        /// FilePath and the target path are null for a game that matched no file, and Region is
        /// always null as built there.
        /// </summary>
        public readonly struct ImagePackRecord
        {
            private readonly string filePath;

            private readonly GameBase game;

            private readonly string region;

            private readonly string targetPath;
            public string FilePath
            {
                get
                {
                    return filePath;
                }
            }
            public GameBase Game
            {
                get
                {
                    return game;
                }
            }
            public string Region
            {
                get
                {
                    return region;
                }
            }
            public string GetTargetPath()
            {
                return targetPath;
            }

            public ImagePackRecord(GameBase game, string filePath, string region, string targetPath)
            {
                this.filePath = filePath;
                this.game = game;
                this.region = region;
                this.targetPath = targetPath;
            }

            /// <summary>
            /// Builds the same index as ImagePackHelp.MatchImagesToGames with the same arguments;
            /// see that method for the matching rules.
            /// </summary>
            public static IList<ImagePackRecord> CreateIndex(string sourceFolder, string targetFolder, string platform, string imageType)
            {
                return Unbroken.ValtaLor.Windows.ImagePacks.ImagePackHelp.MatchImagesToGames(sourceFolder, targetFolder, platform, imageType);
            }
        }
}

namespace Unbroken.ValtaLor.Windows.ImagePacks
{

    /// <summary>
    /// Holds the state shared by the matching passes: the platform filter and the sets of games and
    /// files not yet paired. The sets stay null until MatchImagesToGames assigns them, so the
    /// removal methods must not be called before that.
    /// </summary>
    class ImageMatchContext
    {
        internal string platform;
        internal HashSet<GameBase> remainingGames;
        internal HashSet<string> remainingFiles;
        /// <summary>
        /// Used as the Where filter for the platform. It is a case-sensitive, ordinal comparison,
        /// and a game with no platform never qualifies.
        /// </summary>
        internal bool IsOnPlatform(GameBase g)
        {
            if(g == null) return false;
            return g.Platform?.Equals(this.platform) ?? false;
        }

        /// <summary>
        /// Each pass has its own pair of removal methods, and they all remove from the same two
        /// sets. Removing an entry that is already gone has no effect, so a file claimed twice in
        /// one pass is removed without error.
        /// </summary>
        internal void RemoveGameMatchedByFileNameOrId(GameBase g)
        {
            this.remainingGames.Remove(g);
        }

        internal void RemoveFileMatchedByFileNameOrId(string f)
        {
            this.remainingFiles.Remove(f);
        }

        internal void RemoveGameMatchedByNumberedTitle(GameBase g)
        {
            this.remainingGames.Remove(g);
        }

        internal void RemoveFileMatchedByNumberedTitle(string f)
        {
            this.remainingFiles.Remove(f);
        }

        internal void RemoveGameMatchedByAppPath(GameBase g)
        {
            this.remainingGames.Remove(g);
        }

        internal void RemoveFileMatchedByAppPath(string f)
        {
            this.remainingFiles.Remove(f);
        }

        internal void RemoveGameMatchedByComparableAppPath(GameBase g)
        {
            this.remainingGames.Remove(g);
        }

        internal void RemoveFileMatchedByComparableAppPath(string f)
        {
            this.remainingFiles.Remove(f);
        }

        internal void RemoveGameMatchedByAdditionalApp(GameBase g)
        {
            this.remainingGames.Remove(g);
        }

        internal void RemoveFileMatchedByAdditionalApp(string f)
        {
            this.remainingFiles.Remove(f);
        }

        internal void RemoveGameMatchedByTitle(GameBase g)
        {
            this.remainingGames.Remove(g);
        }

        internal void RemoveFileMatchedByTitle(string f)
        {
            this.remainingFiles.Remove(f);
        }

        internal void RemoveGameMatchedByPartialTitle(GameBase g)
        {
            this.remainingGames.Remove(g);
        }

        internal void RemoveFileMatchedByPartialTitle(string f)
        {
            this.remainingFiles.Remove(f);
        }
    }
}
