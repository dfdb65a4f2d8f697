namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
  using System;
  using System.Windows.Input;

  /// <summary>
  /// Opens the web address given as the command parameter (a string or a Uri) in the user's browser.
  /// </summary>
  public class WebLinkCommand : ICommand
  {
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
      return !string.IsNullOrWhiteSpace(parameter?.ToString());
    }

    public void Execute(object parameter)
    {
      string url = parameter is Uri uri ? uri.AbsoluteUri : parameter?.ToString();
      Root.OpenWebLink(url);
    }
  }
}
