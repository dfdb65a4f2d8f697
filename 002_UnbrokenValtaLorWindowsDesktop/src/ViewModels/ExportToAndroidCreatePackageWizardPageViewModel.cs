/*
 * Builds the export folder for the Android package from the choices made on four earlier wizard
 * pages, then moves the wizard on by itself. When the page is activated, ResetCore is handed to
 * Threading.Queue and runs in stages: it deletes any previous "ValtaLor" folder, copies MAME zips
 * and each game's files, resizes and copies media, writes one games XML per platform, and totals
 * the package size. Progress is reported through ProgressMessage, ProgressValue and ProgressMax.
 * The cancelled_ flag, set by OnDeactivated and OnCancelled, is checked between stages. Any stage
 * failure shows an error box through Threading.Invoke and stops the run, so NextPage is never
 * called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using DesktopProperties = Unbroken.ValtaLor.Properties;


namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Provides data binding for the Advanced Export to Android page.
    /// </summary>
    public class ExportToAndroidCreatePackageWizardPageViewModel : WizardPageViewModelBase
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportToAndroidCreatePackageWizardPageViewModel"/> class.
        /// </summary>
        public ExportToAndroidCreatePackageWizardPageViewModel(
            ExportToAndroidGamesWizardPageViewModel gamesModel,
            ExportToAndroidPlatformsWizardPageViewModel platformsModel,
            ExportToAndroidMediaWizardPageViewModel mediaModel,
            ExportToAndroidPackageFolderWizardPageViewModel packageFolderModel)
        {
            // Keeps the four earlier pages' models. ResetCore later reads the game selection, the
            // per-platform settings, the media export flags and the target folder from them.
            gamesModel_ = gamesModel;
            platformsModel_ = platformsModel;
            mediaModel_ = mediaModel;
            packageFolderModel_ = packageFolderModel;
            Title = DesktopProperties.Strings.LabelCreatingThePackage;
            // Next stays disabled for the whole run. The page moves on only when ResetCore reaches
            // WizardViewModel.NextPage after every stage has succeeded.
            NextButtonEnabled = false;
            // Starts the bar at 0 of 1, so it has a non-zero maximum before ResetCore sets the
            // real total of two units per game.
            ProgressMax = 1;
        }

        /// <summary>
        /// Gets "Please wait while creating the package...".
        /// </summary>
        public String DescriptionLabel
        {
            get { return DesktopProperties.Strings.LabelPleaseWaitWhileCreatingPackage; }
        }

        /// <summary>
        /// progressValue_ and progressMax_ back the progress bar. cancelled_ is written by
        /// OnDeactivated and OnCancelled and only read by ResetCore, between steps. It does not
        /// interrupt a file copy or an extraction that is already under way.
        /// </summary>
        double progressValue_;
        double progressMax_;
        bool cancelled_;
        string progressMessage_;
        readonly ExportToAndroidGamesWizardPageViewModel gamesModel_;
        readonly ExportToAndroidPlatformsWizardPageViewModel platformsModel_;
        readonly ExportToAndroidMediaWizardPageViewModel mediaModel_;
        readonly ExportToAndroidPackageFolderWizardPageViewModel packageFolderModel_;

        /// <summary>
        /// Gets or sets the progress report message.
        /// </summary>
        public String ProgressMessage
        {
            get { return progressMessage_; }
            set
            {
                // Assigning the same text again returns early, so repeated status updates raise no
                // extra change notification.
                if (value == progressMessage_)
                    return;

                progressMessage_ = value;
                NotifyOfPropertyChange(() => ProgressMessage);
            }
        }

        /// <summary>
        /// Set only once, at the very end of ResetCore, to the summed size in bytes of every file
        /// under the package folder. It is a long because a package can pass the int range of about
        /// 2 GB.
        /// </summary>
        long totalBytes_;
        public long TotalBytes
        {
            get => totalBytes_;
            private set => totalBytes_ = value;
        }

        /// <summary>
        /// Gets or sets the current progress value.
        /// </summary>
        public double ProgressValue
        {
            get { return progressValue_; }
            set
            {
                // Uses Equals rather than ==, so assigning NaN when NaN is already stored also
                // counts as no change. Each ProgressValue++ in ResetCore goes through this setter
                // and raises one notification.
                if (value.Equals(progressValue_))
                    return;

                progressValue_ = value;
                NotifyOfPropertyChange(() => ProgressValue);
            }
        }

        /// <summary>
        /// Gets or sets the progress maximum value.
        /// </summary>
        public double ProgressMax
        {
            get { return progressMax_; }
            set
            {
                // Same early return as ProgressValue. ResetCore raises ProgressMax once from 1 to
                // twice the game count, and again by the zip count when MAME games are present.
                if (value.Equals(progressMax_))
                    return;

                progressMax_ = value;
                NotifyOfPropertyChange(() => ProgressMax);
            }
        }

        /// <inheritdoc/>
        public override bool Validate() => true;

        /// <inheritdoc/>
        public override void OnActivated()
        {
            // Runs each time the page is shown, so returning to it repeats the whole export from a
            // clean state. The flag and bar are reset before ResetCore is queued, so a cancel from
            // an earlier visit cannot stop the new run.
            cancelled_ = false;
            ProgressValue = 0;
            ProgressMax = 1;
            ProgressMessage = null;
            // ResetCore is queued rather than called inline. It reports only through the progress
            // properties and shows its error boxes through Threading.Invoke.
            Threading.Queue(ResetCore);
        }

        /// <inheritdoc/>
        public override void OnDeactivated() => cancelled_ = true;

        /// <inheritdoc/>
        public override void OnCancelled() => cancelled_ = true;

        /// <summary>
        /// Writes the source image to destination so that it fits inside maxWidth by maxHeight
        /// while keeping its aspect ratio. An image already smaller in both dimensions is copied
        /// byte for byte, with overwrite. Any other image is redrawn at the new size. An unreadable
        /// image or a failed write throws to the caller, and every caller catches it.
        /// </summary>
        static void SaveImage(string source, string destination, int maxWidth, int maxHeight)
        {
            using (var sourceImage = System.Drawing.Image.FromFile(source))
            {
                // Both comparisons are strict. A 2000x1500 image with a 2000 limit therefore goes
                // through the redraw path, and it comes out at the same 2000x1500 size.
                if (sourceImage.Width < maxWidth && sourceImage.Height < maxHeight)
                {
                    File.Copy(source, destination, true);
                    return;
                }

                int newWidth = maxWidth;
                // First fits the width. A 4000x3000 source with a 2000 limit gets width 2000 and
                // height (2000/4000)*3000 = 1500, which already fits, so that size is kept.
                int newHeight = (int)((newWidth / (double)sourceImage.Width) * sourceImage.Height);

                // Fits the height instead when the width-fitted height is too tall. A 1000x4000
                // source with a 300 limit first gets 300x1200. Since 1200 > 300, the height
                // becomes 300 and the width becomes 300 * 0.25 = 75.
                if (newHeight > maxHeight)
                {
                    double aspectRatio = (double)sourceImage.Width / sourceImage.Height;
                    newHeight = maxHeight;
                    newWidth = (int)(newHeight * aspectRatio);
                }

                using (var newImage = new System.Drawing.Bitmap(newWidth, newHeight))
                {
                    using (var graphics = System.Drawing.Graphics.FromImage(newImage))
                    {
                        // Selects high-quality bicubic interpolation for the scaled draw. The full
                        // source rectangle is mapped onto the whole new bitmap.
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(sourceImage, new System.Drawing.Rectangle(0, 0, newWidth, newHeight), 0, 0, sourceImage.Width, sourceImage.Height, System.Drawing.GraphicsUnit.Pixel);
                    }

                    newImage.Save(destination);
                }
            }
        }

        /// <summary>
        /// Returns directory plus fileName with the whole path kept to at most 255 characters. The
        /// file name is first cut to 127 characters. If the path is still too long, the name is cut
        /// to whatever the directory leaves. For example, a 180-character directory and a
        /// 100-character name give 281 characters, so the name is cut to 255-1-180 = 74 and the
        /// result is exactly 255.
        /// </summary>
        static string CoerceValidPath(string directory, string fileName)
        {
            fileName = EnsureFileNameLength(fileName, 127);
            string destination = Path.Combine(directory, fileName);

            if (destination.Length > 255)
            {
                // Above 200 characters, the name would get fewer than 54 characters, which leaves
                // little room for the extension and the 6-character suffix. The export stops with
                // this exception instead.
                if (directory.Length > 200)
                    throw new InvalidOperationException("Cannot get destination path: the destination folder is too long.");

                // The 1 accounts for the directory separator that Path.Combine inserts.
                fileName = EnsureFileNameLength(fileName, 255 - 1 - directory.Length);
                return Path.Combine(directory, fileName);
            }

            return destination;
        }

        /// <summary>
        /// Returns fileName unchanged when it fits. Otherwise it keeps the extension and replaces
        /// the tail of the stem with "-" plus 5 GUID characters. For example, a 140-character name
        /// ending in ".iso" with a limit of 127 keeps 127-4-6 = 117 stem characters, then adds "-",
        /// 5 characters and ".iso", for exactly 127.
        /// </summary>
        static string EnsureFileNameLength(string fileName, int destinationLength)
        {
            if (fileName.Length <= destinationLength)
                return fileName;

            string ext = Path.GetExtension(fileName);
            string withoutExt = Path.GetFileNameWithoutExtension(fileName);

            // Throws when the extension plus the 6 suffix characters leave no stem characters at
            // all, since the Substring length would then be zero or negative.
            if (ext.Length + 6 >= destinationLength)
                throw new InvalidOperationException("Cannot truncate file name: file extension is too long.");

            // The random 5 characters make it unlikely that two long names sharing the same first
            // characters truncate to the same file.
            return withoutExt.Substring(0, destinationLength - ext.Length - 6) + "-" + Guid.NewGuid().ToString().Substring(0, 5) + ext;
        }

        /// <summary>
        /// For a .cue source only, copies the .bin file with the same base name next to the
        /// destination. It renames that .bin to the destination's base name, which may differ after
        /// CoerceValidPath has shortened it. Every other extension returns at once.
        /// </summary>
        static void ProcessBinCueSources(string source, string destination)
        {
            if (!source.EndsWith(".cue", StringComparison.OrdinalIgnoreCase))
                return;

            string sourceDirectory = Path.GetDirectoryName(source);

            if (sourceDirectory == null)
                throw new InvalidOperationException();

            string sourcePath = Path.Combine(sourceDirectory, Path.GetFileNameWithoutExtension(source) + ".bin");

            string destDirectoryPath = Path.GetDirectoryName(destination);

            if (destDirectoryPath == null)
                throw new InvalidOperationException();

            string destPath = Path.Combine(destDirectoryPath, Path.GetFileNameWithoutExtension(destination) + ".bin");

            // Nothing is copied when the source has no matching .bin, or when one already exists
            // at the target. Games that share a cue name therefore share one .bin.
            if (File.Exists(sourcePath) && !File.Exists(destPath))
            {
                File.Copy(sourcePath, destPath);
            }
        }

        /// <summary>
        /// Picks the file to launch from an extracted archive: an eboot.bin by name, or one of the
        /// listed image and playlist extensions. The extension test compares exactly against
        /// upper-case strings, so a match depends on the case that FileHelper.GetFileExtensionSafe
        /// returns.
        /// </summary>
        static bool IsMainGameFile(string path)
        {
            return FileHelper.GetFileNameSafe(path).ToLowerInvariant() == "eboot.bin"
                || FileHelper.GetFileExtensionSafe(path) == ".CUE"
                || FileHelper.GetFileExtensionSafe(path) == ".MDS"
                || FileHelper.GetFileExtensionSafe(path) == ".M3U"
                || FileHelper.GetFileExtensionSafe(path) == ".GDI"
                || FileHelper.GetFileExtensionSafe(path) == ".RPX";
        }

        /// <summary>
        /// Runs the whole export in a fixed order: clear the folder, create folders, copy MAME
        /// zips, copy each game, copy media, write XML, then total the bytes. Each stage can end
        /// the run early, through cancellation or after showing an error. The Game objects in
        /// allGames get their ApplicationPath and Android media paths rewritten to package-relative
        /// forms before the XML is written from them.
        /// </summary>
        void ResetCore()
        {
            // The package always lives in a "ValtaLor" subfolder of the chosen folder. Any earlier
            // one is deleted recursively first, so copies skipped with File.Exists checks only
            // ever skip files written during this run.
            string packageDir = Path.Combine(packageFolderModel_.FolderPath, "ValtaLor");

            try
            {
                ProgressMessage = DesktopProperties.Strings.MessageRemovingPreviousExportPackageFolder;
                if (Directory.Exists(packageDir))
                    Directory.Delete(packageDir, true);
            }
            catch (Exception exc)
            {
                // A failed delete is shown to the user and ends the run. The progress bar stays
                // where it is and Next stays disabled.
                Threading.Invoke(() => MessageBoxManager.ShowError(WizardViewModel.Window, String.Format(System.Globalization.CultureInfo.CurrentCulture, DesktopProperties.Strings.ErrorUnableToRemovePreviousExportPackageFolder, exc.Message)));
                return;
            }

            if (cancelled_)
                return;

            string gamesDir;
            string videosDir;
            string imagesDir;

            try
            {
                ProgressMessage = DesktopProperties.Strings.MessageCreatingExportPackageDirectories;
                // Only Data/Platforms is created here. The Images, Games and Videos folders are
                // just paths at this point, and each platform subfolder is created when it is
                // first needed.
                Directory.CreateDirectory(Path.Combine(packageDir, "Data", "Platforms"));
                imagesDir = Path.Combine(packageDir, "Images");
                gamesDir = Path.Combine(packageDir, "Games");
                videosDir = Path.Combine(packageDir, "Videos");
            }
            catch (Exception exc)
            {
                Threading.Invoke(() => MessageBoxManager.ShowError(WizardViewModel.Window, String.Format(System.Globalization.CultureInfo.CurrentCulture, DesktopProperties.Strings.ErrorUnableToCreateExportPackageFolder, exc.Message)));
                return;
            }
            // Copy game files and build games list.
            if (cancelled_)
                return;

            // Copies of the games from the games page are used when "selected only" is chosen;
            // otherwise the platform selection is used. The rest of the method rewrites paths on
            // these objects.
            var allGames = new List<Windows.Data.Game>();

            // Create the list of Games to work with
            allGames.AddRange(gamesModel_.SelectedGamesOnly
                ? gamesModel_.SelectedGames.Select(game => ((Game) game).Copy())
                : platformsModel_.SelectedGames.Select(game => game.Copy()));

            // Two units per game: one for copying its files and one for its media. For example, 10
            // games give a maximum of 20, and 25 MAME zips would raise it to 45.
            ProgressMax = allGames.Count * 2;
            ProgressValue = 0;

            // Create the list of Mame Games
            List<Windows.Data.Game> mameList = allGames.Where(game => game.GetIsMameGame()).ToList();

            // MAME games are handled as a folder. The folder of the first MAME game with an
            // ApplicationPath is taken, and every zip in it is copied into the folder named after
            // the first non-empty MAME platform.
            if (mameList.Count > 0)
            {
                // Need to determine a "path" for a Mame game
                // Mame games usually don't carry a full path, so the folder of a Mame game that has one is used
                // and every zip found in it is copied over to the Mame platform folder
                Windows.Data.Game pathGame = mameList.FirstOrDefault(mameGame => !string.IsNullOrEmpty(mameGame.ApplicationPath)); // We only need to find one game that has a path then we can assume the others are in there as well

                string mamePath = pathGame?.ApplicationPath;
                string mamePlatform = mameList.FirstOrDefault(mameGame => !string.IsNullOrEmpty(mameGame.Platform))?.Platform;

                // Reduces the game's file path to its containing folder. An empty or missing path
                // skips both this step and the full-path step below.
                if (!string.IsNullOrEmpty(mamePath))
                    mamePath = Path.GetDirectoryName(mamePath);

                if (!string.IsNullOrEmpty(mamePath))
                    mamePath = FileHelper.GetFullPath(mamePath);

                if (cancelled_)
                    return;

                // Without both a folder and a platform name, no MAME zips are copied. Those games
                // still go through the per-game loop below.
                if (!string.IsNullOrEmpty(mamePath) && !string.IsNullOrEmpty(mamePlatform)) // Do we have a folder for where the mame games should be?
                {
                    ProgressMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, DesktopProperties.Strings.MessageCopyingGameFiles, "MAME");
                    var destination = Path.Combine(gamesDir, NamingHelper.CoerceValidFileName(mamePlatform));
                    Directory.CreateDirectory(destination);
                    if (Directory.Exists(mamePath))
                    {
                        // Only zips directly in that folder are taken, with no subfolders. The
                        // maximum grows by their count so that each copied zip advances the bar by
                        // one.
                        string[] list = Directory.GetFiles(mamePath, "*.zip");
                        ProgressMax += list.Length; // Add on to the ProgressMax since we need to also include these in there
                        foreach (string sourceFile in list)
                        {
                            if (cancelled_)
                                return;
                            try
                            {
                                // File.Copy is called without overwrite, so a zip already at the
                                // target throws. That shows the MAME error and ends the run.
                                File.Copy(sourceFile, Path.Combine(destination, Path.GetFileName(sourceFile)));
                            }
                            catch (Exception exc)
                            {
                                Threading.Invoke(() => MessageBoxManager.ShowError(WizardViewModel.Window, String.Format(System.Globalization.CultureInfo.CurrentCulture, DesktopProperties.Strings.ErrorCopyingGameFiles, "MAME", exc.Message)));
                                return;
                            }
                            ProgressValue++;
                        }
                    }
                }
            }

            // We need to make sure that what is being copied is each unique game path that is part of a game and not what is stored in the game itself
            foreach (Windows.Data.Game game in allGames)
            {
                // Cancellation is checked once per game, before that game's copy starts.
                if (cancelled_)
                    return;

                ProgressMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, DesktopProperties.Strings.MessageCopyingGameFiles, game.Title);

                try
                {
                    // Games with a blank platform are placed under a "None" folder. The same rule
                    // is repeated in the media stage, so a game's files and images use matching
                    // folder names.
                    string platformDir = !String.IsNullOrWhiteSpace(game.Platform)
                        ? NamingHelper.CoerceValidFileName(game.Platform)
                        : "None";

                    string destinationDir = Path.Combine(gamesDir, platformDir);

                    if (!Directory.Exists(destinationDir))
                        Directory.CreateDirectory(destinationDir);

                    // Copy the Games only if the file exists and is not empty
                    if (!String.IsNullOrEmpty(game.ApplicationPath))
                    {
                        // A game with an empty ApplicationPath skips all copying, but it still
                        // gets its progress unit at the end of the loop.
                        string sourceFile = FileHelper.GetFullPath(game.ApplicationPath);
                        string destName = FileHelper.GetFileNameSafe(sourceFile);
                        // A missing source file advances progress and skips the rest of the game,
                        // including its additional applications. The game keeps its original
                        // ApplicationPath.
                        if (!File.Exists(sourceFile))
                        {
                            ProgressValue++;
                            continue;
                        }
                        if (!String.IsNullOrEmpty(destName))
                        {
                            // DOSBox games, and any game on the platform that LocalDb names
                            // "MS-DOS", are packed into a zip named after the title, with its
                            // DOSBox settings. The game's path becomes that zip. An empty result
                            // from CreateZip skips the rest of this game, including its progress
                            // unit and additional applications.
                            if ((game.UseDosBox) || ValtaLor.Search.LocalDb.GetValidPlatformName(game.Platform,false) == "MS-DOS")
                            {
                                // We need to store the dosbox conf and the various paths used as well in the zip
                                string outputZip = Windows.Integrations.DosBoxConversions.CreateZip(game, null, Path.Combine(destinationDir, NamingHelper.CoerceValidFileName(game.Title) + ".zip"), true);

                                // CreateZip returns nothing if there is a failure
                                if (string.IsNullOrWhiteSpace(outputZip))
                                    continue;

                                // Need to name it something meaninful and correct so that way when the player opens the conf it can find the executable in the right path
                                game.ApplicationPath = "Games/" + platformDir + "/" + Path.GetFileName(outputZip);
                            }
                            else
                            {
                                // Stays false unless the archive branch below runs, and decides
                                // whether the plain copy path is needed.
                                bool extracted = false;

                                // Handle the case when the game is not a Dosbox game
                                if (platformsModel_.GetPlatform(game.Platform)?.ExtractArchives ?? false)
                                {
                                    // Unzip archive games, if desired
                                    if (string.Equals(Path.GetExtension(sourceFile), ".7z", StringComparison.OrdinalIgnoreCase)
                                    || string.Equals(Path.GetExtension(sourceFile), ".zip", StringComparison.OrdinalIgnoreCase)
                                    || string.Equals(Path.GetExtension(sourceFile), ".rar", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // For platforms set to extract archives, a .7z, .zip or
                                        // .rar is unpacked straight into the platform folder. The
                                        // game then points at one file listed inside the archive.
                                        SevenZip.Extract(sourceFile, destinationDir);
                                        var files = SevenZip.GetFilePaths(sourceFile).ToArray();
                                        // Prefers the first entry IsMainGameFile accepts.
                                        // Otherwise it takes the first entry in the archive's
                                        // listing.
                                        string newFile = files.FirstOrDefault(IsMainGameFile)
                                            ?? files.FirstOrDefault();

                                        game.ApplicationPath = "Games/" + platformDir + "/" + newFile;
                                        extracted = true;
                                    }
                                }

                                if (!extracted)
                                {
                                    // Non-archive games, and archives on platforms that do not
                                    // extract, are copied under a name trimmed by CoerceValidPath.
                                    string destPath = CoerceValidPath(destinationDir, destName);

                                    // An existing target is left alone, so two games whose files
                                    // share a name end up pointing at one copy.
                                    if (!File.Exists(destPath) && File.Exists(sourceFile))
                                    {
                                        File.Copy(sourceFile, destPath);
                                    }

                                    ProcessBinCueSources(sourceFile, destPath);

                                    // Stored as a forward-slash path relative to the package root,
                                    // using the possibly trimmed destination name.
                                    game.ApplicationPath = $"Games/{platformDir}/{Path.GetFileName(destPath)}";
                                }
                            }

                            // Additional applications get the same treatment as the main game. The
                            // platform settings are looked up again for each one.
                            foreach (ValtaLor.Data.AdditionalApplicationBase additionalApp in game.AdditionalApplications)
                            {
                                bool supportsAdditionalVersions = platformsModel_.GetPlatform(game.Platform)?.AdditionalVersions ?? false;

                                bool dosboxGame = additionalApp.UseDosBox || ValtaLor.Search.LocalDb.GetValidPlatformName(game.Platform, false) == "MS-DOS";

                                // Skips an application unless it is a DOSBox one, a disc entry, or
                                // an emulator version on a platform that allows additional
                                // versions. For example, a non-DOS app with UseEmulator set on a
                                // platform without AdditionalVersions and no Disc is skipped.
                                if (!dosboxGame && (!supportsAdditionalVersions || !additionalApp.UseEmulator) && additionalApp.Disc == null)
                                    continue;

                                // sourceFile and destName are reused here, so after this point
                                // they hold the additional application's paths, not the game's.
                                sourceFile = FileHelper.GetFullPath(additionalApp.ApplicationPath);
                                destName = FileHelper.GetFileNameSafe(sourceFile);

                                if (!dosboxGame)
                                {
                                    // Unzip archive games, if desired
                                    if ( platformsModel_.GetPlatform(game.Platform)?.ExtractArchives ?? false)
                                    {
                                        if (string.Equals(Path.GetExtension(sourceFile), ".7z", StringComparison.OrdinalIgnoreCase)
                                        || string.Equals(Path.GetExtension(sourceFile), ".zip", StringComparison.OrdinalIgnoreCase)
                                        || string.Equals(Path.GetExtension(sourceFile), ".rar", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // Same extraction and entry choice as for the main
                                            // game. continue then moves to the next application
                                            // without the plain copy below.
                                            SevenZip.Extract(sourceFile, destinationDir);
                                            var files = SevenZip.GetFilePaths(sourceFile).ToArray();
                                            string newFile = files.FirstOrDefault(IsMainGameFile)
                                                ?? files.FirstOrDefault();

                                            additionalApp.ApplicationPath = "Games/" + platformDir + "/" + newFile;
                                            continue;
                                        }
                                    }

                                    // Plain copy with the same skip-if-present rule. A .cue also
                                    // brings its .bin along.
                                    string destPath = CoerceValidPath(destinationDir, destName);

                                    if (!File.Exists(destPath) && File.Exists(sourceFile))
                                    {
                                        File.Copy(sourceFile, destPath);
                                    }

                                    ProcessBinCueSources(sourceFile, destPath);

                                    additionalApp.ApplicationPath = $"Games/{platformDir}/{Path.GetFileName(destPath)}";
                                }
                                else if (supportsAdditionalVersions && !string.Equals((FileHelper.GetFullPath(additionalApp.ApplicationPath)), (FileHelper.GetFullPath(game.ApplicationPath)), StringComparison.OrdinalIgnoreCase))
                                {
                                    // A DOSBox application is zipped separately only when
                                    // additional versions are allowed and its full path differs
                                    // from the game's own full path.
                                    string outputZip = Path.Combine(destinationDir, NamingHelper.CoerceValidFileName(game.Title) + ".zip");

                                    if (!string.IsNullOrWhiteSpace(outputZip) && File.Exists(outputZip))
                                    {
                                        // Zips only when a zip named after the title is already
                                        // present, under a new name with a full GUID suffix. The
                                        // application then points at the zip that CreateZip
                                        // returns.
                                        outputZip = Path.Combine(destinationDir, NamingHelper.CoerceValidFileName(game.Title) + "_" + Guid.NewGuid().ToString() + ".zip");
                                        outputZip = Windows.Integrations.DosBoxConversions.CreateZip(game, additionalApp, outputZip, true);

                                        // Need to name it something meaninful and correct so that way when the player opens the conf it can find the executable in the right path
                                        additionalApp.ApplicationPath = "Games/" + platformDir + "/" + Path.GetFileName(outputZip);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any exception for one game shows its title with the error and ends the whole
                    // export. No later game, media or XML is processed.
                    Threading.Invoke(() => MessageBoxManager.ShowError(WizardViewModel.Window, string.Format(System.Globalization.CultureInfo.CurrentCulture, DesktopProperties.Strings.ErrorCopyingGameFiles, game.Title, exc.Message)));
                    return;
                }

                // This is the first of the game's two progress units. The media stage adds the
                // second.
                ProgressValue++;
            }

            // Copy media files
            bool imageCopyFailed = false;
            // Each game is handed to Threading.ForEach for its media. A return inside the lambda
            // only ends that game's handling. The imageCopyFailed flag then carries a failure out
            // to stop the run.
            Threading.ForEach(allGames, game =>
            {
                // A cancel skips the remaining games' media without advancing progress. The check
                // after the loop then ends the run.
                if (cancelled_)
                {
                    return;
                }

                ProgressMessage = string.Format(DesktopProperties.Strings.MessageCopyingImageFiles, game.Title);

                try
                {
                    // Same folder rule as the copy stage, so images sit beside the games of the
                    // same platform.
                    string platformDir = !String.IsNullOrWhiteSpace(game.Platform)? NamingHelper.CoerceValidFileName(game.Platform) : "None";

                    //Box front image
                    string boxImagePath = FileHelper.GetFullPath(game.GetBestBoxFrontImageForExport());
                    if (!string.IsNullOrEmpty(boxImagePath) && File.Exists(boxImagePath))
                    {
                        string boxFileName = FileHelper.GetFileNameSafe(boxImagePath);
                        // The box front is exported only when the media page asks for it. The file
                        // must exist and yield a name.
                        if (mediaModel_.ExportBoxFront && !String.IsNullOrEmpty(boxFileName))
                        {
                            string destDir = Path.Combine(imagesDir, platformDir, "Box - Front - Full");
                            if (!Directory.Exists(destDir))
                                Directory.CreateDirectory(destDir);
                            // The full-size copy goes through CoerceValidPath, is capped at
                            // 2000x2000, and is skipped if already written.
                            string destPath = CoerceValidPath(destDir, boxFileName);

                            if (!File.Exists(destPath))
                            {
                                try
                                {
                                    SaveImage(boxImagePath, destPath, 2000, 2000);
                                }
                                catch (Exception ex)
                                {
                                    // A failed full-size save is logged and ignored. The full-size
                                    // path below is still recorded, using the source file name.
                                    Root.Logging.PublishIgnoredException(ex);
                                }
                            }
                            game.AndroidBoxFrontFullPath = $"Images/{platformDir}/Box - Front - Full/{boxFileName}";

                            // Create resized image
                            destDir = Path.Combine(imagesDir, platformDir, "Box - Front - Thumb");
                            if (!Directory.Exists(destDir))
                                Directory.CreateDirectory(destDir);
                            // The thumbnail path is built with a plain Path.Combine from the
                            // source name, without CoerceValidPath.
                            destPath = Path.Combine(destDir, boxFileName);
                            // Thumbnails are capped at 300x300. Any failure is swallowed, and the
                            // thumbnail path is recorded only when no exception occurred.
                            try
                            {
                                if (!File.Exists(destPath))
                                    SaveImage(boxImagePath, destPath, 300, 300);
                                game.AndroidBoxFrontThumbPath = $"Images/{platformDir}/Box - Front - Thumb/{boxFileName}";
                            }
                            catch
                            {
                            }
                        }
                    }

                    //Clear logo
                    if (mediaModel_.ExportClearLogo)
                    {
                        // The clear logo follows the same full-size and thumbnail pattern as the
                        // box front, in its own "Clear Logo" folders.
                        string clearLogoPath = FileHelper.GetFullPath(game.GetBestClearLogoImageForExport());
                        if (!string.IsNullOrEmpty(clearLogoPath) && File.Exists(clearLogoPath))
                        {
                            string clearLogoFileName = FileHelper.GetFileNameSafe(clearLogoPath);
                            if (!String.IsNullOrEmpty(clearLogoFileName))
                            {
                                string destDir = Path.Combine(imagesDir, platformDir, "Clear Logo - Full");
                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                string destPath = CoerceValidPath(destDir, clearLogoFileName);

                                if (!File.Exists(destPath))
                                {
                                    try
                                    {
                                        SaveImage(clearLogoPath, destPath, 2000, 2000);

                                    }
                                    catch (Exception ex)
                                    {
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                                game.AndroidClearLogoFullPath = $"Images/{platformDir}/Clear Logo - Full/{clearLogoFileName}";

                                // Create resized image
                                destDir = Path.Combine(imagesDir, platformDir, "Clear Logo - Thumb");
                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                destPath = Path.Combine(destDir, clearLogoFileName);
                                try
                                {
                                    if (!File.Exists(destPath))
                                        SaveImage(clearLogoPath, destPath, 300, 300);
                                    game.AndroidClearLogoThumbPath = $"Images/{platformDir}/Clear Logo - Thumb/{clearLogoFileName}";
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    //Background
                    if (mediaModel_.ExportBackground)
                    {
                        // The background follows the same pattern. Its thumbnail goes to
                        // "Background - Thumb".
                        string bgPath = FileHelper.GetFullPath(game.GetBestBackgroundImagePathForExport());
                        if (!string.IsNullOrEmpty(bgPath) && File.Exists(bgPath))
                        {
                            string bgName = FileHelper.GetFileNameSafe(bgPath);
                            if (!String.IsNullOrEmpty(bgName))
                            {
                                string destDir = Path.Combine(imagesDir, platformDir, "Background");
                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                string destPath = CoerceValidPath(destDir, bgName);

                                if (!File.Exists(destPath))
                                {
                                    try
                                    {
                                        SaveImage(bgPath, destPath, 2000, 2000);
                                    }
                                    catch (Exception ex)
                                    {
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                                game.AndroidBackgroundPath = $"Images/{platformDir}/Background/{bgName}";

                                // Create resized image
                                destDir = Path.Combine(imagesDir, platformDir, "Background - Thumb");
                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                destPath = Path.Combine(destDir, bgName);
                                try
                                {
                                    if (!File.Exists(destPath))
                                        SaveImage(bgPath, destPath, 300, 300);
                                    game.AndroidBackgroundThumbPath = $"Images/{platformDir}/Background - Thumb/{bgName}";
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    //Game title screens
                    if (mediaModel_.ExportGameTitleScreenshot)
                    {
                        // The title screenshot follows the same pattern, in the "Screenshot - Game
                        // Title" folders.
                        string screenshotPath = FileHelper.GetFullPath(game.GetBestGameTitleScreenshotImagePathForExport());
                        if (!string.IsNullOrEmpty(screenshotPath) && File.Exists(screenshotPath))
                        {
                            string screenshotFileName = FileHelper.GetFileNameSafe(screenshotPath);
                            if (!String.IsNullOrEmpty(screenshotFileName))
                            {
                                string destDir = Path.Combine(imagesDir, platformDir, "Screenshot - Game Title");
                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                string destPath = CoerceValidPath(destDir, screenshotFileName);

                                if (!File.Exists(destPath))
                                {
                                    try
                                    {
                                        SaveImage(screenshotPath, destPath, 2000, 2000);
                                    }
                                    catch (Exception ex)
                                    {
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                                game.AndroidGameTitleScreenshotPath = $"Images/{platformDir}/Screenshot - Game Title/{screenshotFileName}";

                                // Create resized image
                                destDir = Path.Combine(imagesDir, platformDir, "Screenshot - Game Title - Thumb");
                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                destPath = Path.Combine(destDir, screenshotFileName);
                                try
                                {
                                    if (!File.Exists(destPath))
                                        SaveImage(screenshotPath, destPath, 300, 300);
                                    game.AndroidGameTitleScreenshotThumbPath = $"Images/{platformDir}/Screenshot - Game Title - Thumb/{screenshotFileName}";
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    // gameplay screenshots
                    if (mediaModel_.ExportGameplayScreenshot)
                    {
                        // The gameplay screenshot follows the same pattern, in the "Screenshot -
                        // Gameplay" folders.
                        string screenshotPath = FileHelper.GetFullPath(game.GetBestGameplayScreenshotImagePathForExport());
                        if (!string.IsNullOrEmpty(screenshotPath) && File.Exists(screenshotPath))
                        {
                            string screenshotFileName = FileHelper.GetFileNameSafe(screenshotPath);
                            if (!String.IsNullOrEmpty(screenshotFileName))
                            {
                                // Full Image
                                string destDir = Path.Combine(imagesDir, platformDir, "Screenshot - Gameplay");
                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                string destPath = CoerceValidPath(destDir, screenshotFileName);

                                if (!File.Exists(destPath))
                                {
                                    try
                                    {
                                        SaveImage(screenshotPath, destPath, 2000, 2000);
                                    }
                                    catch (Exception ex)
                                    {
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                                game.AndroidGameplayScreenshotPath = $"Images/{platformDir}/Screenshot - Gameplay/{screenshotFileName}";

                                // Create resized image
                                destDir = Path.Combine(imagesDir, platformDir, "Screenshot - Gameplay - Thumb");
                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                destPath = Path.Combine(destDir, screenshotFileName);
                                try
                                {
                                    if (!File.Exists(destPath))
                                        SaveImage(screenshotPath, destPath, 300, 300);
                                    game.AndroidGameplayScreenshotThumbPath = $"Images/{platformDir}/Screenshot - Gameplay - Thumb/{screenshotFileName}";
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    //gameplay video (VideoSnap)
                    if (mediaModel_.ExportGameplayVideo)
                    {
                        // Only the VideoSnap video is exported. It is copied unchanged into
                        // Videos/<platform>, with no thumbnail.
                        string videoPath = FileHelper.GetFullPath(game.GetVideoPath(Plugins.Data.VideoTypes.VideoSnap));
                        if (!string.IsNullOrEmpty(videoPath) && File.Exists(videoPath))
                        {
                            string videoFileName = FileHelper.GetFileNameSafe(videoPath);
                            if (!String.IsNullOrEmpty(videoFileName))
                            {
                                string destDir = Path.Combine(videosDir, platformDir);
                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                string destPath = CoerceValidPath(destDir, videoFileName);
                                if (!File.Exists(destPath))
                                {
                                    try
                                    {
                                        // Overwrite is passed, but the File.Exists check just
                                        // above already skips existing targets. A copy failure is
                                        // logged, and the video path is still recorded.
                                        File.Copy(videoPath, destPath, true);
                                    }
                                    catch (Exception ex)
                                    {
                                        Root.Logging.PublishIgnoredException(ex);
                                    }
                                }
                                game.AndroidVideoPath = $"Videos/{platformDir}/{videoFileName}";
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any other exception for a game shows its title and sets the flag. That game
                    // gets no progress unit.
                    Threading.Invoke(() => MessageBoxManager.ShowError(WizardViewModel.Window, string.Format(System.Globalization.CultureInfo.CurrentCulture, DesktopProperties.Strings.ErrorCopyingImageFiles, game.Title, exc.Message)));
                    imageCopyFailed = true;
                    return;
                }
                // This is the game's second progress unit, which brings the bar to its maximum
                // once every game is done.
                ProgressValue++;
            });

            // A failure for any game stops the run here, before any XML is written.
            if (imageCopyFailed)
            {
                return;
            }

            // Create the XML
            if (cancelled_)
            {
                return;
            }

            // Writes one XML per distinct platform name, compared case-insensitively. Each file
            // contains only the games whose Platform matches it, with the rewritten paths.
            foreach (string currentPlatform in allGames.Select(
                g => g.Platform).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    ProgressMessage = String.Format(System.Globalization.CultureInfo.CurrentCulture, DesktopProperties.Strings.MessageBuildingGamesXml, currentPlatform);
                    // The lazy Where query below closes over this local, and it runs when
                    // CreateCustomGamesXml enumerates it.
                    string currentPlatformCopy = currentPlatform;
                    var platformGames = allGames.Where(g => String.Equals(g.Platform, currentPlatformCopy, StringComparison.OrdinalIgnoreCase));
                    // Each XML is written into the Data/Platforms folder created at the start.
                    DataManager.CreateCustomGamesXml(currentPlatform, Path.Combine(packageDir, "Data", "Platforms"), platformGames);
                }
                catch (Exception exc)
                {
                    // A failure for any platform shows the error and ends the run. XML files
                    // already written stay on disk.
                    Threading.Invoke(() => MessageBoxManager.ShowError(WizardViewModel.Window, String.Format(System.Globalization.CultureInfo.CurrentCulture, DesktopProperties.Strings.ErrorBuildingGamesXml, exc.Message)));
                    return;
                }

                // Cancellation is checked after each platform's XML.
                if (cancelled_)
                {
                    return;
                }
            }

            // Get the total number of bytes.
            if (cancelled_)
            {
                return;
            }

            // Walks every file in the finished package, subfolders included, and sums the sizes
            // into TotalBytes.
            string[] allFiles = Directory.GetFiles(packageDir, "*.*", SearchOption.AllDirectories);
            TotalBytes = allFiles.Sum(file => new FileInfo(file).Length);

            // Only reached when no stage failed and nothing was cancelled. This is the page's only
            // way forward, since Next stays disabled.
            WizardViewModel.NextPage();
        }
    }
}
