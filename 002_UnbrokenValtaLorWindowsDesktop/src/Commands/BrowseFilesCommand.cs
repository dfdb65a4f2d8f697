/*
 * Multi-select form of the file browser: it shows the open-file dialog and hands every chosen
 * path, each passed through FileHelper.GetRelativePath, to the caller's setter as one sequence. A
 * missing setter, a cancelled dialog or an empty selection leaves the setter uncalled.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
  using Microsoft.Win32;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Windows.Input;

  public class BrowseFilesCommand : ICommand
  {
    private readonly string _filter;
    private readonly string _startDirectory;
    private readonly Action<IEnumerable<string>> _setAction;

    public event EventHandler CanExecuteChanged;

    public BrowseFilesCommand(Action<IEnumerable<string>> setAction, string filter = null, string startDirectory = null)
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
      Action<IEnumerable<string>> setAction = this._setAction;
      if (setAction == null)
      {
        return;
      }

      string[] strArray = BrowseFilesCommand.ShowOpenFilesDialog(this._filter, this._startDirectory);
      
      if (strArray == null || strArray.Length == 0)
      {
        return;
      }
      
      // Select is lazy, so each path is converted when the setter enumerates the sequence, and
      // again on each further enumeration.
      setAction(strArray.Select(path => FileHelper.GetRelativePath(path, null)));
    }

    private static string[] ShowOpenFilesDialog(object filter, object startDirectory)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog()
      {
        Multiselect = true,
        Filter = (string) (filter ?? string.Empty),
        InitialDirectory = (string) (string.IsNullOrWhiteSpace((string) startDirectory) || !Directory.Exists((string) startDirectory) ? string.Empty : startDirectory),
        DereferenceLinks = false,
      };
      
      // Null signals cancellation, and Execute checks for it before calling the setter.
      return !openFileDialog.ShowDialog().GetValueOrDefault() ? null : openFileDialog.FileNames;
    }
  }
}
