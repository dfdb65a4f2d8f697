namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
  using System;
  using System.Diagnostics;
  using System.Windows.Input;

  /// <summary>Opens the web address given as the command parameter (a link in a window) in the user's web browser.</summary>
  public class WebLinkCommand : ICommand
  {
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
      return Uri.TryCreate(parameter?.ToString(), UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    public void Execute(object parameter)
    {
      if (!this.CanExecute(parameter))
      {
        return;
      }

      try
      {
        Process.Start(new ProcessStartInfo(parameter.ToString()) { UseShellExecute = true });
      }
      catch (Exception ex)
      {
        Root.Logging.PublishIgnoredException(ex);
      }
    }
  }
}
