namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Data;

/// <summary>
/// The add/edit game dialog's media download: lists the media the games database (by the game's database id) and
/// EmuMovies (by platform, title and file) have for the game, types the game has no file of yet ticked, and
/// downloads the ticked ones into the game's media folders. The images downloaded and the other files
/// (videos, manuals, music) are handed back for the dialog's pages.
/// </summary>
public class DownloadImagesViewModel : ViewModelBase
{
    private readonly Game m_Target;
    private readonly string m_Region;
    private string m_Status;

    public DownloadImagesViewModel(Game game, IEnumerable<string> existingImageTypes, string title, string platform, string applicationPath,
        string region, IEnumerable<string> existingVideoTypes, int? databaseId)
    {
        // Paths follow what the dialog shows now (a new game has no saved title or platform yet).
        m_Target = new Game { Id = game?.Id, Title = title ?? game?.Title, Platform = platform ?? game?.Platform, ApplicationPath = applicationPath ?? game?.ApplicationPath };
        m_Region = string.IsNullOrWhiteSpace(region) ? null : region;
        var haveImages = new HashSet<string>(existingImageTypes ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
        var haveVideos = new HashSet<string>(existingVideoTypes ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);

        var found = new List<Download>();
        if (databaseId.HasValue)
        {
            foreach (var image in GamesDatabaseMedia.GetImages(databaseId.Value))
            {
                found.Add(new Download(image.Key, image.Value, null, null));
            }
        }

        var mediaTypes = new[] { "Advert", "Background", "Banner", "Box", "BoxBack", "Box_3D", "Cabinet", "Cart", "CartTop", "ControlPanel", "Logos", "Marquee", "Snap", "Title", "Manual", "Music", "Video" }
            .Select(EmuMoviesMediaType.GetMediaType).Where(t => t != null && t.Supported).ToList();
        if (!string.IsNullOrWhiteSpace(Root.DataManager?.Settings?.EmuMoviesUserId))
        {
            var results = EmuMoviesWrapper.Search(m_Target.Platform, m_Target.Title, applicationPath, mediaTypes.Select(t => t.Name), out _) ?? new List<EmuMoviesSearchResult>();
            foreach (var result in results.Where(r => r?.MediaType != null && !string.IsNullOrWhiteSpace(r.DownloadUrl)))
            {
                var type = result.MediaType;
                var videoType = type.GeneralType == EmuMoviesMediaType.EmuMoviesGeneralType.Video ? "Video Snap" : null;
                found.Add(new Download(result.DownloadUrl, type.ImageType, videoType, type));
            }
        }

        foreach (var download in found)
        {
            download.IsSelected = download.ImageType != null ? !haveImages.Contains(download.ImageType)
                : download.VideoType != null ? !haveVideos.Contains(download.VideoType)
                : true;
        }

        Downloads = new BindableCollection<Download>(found);
    }

    public BindableCollection<Download> Downloads { get; }

    /// <summary>The images saved by <see cref="Download"/>, for the images page.</summary>
    public List<ImageData> ImagesDownloaded { get; } = new List<ImageData>();

    /// <summary>The videos, manuals and music saved by <see cref="Download"/>.</summary>
    public List<Download> NonImageDownloads { get; } = new List<Download>();

    public string Title => Strings.LabelDownloadMediaEllipsis;

    public string DownloadLabel => Strings.LabelDownload;

    public string CancelLabel => Strings.LabelCancel;

    public string Status
    {
        get => m_Status;
        private set
        {
            m_Status = value;
            NotifyOfPropertyChange(() => Status);
        }
    }

    /// <summary>Downloads the ticked media, then closes; a failed file is skipped and named in the status.</summary>
    public void StartDownload()
    {
        var failed = new List<string>();
        using (new WaitCursor())
        using (var client = new WebClient())
        {
            foreach (var download in Downloads.Where(d => d.IsSelected && d.DestinationFilePath == null))
            {
                try
                {
                    var destination = GetDestination(download);
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    client.DownloadFile(download.Url, destination);
                    download.DestinationFilePath = destination;
                    if (download.ImageType != null)
                    {
                        ImagesDownloaded.Add(new ImageData(download.ImageType, destination, m_Region));
                    }
                    else
                    {
                        NonImageDownloads.Add(download);
                    }
                }
                catch (Exception ex) when (ex is WebException || ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException)
                {
                    failed.Add(download.Url);
                }
            }
        }

        if (failed.Count > 0)
        {
            Status = string.Format(Strings.ErrorCouldNotDownloadImages, m_Target.Title, string.Join(", ", failed));
            return;
        }

        (View as System.Windows.Window)?.Close();
    }

    public void Cancel()
    {
        (View as System.Windows.Window)?.Close();
    }

    private string GetDestination(Download download)
    {
        var extension = Path.GetExtension(new Uri(download.Url).AbsolutePath);
        if (string.IsNullOrEmpty(extension))
        {
            extension = download.ImageType != null ? ".png" : ".mp4";
        }

        if (download.ImageType != null)
        {
            return m_Target.GetNextAvailableImageFilePath(extension, download.ImageType, m_Region);
        }

        var name = NamingHelper.CoerceValidFileName(m_Target.Title ?? string.Empty);
        var folder = download.VideoType != null ? m_Target.GetVideosFolder(download.VideoType)
            : download.EmuMoviesMediaType?.GeneralType == EmuMoviesMediaType.EmuMoviesGeneralType.Manual ? FileHelper.GetFullPath(m_Target.GetManualsFolder())
            : FileHelper.GetFullPath(m_Target.GetMusicFolder());
        var path = Path.Combine(folder, name + extension);
        for (var i = 2; File.Exists(path); i++)
        {
            path = Path.Combine(folder, $"{name}-{i:00}{extension}");
        }

        return path;
    }

    /// <summary>One file offered for download: where from, and what it becomes for the game.</summary>
    public class Download : PropertyChangedBase
    {
        private bool m_IsSelected;

        public Download(string url, string imageType, string videoType, EmuMoviesMediaType emuMoviesMediaType)
        {
            Url = url;
            ImageType = imageType;
            VideoType = videoType;
            EmuMoviesMediaType = emuMoviesMediaType;
        }

        public string Url { get; }
        public string ImageType { get; }
        public string VideoType { get; }
        public EmuMoviesMediaType EmuMoviesMediaType { get; }
        public string DestinationFilePath { get; internal set; }

        public string Description => ImageType ?? VideoType ?? EmuMoviesMediaType?.FriendlyName;

        public bool IsSelected
        {
            get => m_IsSelected;
            set
            {
                m_IsSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }
    }
}
