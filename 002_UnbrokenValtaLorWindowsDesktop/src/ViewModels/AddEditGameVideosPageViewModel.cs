using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  /// <summary>
  /// The add/edit game dialog's videos page: the game's video files by type (video snap, theme video, trailer).
  /// </summary>
  public class AddEditGameVideosPageViewModel : AddEditGameFilesPageViewModelBase<AddEditGameVideosPageViewModel.VideoData>
  {
    /// <summary>A video file and the video type it stands for.</summary>
    public class VideoData
    {
      public VideoData(string videoType, string path)
      {
        this.VideoType = videoType;
        this.Path = path;
      }

      public string VideoType { get; }

      public string Path { get; }

      public string FileName => System.IO.Path.GetFileName(this.Path);
    }

    private VideoData selectedVideo;
    private string selectedVideoType;

    public AddEditGameVideosPageViewModel() : base(Strings.LabelVideos)
    {
      this.VideoTypes = new BindableCollection<string>(Plugins.Data.VideoTypes.GetList());
      this.selectedVideoType = this.VideoTypes.FirstOrDefault();
    }

    public BindableCollection<VideoData> Videos => this.Files;

    public BindableCollection<string> VideoTypes { get; }

    public VideoData SelectedVideo
    {
      get => this.selectedVideo;
      set
      {
        this.selectedVideo = value;
        this.NotifyOfPropertyChange(() => this.SelectedVideo);
      }
    }

    /// <summary>The type an added video gets.</summary>
    public string SelectedVideoType
    {
      get => this.selectedVideoType;
      set
      {
        this.selectedVideoType = value;
        this.NotifyOfPropertyChange(() => this.SelectedVideoType);
      }
    }

    public BrowseFileCommand AddVideoCommand => new BrowseFileCommand(this.AddVideo);

    public void AddVideo(string filePath)
    {
      if (!string.IsNullOrWhiteSpace(filePath) && !string.IsNullOrWhiteSpace(this.SelectedVideoType))
        this.Videos.Add(new VideoData(this.SelectedVideoType, filePath));
    }

    public void RemoveVideo()
    {
      if (this.SelectedVideo != null)
        this.Videos.Remove(this.SelectedVideo);
    }

    protected override IEnumerable<VideoData> LoadFiles(Game game)
    {
      return this.VideoTypes.SelectMany(videoType => game.GetVideoFilePaths(videoType).Select(path => new VideoData(videoType, path)));
    }

    protected override string GetPath(VideoData file) => file.Path;

    protected override string GetFolder(Game game, VideoData file) => game.GetVideosFolder(file.VideoType);

    protected override void CopyIn(Game game, VideoData file, string folder)
    {
      Directory.CreateDirectory(folder);
      var name = NamingHelper.CoerceValidFileName(game.Title ?? string.Empty);
      var destination = Path.Combine(folder, name + Path.GetExtension(file.Path));
      for (var i = 1; File.Exists(destination); i++)
        destination = Path.Combine(folder, $"{name}-{i:00}{Path.GetExtension(file.Path)}");
      File.Copy(file.Path, destination);
    }
  }
}
