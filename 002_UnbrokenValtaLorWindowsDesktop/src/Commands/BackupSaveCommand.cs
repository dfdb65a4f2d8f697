/*
 * Copies a save file to a backup location and reports the outcome through events, never through a
 * return value or a thrown exception. Execute first asks the caller's list for an item with the
 * same MD5 and, if one is found, reports it as the backup without copying anything. Otherwise it
 * resolves the owning game, either from the override delegate or from the data manager's game
 * table. It then picks the game's or the additional application's path and copies the file to the
 * path given by Paths.GetNextGameSavePath. Every failure, including a failed copy, is raised as
 * OnBackupFail.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Windows.Input;
  using Unbroken.ValtaLor.Data;
  using Unbroken.ValtaLor.Properties;
  using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

  public class BackupSaveCommand : ICommand
  {
    /// <summary>
    /// When this delegate is supplied, the save's additional application id is never consulted,
    /// even if the delegate returns null.
    /// </summary>
    private readonly Func<GameBase> _gameBaseOverride;
    private readonly Func<IReadOnlyList<AddEditGameSavesPageViewModel.SaveItem>> _getExistingFunc;

    public event EventHandler CanExecuteChanged;

    public event Action<BackupFailEventArgs> OnBackupFail;

    public event Action<BackupSuccessEventArgs> OnBackupSuccess;

    public BackupSaveCommand(Func<IReadOnlyList<AddEditGameSavesPageViewModel.SaveItem>> getExistingFunc, Func<GameBase> gameBaseOverride)
    {
      this._getExistingFunc = getExistingFunc;
      this._gameBaseOverride = gameBaseOverride;
    }

    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      if (!(parameter is AddEditGameSavesPageViewModel.SaveItem savesItem))
      {
        return;
      }

      // Matching on MD5 means a save whose content is already in the list is not copied again; the
      // existing item is reported as the backup instead.
      if (!(_getExistingFunc?.Invoke()?.FirstOrDefault(i => i.GameSave.Md5 == savesItem.GameSave.Md5)
            is AddEditGameSavesPageViewModel.SaveItem obj))
      {
        GameBase gameBase = _gameBaseOverride?.Invoke();
        string path = null;
        // The lookup by GameId runs only when the override yields no game; an empty GameId or an
        // id missing from Games fails.
        if (gameBase == null 
          && (string.IsNullOrWhiteSpace(savesItem.GameSave.GameId) 
            || !Root.DataManager.Games.TryGetValue(savesItem.GameSave.GameId, out gameBase)))
        {
          this.OnBackupFail?.Invoke(new BackupFailEventArgs(savesItem, "Can't find the game for this save item!"));
        }
        else
        {
          path = gameBase.ApplicationPath;
          if (_gameBaseOverride == null 
            && !string.IsNullOrWhiteSpace(savesItem.GameSave.AdditionalApplicationId))
          {
            if (gameBase.AdditionalApplications.FirstOrDefault(a => a.Id == savesItem.GameSave.AdditionalApplicationId) 
              is AdditionalApplicationBase additionalApplicationBase)
            {
              path = additionalApplicationBase.ApplicationPath;
            }
            else
            {
              // Returning here matters, because otherwise the empty-path check below would raise a
              // second fail event.
              this.OnBackupFail?.Invoke(new BackupFailEventArgs(savesItem, "Can't find the game for this save item!"));
              return;
            }
          }
          if (string.IsNullOrWhiteSpace(path))
          {
            this.OnBackupFail?.Invoke(new BackupFailEventArgs(savesItem, "This game/app doesn't have an application path!"));
          }
          else
          {
            // Any extension starting with .state collapses to plain .state, so game.state3 gives
            // ".state3", which becomes ".state" for the new path.
            string ext = Path.GetExtension(savesItem.GameSave.FilePath) ?? string.Empty;
            if (ext.StartsWith(".state", StringComparison.OrdinalIgnoreCase))
            {
              ext = ".state";
            }
            
            string nextGameSavePath = Paths.GetNextGameSavePath(gameBase.Platform, path, ext);
            try
            {
              // File.Copy without an overwrite flag throws if the target already exists; that
              // error and any other one becomes a fail event.
              File.Copy(savesItem.GameSave.FilePath, nextGameSavePath);
              Action<BackupSuccessEventArgs> onBackupSuccess = this.OnBackupSuccess;
              if (onBackupSuccess != null)
              {
                // The copy keeps the original's ids and emulator details. Slot becomes 0 when the
                // original had any slot. OriginalFileName is set only when the new file name
                // differs from the old one, compared ignoring case.
                onBackupSuccess(new BackupSuccessEventArgs(savesItem, new AddEditGameSavesPageViewModel.SaveItem(new GameSave()
                {
                  GameId = savesItem.GameSave.GameId,
                  AdditionalApplicationId = savesItem.GameSave.AdditionalApplicationId,
                  FilePath = nextGameSavePath,
                  Title = savesItem.Title,
                  Slot = savesItem.Slot == null ? default(int?) : 0,
                  EmulatorFileName = savesItem.GameSave.EmulatorFileName,
                  EmulatorCore = savesItem.GameSave.EmulatorCore,
                  OriginalFileName = !Path.GetFileName(savesItem.GameSave.FilePath).Equals(Path.GetFileName(nextGameSavePath), StringComparison.OrdinalIgnoreCase) ? Path.GetFileName(savesItem.GameSave.FilePath) : null,
                }, true)));
              }
            }
            catch (Exception)
            {
              Action<BackupFailEventArgs> onBackupFail = this.OnBackupFail;
              if (onBackupFail != null)
              {
                onBackupFail(new BackupFailEventArgs(savesItem, Strings.ErrorValtaLorIsUnableToBackupSave));
              }
            }
          }
        }
      }
      else
      {
        (this.OnBackupSuccess)?.Invoke(new BackupSuccessEventArgs(savesItem, obj));
      }
    }

    public record BackupFailEventArgs(AddEditGameSavesPageViewModel.SaveItem Original, string Error);

    public record BackupSuccessEventArgs(AddEditGameSavesPageViewModel.SaveItem Original, AddEditGameSavesPageViewModel.SaveItem Backup);
  }
}
