namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
  using Caliburn.Micro;
  using System;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;
  using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

  /// <summary>
  /// Shows the image given as the command parameter (an image source or an Image control) in the full-screen picture viewer.
  /// </summary>
  public class ViewImageFullscreenCommand : ICommand
  {
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
      return parameter is ImageSource || (parameter as Image)?.Source != null;
    }

    public void Execute(object parameter)
    {
      PictureViewerViewModel viewModel;
      if (parameter is ImageSource source)
      {
        viewModel = new PictureViewerViewModel(source);
      }
      else if (parameter is Image image && image.Source != null)
      {
        viewModel = new PictureViewerViewModel(image);
      }
      else
      {
        return;
      }

      new WindowManager().ShowDialog(viewModel, null, null);
    }
  }
}
