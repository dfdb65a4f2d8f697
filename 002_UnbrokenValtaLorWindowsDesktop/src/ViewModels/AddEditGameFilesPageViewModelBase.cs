using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  /// <summary>
  /// An add/edit game page listing the game's files of one kind (images, videos). Save deletes the removed files and
  /// copies in the added ones (the game's own files in its folder, such as media page downloads, stay as they are).
  /// </summary>
  public abstract class AddEditGameFilesPageViewModelBase<TFile> : AddEditGamePageViewModelBase
  {
    private readonly List<TFile> originalFiles = new List<TFile>();

    protected AddEditGameFilesPageViewModelBase(string title) : base(title)
    {
    }

    protected BindableCollection<TFile> Files { get; } = new BindableCollection<TFile>();

    public string AddLabel => Strings.LabelAddEllipsis;

    public string RemoveLabel => Strings.LabelRemove;

    public override void OnFormLoad(AddEditGameViewModel rootModel)
    {
      this.originalFiles.Clear();
      this.Files.Clear();
      var game = rootModel?.Game;
      if (game == null || string.IsNullOrWhiteSpace(game.Title))
        return;

      this.originalFiles.AddRange(this.LoadFiles(game));
      this.Files.AddRange(this.originalFiles);
    }

    public override void Save(Game game)
    {
      foreach (var removed in this.originalFiles.Where(f => !this.Files.Contains(f)))
      {
        try
        {
          if (File.Exists(this.GetPath(removed)))
            File.Delete(this.GetPath(removed));
        }
        catch (Exception ex)
        {
          Root.Logging?.PublishIgnoredException(ex);
        }
      }

      var own = this.LoadFiles(game).Select(this.GetPath).ToList();
      foreach (var added in this.Files.Where(f => !this.originalFiles.Contains(f)).ToList())
      {
        var path = this.GetPath(added);
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
          continue;

        var folder = this.GetFolder(game, added);
        if (path.StartsWith(folder, StringComparison.OrdinalIgnoreCase) && own.Contains(path, StringComparer.OrdinalIgnoreCase))
          continue;

        try
        {
          this.CopyIn(game, added, folder);
        }
        catch (Exception ex)
        {
          Root.Logging?.PublishIgnoredException(ex);
        }
      }
    }

    public override bool ValidateValues() => true;

    protected abstract IEnumerable<TFile> LoadFiles(Game game);

    protected abstract string GetPath(TFile file);

    protected abstract string GetFolder(Game game, TFile file);

    protected abstract void CopyIn(Game game, TFile file, string folder);
  }
}
