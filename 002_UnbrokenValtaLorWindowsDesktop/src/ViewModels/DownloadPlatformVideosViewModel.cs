/*
 * Lets the user choose a theme video for each platform, platform category and playlist, and hands
 * the chosen download links back to whoever opened the dialog window. The first time the view is
 * attached, a background load reads the list of available videos from the local database. It
 * builds one Record per item with its candidate videos, may add results from the EmuMovies
 * wrapper, and then re-sorts the records on the dispatcher. The user ticks records, can apply a
 * priority that picks a matching video in every enabled record, and can preview a video.
 * DownloadVideos gathers the ticked records into three name-to-URL dictionaries by type and closes
 * the window with a true result, while Cancel closes it with false. The cancelled, closed and
 * disposed flags are checked throughout the load, so it stops early once the window is gone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class DownloadPlatformVideosViewModel : ViewModelBase
    {
        /// <summary>
        /// Makes sure data is loaded only once, even if the view is attached more than once.
        /// </summary>
        private bool _Loaded;
        /// <summary>
        /// Set by Cancel and read by the background loop in LoadData, so the loop stops between
        /// steps once the user cancels.
        /// </summary>
        private bool _Cancelled;
        /// <summary>
        /// Set by the window's Closed handler; like _Cancelled, it makes LoadData and LoadDataAsync
        /// stop doing work.
        /// </summary>
        private bool _Closed;
        private bool _ControlsEnabled;
        private KeyValuePair<string, string> _SelectedPriority;
        /// <summary>
        /// Created in the constructor and disposed by LoadDataAsync as soon as loading ends,
        /// whether it succeeded or failed.
        /// </summary>
        private WaitCursor _WaitCursor;
        /// <summary>
        /// Each pair holds a match key and the text shown to the user; entry 0 has an empty key and
        /// serves as the "select to prioritize" prompt.
        /// </summary>
        private readonly BindableCollection<KeyValuePair<string, string>> _Priorities;
        private readonly BindableCollection<Record> _Records;

        public string CancelLabel => Properties.Strings.LabelCancel;

        /// <summary>
        /// Stays false until a load succeeds, so the controls stay disabled while records are still
        /// being built.
        /// </summary>
        public bool ControlsEnabled
        {
            get { return _ControlsEnabled; }
            set
            {
                _ControlsEnabled = value;
                NotifyOfPropertyChange(() => ControlsEnabled);
            }
        }

        public string DownloadLabel => Properties.Strings.LabelDownload;

        public string OkLabel => Properties.Strings.LabelOk;

        public string PlatformCategoryPlaylistLabel => Properties.Strings.LabelPlatformCategoryPlaylist;

        public IReadOnlyDictionary<string, string> PlatformResults { get; private set; }

        public IReadOnlyDictionary<string, string> PlatformCategoryResults { get; private set; }

        public IReadOnlyDictionary<string, string> PlaylistResults { get; private set; }

        public string PreviewLabel => Properties.Strings.LabelPreview;

        public BindableCollection<KeyValuePair<string, string>> Priorities => _Priorities;

        public BindableCollection<Record> Records => _Records;

        public string SelectAllLabel => Properties.Strings.LabelSelectAll;

        public string SelectNoneLabel => Properties.Strings.LabelSelectNone;

        /// <summary>
        /// Choosing a priority picks the first video whose display text fits it in every enabled
        /// record. Records with no match keep their current selection. An empty or whitespace key,
        /// as in the prompt entry, is stored but leaves all records untouched.
        /// </summary>
        public KeyValuePair<string, string> SelectedPriority
        {
            get { return _SelectedPriority; }
            set
            {
                _SelectedPriority = value;
                if (string.IsNullOrWhiteSpace(_SelectedPriority.Key))
                {
                    return;
                }
                // Disabled records have no real video (see Record.Enabled), so they are skipped.
                foreach (var record in Records.Where(rec => rec.Enabled))
                {
                    foreach (var entry in record.Videos)
                    {
                        // Skips entries with no display text; without this, StartsWith would be
                        // called on a null value.
                        if (string.IsNullOrWhiteSpace(entry.Value))
                        {
                            continue;
                        }
                        // A plain prefix match on the display text, for example key "Colorful 4K"
                        // matches a file named "Colorful 4K by ...".
                        if (entry.Value.StartsWith(_SelectedPriority.Key))
                        {
                            record.SelectedVideo = entry;
                            break;
                        }
                        // EmuMovies entries are shown as "EmuMovies - " followed by a search
                        // parameter, so a prefix test on the key would never match them. Instead,
                        // an EmuMovies priority matches any EmuMovies entry that contains its key,
                        // for example key "Unified" matches "EmuMovies - Unified".
                        if (_SelectedPriority.Value.StartsWith("EmuMovies") 
                            && entry.Value.StartsWith("EmuMovies") 
                            && entry.Value.Contains(_SelectedPriority.Key))
                        {
                            record.SelectedVideo = entry;
                            break;    
                        }
                    }
                }
            }
        }

        public string VideoLabel => Properties.Strings.LabelVideo;

        public string WindowTitle => Properties.Strings.LabelDownloadPlatformPlaylistThemeVideos;

        public DownloadPlatformVideosViewModel()
        {
            PlatformResults = new Dictionary<string, string>();
            PlatformCategoryResults = new Dictionary<string, string>();
            PlaylistResults = new Dictionary<string, string>();
            _Records = new BindableCollection<Record>();
            _WaitCursor = new WaitCursor();
            _Priorities = new BindableCollection<KeyValuePair<string, string>>();
            // The empty key marks the prompt entry; the SelectedPriority setter does nothing for
            // it.
            _Priorities.Add(new KeyValuePair<string, string>(string.Empty, Properties.Strings.LabelSelectToPrioritize));
            // ReSharper disable StringLiteralTypo
            _Priorities.Add(new KeyValuePair<string, string>("Big Box Cinematix", "Big Box Cinematix (16x9) (HD)"));
            _Priorities.Add(new KeyValuePair<string, string>("PixelWanderer Cinematic", "PixelWanderer Cinematic (16x9) (HD)"));
            _Priorities.Add(new KeyValuePair<string, string>("Unified", "EmuMovies Unified (16x9) (HD)"));
            _Priorities.Add(new KeyValuePair<string, string>("Parallax", "EmuMovies Parallax (16x9) (HD)"));
            _Priorities.Add(new KeyValuePair<string, string>("EM Default", "EmuMovies Default (4x3)"));
            _Priorities.Add(new KeyValuePair<string, string>("Maker42 Cinematic -", "Maker42 Cinematic (16x9) (HD)"));
            _Priorities.Add(new KeyValuePair<string, string>("Maker42 Cinematic 4K", "Maker42 Cinematic 4K (16x9) (4K)"));
            _Priorities.Add(new KeyValuePair<string, string>("Colorful 4K", "Colorful 4K by Northwind"));
            _Priorities.Add(new KeyValuePair<string, string>("Colorful HD", "Colorful HD by Northwind"));
            _Priorities.Add(new KeyValuePair<string, string>("Northwind's Nostalgia 4x3", "Northwind's Nostalgia (4x3) (HD)"));
            _Priorities.Add(new KeyValuePair<string, string>("Northwind's Nostalgia 16x9", "Northwind's Nostalgia (16x9) (HD)"));
            // ReSharper restore StringLiteralTypo
            _Priorities.Add(new KeyValuePair<string, string>("BrightSpark Cinematics 1080p", "BrightSpark Cinématics (16x9) (1080p)"));
            _Priorities.Add(new KeyValuePair<string, string>("BrightSpark Cinematics 720p", "BrightSpark Cinématics (16x9) (720p)"));
            _Priorities.Add(new KeyValuePair<string, string>("KEY-COMBO Theme Videos", "KEY-COMBO Theme Videos (16x9) (1080p)"));
            _Priorities.Add(new KeyValuePair<string, string>("Fieldmouse Cinematic", "Fieldmouse Cinematic (16x9) (1080p)"));
            _Priorities.Add(new KeyValuePair<string, string>("ab123cd Cinematic", "ab123cd Cinematic (16x9) (1080p)"));
            // Starts on the prompt entry by setting the field directly, so no records are
            // re-selected at startup.
            _SelectedPriority = _Priorities[0];
        }

        /// <summary>
        /// Hooks the window's Closed event and queues LoadDataAsync. The _Loaded guard keeps a
        /// second attach from subscribing again or starting a second load.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            if (_Loaded)
            {
                return;
            }
            _Loaded = true;

            if (view is Window window)
            {
                window.Closed += WindowOnClosed;
            }

            Threading.PriorityQueue(LoadDataAsync);
        }

        public void Cancel()
        {
            // Set before closing so the background load, which checks this flag, stops adding
            // records.
            _Cancelled = true;

            if (View is Window window)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        /// <summary>
        /// Only records whose Download is true are collected, and that can only be true for enabled
        /// records. Each result maps a record name to the key of its selected video, which is the
        /// download URL. Dictionary.Add throws if two records of the same type share a name.
        /// </summary>
        public void DownloadVideos()
        {
            var platformDownloads = new Dictionary<string, string>();
            var platformCategoryDownloads = new Dictionary<string, string>();
            var playlistDownloads = new Dictionary<string, string>();
            foreach (var record in Records)
            {
                if (!record.Download)
                {
                    continue;
                }
                switch (record.DownloadType)
                {
                    case VideoDownloadType.Platform:
                        platformDownloads.Add(record.Name, record.SelectedVideo.Key);
                        break;
                    case VideoDownloadType.PlatformCategory:
                        platformCategoryDownloads.Add(record.Name, record.SelectedVideo.Key);
                        break;
                    case VideoDownloadType.Playlist:
                        playlistDownloads.Add(record.Name, record.SelectedVideo.Key);
                        break;
                }
            }
            // The result properties are replaced only here, so a cancelled dialog leaves the empty
            // dictionaries set in the constructor.
            PlatformResults = platformDownloads;
            PlatformCategoryResults = platformCategoryDownloads;
            PlaylistResults = playlistDownloads;
            if (View is Window window)
            {
                window.DialogResult = true;
                window.Close();
            }
        }

        /// <summary>
        /// Runs off the UI thread through LoadDataAsync. It returns false only when the local
        /// database gives no video list. Otherwise it adds one Record per platform, playlist and
        /// platform category that it can resolve, and it stops early, still returning true, when
        /// cancelled, closed or disposed.
        /// </summary>
        private bool LoadData()
        {
            var id = Root.Graphing.Id.ToString();
            // get available videos
            var platformVideos = LocalDb.GetPlatformVideos(id, out var platformVideosVersion);
            if (platformVideos == null)
            {
                return false;
            }
            // Builds one list of names tagged with their type: platforms first, then playlists by
            // name, then categories by nested name.
            var distinctPlatforms = Root.DataManager.GetAllPlatforms(true)
                .Select(p => new KeyValuePair<string, VideoDownloadType>(p, VideoDownloadType.Platform)).ToList();
            distinctPlatforms.AddRange(Root.DataManager.GetAllPlaylistNames()
                .Select(p => new KeyValuePair<string, VideoDownloadType>(p, VideoDownloadType.Playlist)));
            distinctPlatforms.AddRange(Root.DataManager.PlatformCategories.Values
                .Select(p => new KeyValuePair<string, VideoDownloadType>(p.NestedName, VideoDownloadType.PlatformCategory)));
            foreach (var platformKvp in distinctPlatforms)
            {
                if (_Cancelled || _Closed || disposed)
                {
                    break;
                }
                var platformName = platformKvp.Key;
                var type = platformKvp.Value;
                PlatformBase platform = null;
                Playlist playlist = null;
                PlatformCategory platformCategory = null;
                if (type == VideoDownloadType.Platform)
                {
                    if (!Root.DataManager.Platforms.TryGetValue(platformName, out platform))
                    {
                        continue;
                    }
                }
                else if (type == VideoDownloadType.Playlist)
                {
                    // Playlists are looked up by display name, but their nested name is what is
                    // used from here on for matching videos.
                    playlist = Root.DataManager.Playlists.Values.FirstOrDefault(p => p.Name == platformName);
                    if (playlist != null)
                    {
                        platformName = playlist.NestedName;
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (type == VideoDownloadType.PlatformCategory)
                {
                    platformCategory = Root.DataManager.PlatformCategories.Values.FirstOrDefault(p => p.NestedName == platformName);
                    if (platformCategory != null)
                    {
                        platformName = platformCategory.NestedName;
                    }
                    else
                    {
                        continue;
                    }
                }
                if (_Cancelled || _Closed || disposed)
                {
                    break;
                }
                // get scraped name of platform
                string scrapedName;
                // Finds the platform in the local database by ScrapeAs, or by its own name if
                // ScrapeAs is empty, and uses the stored name. It falls back to the platform's own
                // name when nothing is found, so scrapedName is never empty for a platform.
                if ((type == VideoDownloadType.Platform) && (platform != null))
                {
                    scrapedName = LocalDb.GetPlatform(string.IsNullOrEmpty(platform.ScrapeAs) ? platform.Name : platform.ScrapeAs)?.Name;
                    if (string.IsNullOrEmpty(scrapedName))
                    {
                        scrapedName = platform.Name;
                    }
                }
                else if (type == VideoDownloadType.Playlist)
                {
                    scrapedName = LocalDb.GetPlatform(platformName)?.Name;
                    if (string.IsNullOrEmpty(scrapedName))
                    {
                        scrapedName = platformName;
                    }
                }
                else
                {
                    // Categories are not looked up; their nested name is used as is.
                    scrapedName = platformName;
                }
                if (_Cancelled || _Closed || disposed)
                {
                    break;
                }
                // create record
                Record record;
                // A record starts ticked only when GetPlatformVideoPath(false, true) returns null
                // for its item; any non-null result leaves it unticked.
                if ((type == VideoDownloadType.Platform) && (platform != null))
                {
                    record = new Record(platformName, VideoDownloadType.Platform)
                    {
                        Download = ((Platform)platform).GetPlatformVideoPath(false, true) == null
                    };
                }
                else if (platformCategory != null)
                {
                    record = new Record(platformName, VideoDownloadType.PlatformCategory)
                    {
                        Download = platformCategory.GetPlatformVideoPath(false, true) == null
                    };
                }
                else if (playlist != null)
                {
                    record = new Record(platformName, VideoDownloadType.Playlist)
                    {
                        Download = playlist.GetPlatformVideoPath(false, true) == null
                    };
                }
                else
                {
                    continue;
                }
                var videos = new List<KeyValuePair<string, string>>();
                // The video list is keyed with '-' in place of '/', so a name such as "A/B" is
                // looked up as "A-B". This changed name is also used in the URL and in the
                // EmuMovies query.
                platformName = platformName.Replace('/', '-');
                // Videos listed under the record's own name are used first; the scraped name is
                // tried only when that name has no entry.
                if (platformVideos.ContainsKey(platformName))
                {
                    // Sorts the stored list in place, then walks it from the end. The order does
                    // not survive, because all videos are sorted again by display text before they
                    // are added to the record.
                    platformVideos[platformName].Sort();
                    for (var i = platformVideos[platformName].Count - 1; i >= 0; i--)
                    {
                        // Files whose name contains "Category" belong only to category records,
                        // and all other files belong only to platform and playlist records.
                        if ((platformVideos[platformName][i].Contains("Category") && (type != VideoDownloadType.PlatformCategory))
                            || (!platformVideos[platformName][i].Contains("Category") && (type == VideoDownloadType.PlatformCategory)))
                        {
                            continue;
                        }
                        // Key: a download URL carrying the id and the URL-encoded "name\file".
                        // Value: the file name without its extension, which is the text shown and
                        // the text that priorities match against.
                        var video = platformVideos[platformName][i];
                        videos.Add(new KeyValuePair<string, string>("https://www.videos.example/Handlers/PlatformVideosDownload.ashx?t=" +
                                               id + "&p=" + HttpUtility.UrlEncode(platformName + @"\" + video), Path.GetFileNameWithoutExtension(video)));
                    }
                }
                else if (scrapedName != null)
                {
                    if (platformVideos.ContainsKey(scrapedName))
                    {
                        platformVideos[scrapedName].Sort();
                        for (var i = platformVideos[scrapedName].Count - 1; i >= 0; i--)
                        {
                            if ((platformVideos[scrapedName][i].Contains("Category") &&
                                 (type != VideoDownloadType.PlatformCategory))
                                || (!platformVideos[scrapedName][i].Contains("Category") &&
                                    (type == VideoDownloadType.PlatformCategory)))
                            {
                                continue;
                            }
                            var video = platformVideos[scrapedName][i];
                            videos.Add(new KeyValuePair<string, string>("https://www.videos.example/Handlers/PlatformVideosDownload.ashx?t=" +
                                         id + "&p=" + HttpUtility.UrlEncode(scrapedName + @"\" + video), Path.GetFileNameWithoutExtension(video)));
                        }
                    }
                }
                // add EM videos
                if (type != VideoDownloadType.PlatformCategory)
                {
                    if (!string.IsNullOrWhiteSpace(Root.DataManager.Settings.EmuMoviesUserId) &&
                        !string.IsNullOrWhiteSpace(Root.DataManager.Settings.EmuMoviesPassword))
                    {
                        var username = Root.DataManager.Settings.EmuMoviesUserId;
                        var password = Rijndael.Decrypt(Root.DataManager.Settings.EmuMoviesPassword, Root.DataManager.Settings.Id,
                            Root.DataManager.Settings.Id);
                        EmuMoviesWrapper.EmuMoviesError error = default;
                        string errorMessage = null;
                        var results = EmuMoviesWrapper.GetPlatformVideos(username, password, platformName, ref error,
                            ref errorMessage);
                        // On any error other than OK the results are ignored and the record keeps
                        // only the local videos.
                        if (error == EmuMoviesWrapper.EmuMoviesError.OK)
                        {
                            foreach (var result in results)
                            {
                                videos.Add(new KeyValuePair<string, string>(result.DownloadUrl, "EmuMovies - " + result.SearchParameter));
                            }
                        }
                    }
                }
                record.Videos.Clear();
                // An empty list gets one placeholder with an empty key. Enabled counts only
                // non-empty keys, so such a record ends up disabled and can never be ticked.
                if (videos.Count <= 0)
                {
                    record.Videos.Add(new KeyValuePair<string, string>(string.Empty, Properties.Strings.LabelNotYetAvailable));
                }
                else
                {
                    // Sorts case-insensitively by display text, so local and EmuMovies entries are
                    // interleaved alphabetically.
                    videos.Sort((value1, value2) => string.Compare(value1.Value, value2.Value, StringComparison.OrdinalIgnoreCase));
                    record.Videos.AddRange(videos);
                }
                Records.Add(record);
            }
            return true;
        }

        public void SelectAll()
        {
            foreach (var record in Records)
            {
                record.Download = true;
            }
        }

        public void SelectNone()
        {
            foreach (var record in Records)
            {
                record.Download = false;
            }
        }

        private void WindowOnClosed(object sender, EventArgs args)
        {
            _Closed = true;
        }

        /// <summary>
        /// Queued by AttachView. It disposes the wait cursor on every path, then does nothing
        /// further if the dialog has already gone away. Otherwise it switches to the UI thread at
        /// Input priority to either show the records or report the failure.
        /// </summary>
        private void LoadDataAsync()
        {
            var successful = LoadData();
            _WaitCursor?.Dispose();
            _WaitCursor = null;
            if (_Cancelled || _Closed || disposed)
            {
                return;
            }
            Threading.Invoke(() =>
            {
                if (successful)
                {
                    ControlsEnabled = true;
                    // ReSharper disable once CollectionNeverUpdated.Local
                    var sortedVideos = Records.OrderBy(rec => (!rec.Enabled)).ThenBy(rec => rec.DownloadType)
                        .ThenBy(rec => rec.Name).ToList();
                    Records.Clear();
                    Records.AddRange(sortedVideos);
                }
                else if (View is Window view)
                {
                    MessageBoxManager.ShowError(view, Properties.Strings.ErrorUnableToConnectVideos);
                    view.Close();
                }
                else
                {
                    MessageBoxManager.ShowError(Properties.Strings.ErrorUnableToConnectVideos);
                }
            }, DispatcherPriority.Input);
        }

        /// <summary>
        /// One selectable row: a named platform, category or playlist together with its candidate
        /// videos. Each video pair holds a download URL or empty key, plus the text shown for it.
        /// </summary>
        public class Record : PropertyChangedBase
        {
            private bool _Download;
            private KeyValuePair<string, string> _SelectedVideo;
            private readonly VideoDownloadType _Type;
            private readonly string _Name;
            private readonly BindableCollection<KeyValuePair<string, string>> _Videos;

            public bool Download
            {
                // Also requires Enabled, so SelectAll cannot tick a record that has no
                // downloadable video.
                get { return _Download && Enabled; }
                set
                {
                    _Download = value;
                    NotifyOfPropertyChange(() => Download);
                }
            }

            /// <summary>
            /// True when at least one video has a non-blank key; the "not yet available"
            /// placeholder alone leaves it false.
            /// </summary>
            public bool Enabled => Videos.Count(vid => !string.IsNullOrWhiteSpace(vid.Key)) > 0;

            public VideoDownloadType DownloadType => _Type;

            public string Name => _Name;

            /// <summary>
            /// A new command is built on each read; it always calls Preview on this record.
            /// </summary>
            public ICommand PreviewCommand => new ActionCommand(Preview);

            public KeyValuePair<string, string> SelectedVideo
            {
                // If nothing with a key has been chosen, this falls back to the first video and
                // stores it. When there are no videos at all, it returns a fresh placeholder pair
                // without storing it.
                get
                {
                    if (!string.IsNullOrWhiteSpace(_SelectedVideo.Key))
                    {
                        return _SelectedVideo;
                    }
                    if (Videos.Count > 0)
                    {
                        _SelectedVideo = Videos[0];
                        return _SelectedVideo;
                    }
                    return new KeyValuePair<string, string>(string.Empty, Properties.Strings.LabelNotYetAvailable);
                }
                set
                {
                    _SelectedVideo = value;
                    NotifyOfPropertyChange(() => SelectedVideo);
                }
            }

            public BindableCollection<KeyValuePair<string, string>> Videos => _Videos;

            public Record(string name, VideoDownloadType type)
            {
                // A null name becomes empty, so sorting by Name and using it as a dictionary key
                // never meet null.
                _Name = name ?? string.Empty;
                _Type = type;
                _Videos = new BindableCollection<KeyValuePair<string, string>>();
            }

            /// <summary>
            /// Opens the player bundled under ThirdParty in the root folder, with its own config
            /// file and fixed options, passing the selected video's URL as the last argument. It
            /// reads the stored field, so it does nothing until a video with a key has been
            /// selected or read through SelectedVideo.
            /// </summary>
            private void Preview()
            {
                if (string.IsNullOrWhiteSpace(_SelectedVideo.Key))
                {
                    return;
                }
                var startInfo = new ProcessStartInfo(Path.Combine(NamingHelper.RootFolder, "ThirdParty", "VLC", "x64", "vlc.exe"));
                startInfo.ArgumentList.Add("--config=" + Path.Combine(NamingHelper.RootFolder, "ThirdParty", "VLC", "vlc.cfg"));
                foreach (var argument in new[] { "--dummy-quiet", "--no-video-title", "--no-sub-autodetect-file", "--postproc-q=0", "--no-qt-updates-notif", "--no-qt-privacy-ask", "--aout=directsound" })
                {
                    startInfo.ArgumentList.Add(argument);
                }
                startInfo.ArgumentList.Add(_SelectedVideo.Key);
                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// The order of the members sets the group order of records after loading, because
        /// LoadDataAsync sorts by this value.
        /// </summary>
        public enum VideoDownloadType
        {
            Platform,
            PlatformCategory,
            Playlist
        }
    }
}
