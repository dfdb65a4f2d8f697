using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  /// <summary>
  /// The add/edit game dialog's saves page: the game's saved games (Saves/&lt;platform&gt;/&lt;title&gt;) and save
  /// states (its States folder); a save can be backed up (copied as a new save) or deleted at once.
  /// </summary>
  public class AddEditGameSavesPageViewModel : AddEditGamePageViewModelBase
  {
    /// <summary>A save file of the game as the page lists it.</summary>
    public class SaveItem : PropertyChangedBase
    {
      public SaveItem(GameSave gameSave, bool isBackup)
      {
        this.GameSave = gameSave;
        this.IsBackup = isBackup;
      }

      public GameSave GameSave { get; }

      /// <summary>True for a copy made with the backup command.</summary>
      public bool IsBackup { get; }

      public string Title => this.GameSave?.Title;

      /// <summary>The save state slot; null for a saved game.</summary>
      public int? Slot => this.GameSave?.Slot;

      public string FilePath => this.GameSave?.FilePath;

      public DateTime? Modified => File.Exists(this.FilePath) ? File.GetLastWriteTime(this.FilePath) : (DateTime?)null;
    }

    private AddEditGameViewModel rootModel;
    private SaveItem selectedSave;

    public AddEditGameSavesPageViewModel() : base(Strings.FieldGameSaves)
    {
      this.Saves = new BindableCollection<SaveItem>();
    }

    public BindableCollection<SaveItem> Saves { get; }

    public SaveItem SelectedSave
    {
      get => this.selectedSave;
      set
      {
        this.selectedSave = value;
        this.NotifyOfPropertyChange(() => this.SelectedSave);
      }
    }

    public string BackupLabel => Strings.LabelBackups;

    public string DeleteLabel => Strings.LabelDelete;

    public BackupSaveCommand BackupCommand { get; private set; }

    public DeleteGameSaveCommand DeleteCommand { get; private set; }

    public override void OnFormLoad(AddEditGameViewModel rootModel)
    {
      this.rootModel = rootModel;
      this.Saves.Clear();
      var game = rootModel?.Game;
      if (game != null)
        this.Saves.AddRange(GetSaveItems(game));

      this.BackupCommand = new BackupSaveCommand(() => this.Saves.Where(s => s.IsBackup).ToList(), () => this.rootModel?.Game);
      this.BackupCommand.OnBackupSuccess += e =>
      {
        if (!this.Saves.Contains(e.Backup))
          this.Saves.Add(e.Backup);
      };
      this.BackupCommand.OnBackupFail += e => MessageBoxManager.ShowError(this.rootModel?.Window, e.Error);
      this.DeleteCommand = new DeleteGameSaveCommand(rootModel?.Window);
      this.DeleteCommand.ItemDeleted += item => this.Saves.Remove(item);
      this.NotifyOfPropertyChange(() => this.BackupCommand);
      this.NotifyOfPropertyChange(() => this.DeleteCommand);
    }

    /// <summary>The game's save files: saved games in Saves/&lt;platform&gt;/&lt;title&gt;, save states in its States folder.</summary>
    internal static List<SaveItem> GetSaveItems(GameBase game)
    {
      var items = new List<SaveItem>();
      if (game == null || string.IsNullOrEmpty(NamingHelper.RootFolder))
        return items;

      var folder = Path.Combine(NamingHelper.RootFolder, "Saves", NamingHelper.CoerceValidFileName(game.Platform ?? string.Empty),
        NamingHelper.CoerceValidFileName(game.Title ?? string.Empty));
      foreach (var (path, isState) in Files(folder, false).Concat(Files(Path.Combine(folder, "States"), true)))
      {
        items.Add(new SaveItem(new GameSave
        {
          GameId = game.Id,
          FilePath = path,
          Title = Path.GetFileNameWithoutExtension(path),
          Slot = isState ? 0 : default(int?),
        }, false));
      }

      return items;
    }

    private static IEnumerable<(string, bool)> Files(string folder, bool isState) =>
      Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Select(f => (f, isState)) : Enumerable.Empty<(string, bool)>();

    public override void Save(Game game)
    {
      // backups and deletions are done at once
    }

    public override bool ValidateValues()
    {
      return true;
    }
  }
}
