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
  /// The add/edit game dialog's images page: the game's image files by type and region. Images can be added (a file
  /// of a chosen type and region, or a download of the media page) and removed; Save copies the added files into the
  /// game's image folders and deletes the removed ones.
  /// </summary>
  public class AddEditGameImagesPageViewModel : AddEditGamePageViewModelBase
  {
    private readonly List<ImageData> originalImages = new List<ImageData>();
    private ImageData selectedImage;
    private string selectedImageType;
    private string selectedRegion;

    public AddEditGameImagesPageViewModel() : base(Strings.LabelImages)
    {
      this.Images = new BindableCollection<ImageData>();
      this.ImageTypes = new BindableCollection<string>(Plugins.Data.ImageTypes.GetList());
      this.Regions = new BindableCollection<string> { string.Empty };
      this.Regions.AddRange(Data.Regions.GetList());
      this.selectedImageType = this.ImageTypes.FirstOrDefault();
      this.selectedRegion = string.Empty;
    }

    public BindableCollection<ImageData> Images { get; }

    public BindableCollection<string> ImageTypes { get; }

    public BindableCollection<string> Regions { get; }

    public string ImageTypeLabel => Strings.LabelImageTypeColon;

    public string RegionLabel => Strings.LabelRegion;

    public string AddLabel => Strings.LabelAddEllipsis;

    public string RemoveLabel => Strings.LabelRemove;

    public ImageData SelectedImage
    {
      get => this.selectedImage;
      set
      {
        this.selectedImage = value;
        this.NotifyOfPropertyChange(() => this.SelectedImage);
      }
    }

    /// <summary>The type an added image gets.</summary>
    public string SelectedImageType
    {
      get => this.selectedImageType;
      set
      {
        this.selectedImageType = value;
        this.NotifyOfPropertyChange(() => this.SelectedImageType);
      }
    }

    /// <summary>The region an added image gets (empty for none).</summary>
    public string SelectedRegion
    {
      get => this.selectedRegion;
      set
      {
        this.selectedRegion = value;
        this.NotifyOfPropertyChange(() => this.SelectedRegion);
      }
    }

    public BrowseFileCommand AddImageCommand => new BrowseFileCommand(this.AddImage, Strings.LabelImageFilesBrowseFilter);

    public void AddImage(string filePath)
    {
      if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(this.SelectedImageType))
        return;
      this.Images.Add(new ImageData(this.SelectedImageType, filePath, string.IsNullOrWhiteSpace(this.SelectedRegion) ? null : this.SelectedRegion));
    }

    public void RemoveImage()
    {
      if (this.SelectedImage != null)
        this.Images.Remove(this.SelectedImage);
    }

    public override void OnFormLoad(AddEditGameViewModel rootModel)
    {
      this.originalImages.Clear();
      this.Images.Clear();
      var game = rootModel?.Game;
      if (game == null || string.IsNullOrWhiteSpace(game.Title))
        return;

      foreach (var imageType in this.ImageTypes)
      {
        var folder = game.GetImagesFolder(imageType);
        foreach (var path in game.GetImageFilePathsForAllRegions(imageType))
        {
          var parent = Path.GetDirectoryName(path);
          var region = string.Equals(parent?.TrimEnd(Path.DirectorySeparatorChar), folder.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase) ? null : Path.GetFileName(parent);
          this.originalImages.Add(new ImageData(imageType, path, region));
        }
      }

      this.Images.AddRange(this.originalImages);
    }

    public override void Save(Game game)
    {
      foreach (var removed in this.originalImages.Where(i => !this.Images.Contains(i)))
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

      foreach (var added in this.Images.Where(i => !this.originalImages.Contains(i)).ToList())
      {
        if (string.IsNullOrWhiteSpace(added.Path) || !File.Exists(added.Path))
          continue;

        // a download of the media page may already be in the game's folder
        if (added.Path.StartsWith(game.GetImagesFolder(added.ImageType), StringComparison.OrdinalIgnoreCase))
          continue;

        try
        {
          var destination = game.GetNextAvailableImageFilePath(Path.GetExtension(added.Path), added.ImageType, added.Region);
          Directory.CreateDirectory(Path.GetDirectoryName(destination));
          File.Copy(added.Path, destination);
        }
        catch (Exception ex)
        {
          Root.Logging?.PublishIgnoredException(ex);
        }
      }

      game.ClearAllImageCaches();
    }

    public override bool ValidateValues()
    {
      return true;
    }
  }
}
