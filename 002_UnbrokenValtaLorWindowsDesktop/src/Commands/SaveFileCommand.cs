namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
  using Microsoft.Win32;
  using System;
  using System.IO;
  using System.Windows.Input;

  /// <summary>Asks where to save a file (starting in a folder, with a suggested file name) and hands the chosen full path to the action.</summary>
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
      return true;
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
        DefaultExt = Path.GetExtension(this._fileName ?? string.Empty),
        Filter = string.IsNullOrEmpty(Path.GetExtension(this._fileName ?? string.Empty)) ? string.Empty : "*" + Path.GetExtension(this._fileName) + "|*" + Path.GetExtension(this._fileName),
        InitialDirectory = string.IsNullOrWhiteSpace(this._startDirectory) || !Directory.Exists(this._startDirectory) ? string.Empty : Path.GetFullPath(this._startDirectory),
        OverwritePrompt = true,
      };

      if (saveFileDialog.ShowDialog().GetValueOrDefault() && !string.IsNullOrWhiteSpace(saveFileDialog.FileName))
      {
        this._saveAction(saveFileDialog.FileName);
      }
    }
  }
}
