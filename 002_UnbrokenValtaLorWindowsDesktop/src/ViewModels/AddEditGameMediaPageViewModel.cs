/*
 * Edits the manual and music file paths of a game and runs the media download dialog. The dialog's
 * results are sent to the sibling pages: images go to the images page, videos to the videos page,
 * and manual and music files to this page's own paths. OnFormLoad must run first, because the
 * download relies on the parent model and sibling pages it looks up. Save writes only the two
 * paths; downloaded images and videos are saved through their own pages.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  public class AddEditGameMediaPageViewModel : AddEditGamePageViewModelBase
  {
    #region Members

    private AddEditGameViewModel parentModel;

    private AddEditGameMetadataPageViewModel metadataPage;

    private AddEditGameImagesPageViewModel imagesPage;

    private AddEditGameVideosPageViewModel videosPage;

    private AddEditGameLaunchingPageViewModel launchingPage;

    private string manualPath;

    private string musicPath;

    #endregion

    #region Properties

    public string BrowseLabel => Strings.LabelBrowse + "...";

    public ActionCommand DownloadImagesMediaCommand => new ActionCommand(this.DownloadImagesMedia);

    public string DownloadMediaLabel => Strings.LabelDownloadMediaEllipsis;

    /// <summary>
    /// A new bitmap is loaded from the application resource on every read.
    /// </summary>
    public ImageSource DownloadImagesMediaIcon => (ImageSource) new BitmapImage(new Uri("pack://application:,,,/WpfResources/Download.png"));

    public string ManualPath
    {
      get => this.manualPath;
      set
      {
        this.manualPath = value;
        this.NotifyOfPropertyChange(() => this.ManualPath);
      }
    }

    /// <summary>
    /// The chosen file goes straight into ManualPath. The browse dialog starts in the folder of the
    /// current manual path.
    /// </summary>
    public BrowseFileCommand ManualPathBrowseCommand => new BrowseFileCommand(s => this.ManualPath = s, Strings.LabelManualFilesBrowseFilter, string.IsNullOrWhiteSpace(this.ManualPath) ? string.Empty : Path.GetDirectoryName(FileHelper.GetFullPath(this.ManualPath)));

    public string ManualPathLabel => Strings.LabelGameManualPathColon;

    public string MusicPath
    {
      get => this.musicPath;
      set
      {
        this.musicPath = value;
        this.NotifyOfPropertyChange(() => this.MusicPath);
      }
    }

    public BrowseFileCommand MusicPathBrowseCommand => new BrowseFileCommand(s => this.MusicPath = s, Strings.LabelMusicFilesBrowseFilter, string.IsNullOrWhiteSpace(this.MusicPath) ? string.Empty : Path.GetDirectoryName(FileHelper.GetFullPath(this.MusicPath)));

    public string MusicPathLabel => Strings.LabelGameMusicPathColon;

    #endregion

    #region Constructors

    public AddEditGameMediaPageViewModel() : base(Strings.FieldMedia)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Opens the download dialog seeded with the image and video types the sibling pages already
    /// use and with the current title, platform, path, region and database id. Results are read
    /// after the modal dialog closes. Any exception, including one from a sibling page missing
    /// before OnFormLoad, is shown as an error instead of being rethrown.
    /// </summary>
    private void DownloadImagesMedia()
    {
      try
      {
        int? valtaLorDbId = this.metadataPage.ValtaLorDbId;
        this.parentModel.Game.HasSteamAppId(out string _, true);
        DownloadImagesViewModel viewModel = new DownloadImagesViewModel(this.parentModel.Game, this.parentModel.GetChild<AddEditGameImagesPageViewModel>().Images.Select(image => image.ImageType).Distinct(), this.metadataPage?.GameTitle, this.metadataPage?.Platform, this.launchingPage?.ApplicationPath, this.metadataPage?.Region, this.videosPage?.Videos?.Select(video => video.VideoType).Distinct(), this.metadataPage?.ValtaLorDbId);
        new WindowManager().ShowDialog((object) viewModel);
        // A download with a video type goes to the videos page. Otherwise its EmuMovies general
        // type decides whether it becomes the manual or the music path, stored as a relative path.
        // Any other download is ignored.
        foreach(DownloadImagesViewModel.Download nonImageDownload in viewModel.NonImageDownloads)
        {
          if(!string.IsNullOrWhiteSpace(nonImageDownload.VideoType))
            this.videosPage?.Videos?.Add(new AddEditGameVideosPageViewModel.VideoData(nonImageDownload.VideoType, nonImageDownload.DestinationFilePath));
          else if(nonImageDownload.EmuMoviesMediaType?.GeneralType == EmuMoviesMediaType.EmuMoviesGeneralType.Manual)
            this.ManualPath = FileHelper.GetRelativePath(nonImageDownload.DestinationFilePath);
          else if(nonImageDownload.EmuMoviesMediaType?.GeneralType == EmuMoviesMediaType.EmuMoviesGeneralType.Music)
            this.MusicPath = FileHelper.GetRelativePath(nonImageDownload.DestinationFilePath);
        }
        foreach(ImageData image in viewModel.ImagesDownloaded)
          this.imagesPage?.Images?.Add(image);
      }
      catch(Exception ex)
      {
        // Uses the editor window as the message owner when there is one, otherwise the main view.
        // The message includes this page's title and the exception text.
        MessageBoxManager.ShowError(this.parentModel?.Window ?? App.MainView, string.Format(Strings.ErrorCouldNotDownloadImages, (object) this.Title, (object) ex.Message));
      }
    }

    public override void OnFormLoad(AddEditGameViewModel rootModel)
    {
      this.parentModel = rootModel;
      this.metadataPage = rootModel.GetChild<AddEditGameMetadataPageViewModel>();
      this.imagesPage = rootModel.GetChild<AddEditGameImagesPageViewModel>();
      this.videosPage = rootModel.GetChild<AddEditGameVideosPageViewModel>();
      this.launchingPage = rootModel.GetChild<AddEditGameLaunchingPageViewModel>();
      // The game's manual path is looked up only when the game has a non-blank title. A new game
      // without a title starts with empty paths.
      string path1 = !string.IsNullOrWhiteSpace(rootModel.Game.Title) ? rootModel?.Game?.GetManualPath() ?? string.Empty : string.Empty;
      // Stored in relative form, the same form as download results, so Save writes consistent
      // paths.
      this.ManualPath = !string.IsNullOrWhiteSpace(path1) ? FileHelper.GetRelativePath(path1) : string.Empty;
      string path2 = !string.IsNullOrWhiteSpace(rootModel.Game.Title) ? rootModel?.Game?.GetMusicPath() ?? string.Empty : string.Empty;
      this.MusicPath = !string.IsNullOrWhiteSpace(path2) ? FileHelper.GetRelativePath(path2) : string.Empty;
    }

    public override void Save(Game game)
    {
      game.ManualPath = this.ManualPath;
      game.MusicPath = this.MusicPath;
    }

    public override bool ValidateValues()
    {
      return true;
    }
    #endregion
  }
}
