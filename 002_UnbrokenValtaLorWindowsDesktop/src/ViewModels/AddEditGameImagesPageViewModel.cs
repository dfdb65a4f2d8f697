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
  /// of a chosen type and region, or a download of the media page) and removed.
  /// </summary>
  public class AddEditGameImagesPageViewModel : AddEditGameFilesPageViewModelBase<ImageData>
  {
    private ImageData selectedImage;
    private string selectedImageType;
    private string selectedRegion;

    public AddEditGameImagesPageViewModel() : base(Strings.LabelImages)
    {
      this.ImageTypes = new BindableCollection<string>(Plugins.Data.ImageTypes.GetList());
      this.Regions = new BindableCollection<string> { string.Empty };
      this.Regions.AddRange(Data.Regions.GetList());
      this.selectedImageType = this.ImageTypes.FirstOrDefault();
      this.selectedRegion = string.Empty;
    }

    public BindableCollection<ImageData> Images => this.Files;

    public BindableCollection<string> ImageTypes { get; }

    public BindableCollection<string> Regions { get; }

    public string ImageTypeLabel => Strings.LabelImageTypeColon;

    public string RegionLabel => Strings.LabelRegion;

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

    protected override IEnumerable<ImageData> LoadFiles(Game game)
    {
      foreach (var imageType in this.ImageTypes)
      {
        var folder = game.GetImagesFolder(imageType);
        foreach (var path in game.GetImageFilePathsForAllRegions(imageType))
        {
          var parent = Path.GetDirectoryName(path);
          var region = string.Equals(parent?.TrimEnd(Path.DirectorySeparatorChar), folder.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase) ? null : Path.GetFileName(parent);
          yield return new ImageData(imageType, path, region);
        }
      }
    }

    public override void Save(Game game)
    {
      base.Save(game);
      game.ClearAllImageCaches();
    }

    protected override string GetPath(ImageData file) => file.Path;

    protected override string GetFolder(Game game, ImageData file) => game.GetImagesFolder(file.ImageType);

    protected override void CopyIn(Game game, ImageData file, string folder)
    {
      var destination = game.GetNextAvailableImageFilePath(Path.GetExtension(file.Path), file.ImageType, file.Region);
      Directory.CreateDirectory(Path.GetDirectoryName(destination));
      File.Copy(file.Path, destination);
    }
  }
}
