/*
 * Lets the user pick one file in the open-file dialog and passes the chosen path, converted by
 * FileHelper.GetRelativePath, to a setter the caller supplies. When no setter was given or the
 * dialog is cancelled, nothing is set.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
  using Microsoft.Win32;
  using System;
  using System.IO;
  using System.Windows.Input;

  public class BrowseFileCommand : ICommand
  {
    private readonly string _filter;
    private readonly string _startDirectory;
    private readonly Action<string> _setAction;

    public event EventHandler CanExecuteChanged;

    public BrowseFileCommand(Action<string> setAction, string filter = null, string startDirectory = null)
    {
      this._setAction = setAction;
      this._filter = filter;
      this._startDirectory = startDirectory;
    }

    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      Action<string> setAction = this._setAction;
      if (setAction == null)
      {
        return;
      }

      string str = BrowseFileCommand.ShowOpenFileDialog(this._filter, this._startDirectory);
      
      // An empty string is the dialog helper's signal for cancellation.
      if (!string.IsNullOrWhiteSpace(str))
      {
        setAction(FileHelper.GetRelativePath(str, null));
      }
    }

    private static string ShowOpenFileDialog(object filter, object startDirectory)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog()
      {
        Multiselect = false,
        Filter = (string) (filter ?? string.Empty),
        InitialDirectory = string.IsNullOrWhiteSpace((string) startDirectory) || !Directory.Exists((string) startDirectory) ? string.Empty : Path.GetFullPath((string) startDirectory),
        DereferenceLinks = false,
      };

      // Cancelling, or a null dialog result, maps to an empty string rather than null.
      return !openFileDialog.ShowDialog().GetValueOrDefault() ? string.Empty : openFileDialog.FileName;
    }
  }
}
