using System;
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
  /// Save copies added files into the game's video folders and deletes removed ones.
  /// </summary>
  public class AddEditGameVideosPageViewModel : AddEditGamePageViewModelBase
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

    private readonly List<VideoData> originalVideos = new List<VideoData>();
    private VideoData selectedVideo;
    private string selectedVideoType;

    public AddEditGameVideosPageViewModel() : base(Strings.LabelVideos)
    {
      this.Videos = new BindableCollection<VideoData>();
      this.VideoTypes = new BindableCollection<string>(Plugins.Data.VideoTypes.GetList());
      this.selectedVideoType = this.VideoTypes.FirstOrDefault();
    }

    public BindableCollection<VideoData> Videos { get; }

    public BindableCollection<string> VideoTypes { get; }

    public string AddLabel => Strings.LabelAddEllipsis;

    public string RemoveLabel => Strings.LabelRemove;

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

    public override void OnFormLoad(AddEditGameViewModel rootModel)
    {
      this.originalVideos.Clear();
      this.Videos.Clear();
      var game = rootModel?.Game;
      if (game == null || string.IsNullOrWhiteSpace(game.Title))
        return;

      foreach (var videoType in this.VideoTypes)
      {
        foreach (var path in game.GetVideoFilePaths(videoType))
          this.originalVideos.Add(new VideoData(videoType, path));
      }

      this.Videos.AddRange(this.originalVideos);
    }

    public override void Save(Game game)
    {
      foreach (var removed in this.originalVideos.Where(v => !this.Videos.Contains(v)))
      {
        try
        {
          if (File.Exists(removed.Path))
            File.Delete(removed.Path);
        }
        catch (Exception ex)
        {
          Root.Logging?.PublishIgnoredException(ex);
        }
      }

      foreach (var added in this.Videos.Where(v => !this.originalVideos.Contains(v)).ToList())
      {
        if (string.IsNullOrWhiteSpace(added.Path) || !File.Exists(added.Path))
          continue;

        var folder = game.GetVideosFolder(added.VideoType);
        if (added.Path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
          continue;

        try
        {
          Directory.CreateDirectory(folder);
          var name = NamingHelper.CoerceValidFileName(game.Title ?? string.Empty);
          var destination = Path.Combine(folder, name + Path.GetExtension(added.Path));
          for (var i = 1; File.Exists(destination); i++)
            destination = Path.Combine(folder, $"{name}-{i:00}{Path.GetExtension(added.Path)}");
          File.Copy(added.Path, destination);
        }
        catch (Exception ex)
        {
          Root.Logging?.PublishIgnoredException(ex);
        }
      }
    }

    public override bool ValidateValues()
    {
      return true;
    }
  }
}
