namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
  using Microsoft.Win32;
  using System;
  using System.IO;
  using System.Windows.Input;

  /// <summary>
  /// Asks where to save a file (a save dialog opened in the start directory with the proposed file name) and hands
  /// the chosen full path to the save action.
  /// </summary>
  public class SaveFileCommand : ICommand
  {
    private readonly Action<string> _saveAction;
    private readonly string _startDirectory;
    private readonly string _fileName;

    public event EventHandler CanExecuteChanged;

    public SaveFileCommand(Action<string> saveAction, string startDirectory = null, string fileName = null)
    {
      this._saveAction = saveAction;
      this._startDirectory = startDirectory;
      this._fileName = fileName;
    }

    public bool CanExecute(object parameter)
    {
      return this._saveAction != null;
    }

    public void Execute(object parameter)
    {
      if (this._saveAction == null)
      {
        return;
      }

      SaveFileDialog saveFileDialog = new SaveFileDialog()
      {
        FileName = this._fileName ?? string.Empty,
        InitialDirectory = string.IsNullOrWhiteSpace(this._startDirectory) || !Directory.Exists(this._startDirectory) ? string.Empty : Path.GetFullPath(this._startDirectory),
        OverwritePrompt = true,
      };
      string extension = Path.GetExtension(this._fileName ?? string.Empty);
      if (!string.IsNullOrEmpty(extension))
      {
        saveFileDialog.DefaultExt = extension;
        saveFileDialog.Filter = "*" + extension + "|*" + extension;
      }

      if (saveFileDialog.ShowDialog().GetValueOrDefault() && !string.IsNullOrWhiteSpace(saveFileDialog.FileName))
      {
        this._saveAction(saveFileDialog.FileName);
      }
    }
  }
}
