using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.Commands
{
    /// <summary>
    /// Shows the image given as the command parameter (an image source, an Image control or an image file path)
    /// full screen in the picture viewer.
    /// </summary>
    public class ViewImageFullscreenCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ImageSource || parameter is Image || (parameter is string path && !string.IsNullOrWhiteSpace(path));
        }

        public void Execute(object parameter)
        {
            PictureViewerViewModel viewModel;
            switch (parameter)
            {
                case ImageSource source:
                    viewModel = new PictureViewerViewModel(source);
                    break;
                case Image image:
                    viewModel = new PictureViewerViewModel(image);
                    break;
                case string path when !string.IsNullOrWhiteSpace(path):
                    viewModel = new PictureViewerViewModel(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(path, string.Empty) }, 0);
                    break;
                default:
                    return;
            }

            new WindowManager().ShowDialog(viewModel);
        }
    }
}
