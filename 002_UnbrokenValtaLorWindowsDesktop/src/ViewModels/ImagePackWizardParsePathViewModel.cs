/*
 * Turns the image pack path chosen on the platform-select page into a list of ImagePackRecord
 * entries, then moves the wizard on. Each activation takes one of three routes. If the path
 * matches the previous run, the index is rebuilt from the folders kept in the fields. An empty
 * path gives an empty list. Any other path is handed to Threading.PriorityQueue. That work
 * extracts archives, scales every file into a fresh temp folder, builds the index and sends
 * NextPage through Threading.Invoke. Cancelling only stops that last page advance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.Records;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ImagePackWizardParsePathViewModel
        : WizardPageViewModelBase
    {
        /// <summary>
        /// Set by OnCancelled and never cleared here; checked only before the page advance after a
        /// directory scan.
        /// </summary>
        private bool m_Cancelled;
        private int m_ProgressMax;
        private int m_ProgressValue;
        /// <summary>
        /// Assigned when the queued work runs, not when activation starts; a later activation with
        /// an equal path reuses m_RootPath and m_TempPath.
        /// </summary>
        private string m_LastFilePath;
        /// <summary>
        /// Folder the index is read from: the chosen path, or the extraction folder when the path
        /// is an archive.
        /// </summary>
        private string m_RootPath;
        /// <summary>
        /// A new GUID-named folder under the temp folder for each parse; it holds the scaled copies
        /// in the same tree layout as the source.
        /// </summary>
        private string m_TempPath;
        private List<ImagePackRecord> m_Images;
        internal List<ImagePackRecord> Images
        {
            get
            {
                return m_Images;
            }
            set
            {
                m_Images = value;
            }
        }
        public string PageContent => Strings.MessagePleaseWaitParsingImagePack;
        public ImagePackWizardParsePathViewModel()
        {
            Title = Strings.LabelParsingImagePack;
            BackButtonEnabled = false;
            ShowBackButton = false;
            NextButtonEnabled = false;
            ShowNextButton = false;
            ProgressValue = 0;
            ProgressMax = 1;
        }
        public int ProgressMax
        {
            get => m_ProgressMax;
            set
            {
                m_ProgressMax = value;
                NotifyOfPropertyChange(() => ProgressMax);
            }
        }
        public int ProgressValue
        {
            get => m_ProgressValue;
            set
            {
                m_ProgressValue = value;
                NotifyOfPropertyChange(() => ProgressValue);
            }
        }
        public override void OnActivated()
        {
            ProgressValue = 0;
            var platformSelect = WizardViewModel?.GetPage<ImagePackWizardPlatformSelectViewModel>();
            var path = platformSelect?.Path;
            // string.Equals is ordinal and case-sensitive, so the same pack typed with different
            // casing is scaled again.
            if (!String.IsNullOrWhiteSpace(m_LastFilePath)
                && m_LastFilePath.Equals(path))
            {
                // the same pack again, matched to the platform and image type chosen now, before the preview reads it
                Images = new List<ImagePackRecord>();
                Images.AddRange(
                    ImagePackRecord.CreateIndex(
                        m_RootPath,
                        m_TempPath,
                        platformSelect?.Platform,
                        platformSelect?.ImageType
                    )
                );
                WizardViewModel?.NextPage();
                return;
            }
            // A blank or whitespace path skips all file work and advances with an empty list.
            if (String.IsNullOrWhiteSpace(path))
            {
                Images = new List<ImagePackRecord>();
                WizardViewModel?.NextPage();
                return;
            }
            Threading.PriorityQueue(() =>
            {
                m_LastFilePath = path;
                m_RootPath = path;
                m_TempPath = Path.Combine(
                    Paths.GetTempFolderPath(),
                    Guid.NewGuid().ToString()
                );
                // The extension test ignores case, so "Pack.ZIP" is extracted, while a file such
                // as "pack.rar" fails the Directory.Exists test below and yields an empty list.
                if (File.Exists(path)
                    && (path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".7z", StringComparison.OrdinalIgnoreCase)))
                {
                    var tempPath = Paths.GetTempFilePath();
                    SevenZip.Extract(
                        path,
                        tempPath
                    );
                    // From here on the extracted folder stands in for the archive, both for the
                    // scan and for the index.
                    path = tempPath;
                    m_RootPath = path;
                }
                if (Directory.Exists(path))
                {
                    var files = Directory.GetFiles(
                        path,
                        "*.*",
                        SearchOption.AllDirectories);
                    // Counts every file in all subfolders, whatever its extension, so non-image
                    // files also take a progress step.
                    ProgressMax = files.Length;
                    ProgressValue = 0;
                    Threading.ForEach(files, (file) =>
                    {
                        // Incremented before the load attempt, so files that fail still move the
                        // progress bar.
                        ++ProgressValue;
                        try
                        {
                            // Any file that cannot be opened or decoded as a bitmap throws and is
                            // swallowed below, so it gets no scaled copy.
                            using (var stream = File.OpenRead(file))
                            using (var source = new System.Drawing.Bitmap(stream))
                            using (var image = ImageProcessor
                                .ScaleImage(
                                    source,
                                    300,
                                    300,
                                    true,
                                    false
                                ))
                            if (image != null)
                            {
                                // Copy to temp path
                                var filePath = file.Replace(
                                    path,
                                    m_TempPath
                                );
                                // The target path swaps the source root for m_TempPath, so
                                // root\a\b.png becomes temp\a\b.png. The folder is created first
                                // because Save needs it to exist.
                                Directory.CreateDirectory(
                                    Path.GetDirectoryName(filePath)
                                );
                                image.Save(filePath);
                            }
                        }
                        catch
                        {
                        }
                    });
                    // Built from the source root and the scaled copies, using the platform and
                    // image type selected at activation.
                    Images = new List<ImagePackRecord>();
                    Images.AddRange(
                        ImagePackRecord.CreateIndex(
                            path,
                            m_TempPath,
                            platformSelect?.Platform,
                            platformSelect?.ImageType
                        )
                    );
                    // When cancelled, Images is still replaced; only the move to the next page is
                    // skipped.
                    if (!m_Cancelled)
                    {
                        Threading.Invoke(() =>
                        {
                            WizardViewModel?.NextPage();
                        }, DispatcherPriority.Input);
                    }
                }
                else
                {
                    // Reached when the path is neither an archive nor a directory.
                    Images = new List<ImagePackRecord>();
                    Threading.Invoke(() =>
                    {
                        WizardViewModel?.NextPage();
                    }, DispatcherPriority.Input);
                }
            });
        }
        /// <summary>
        /// Only sets the flag; queued work keeps running to the end.
        /// </summary>
        public override void OnCancelled()
        {
            m_Cancelled = true;
        }
        public override void OnDeactivated()
        {
        }
        /// <summary>
        /// The page takes no input, so it is always valid.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
