using System;
using System.Windows;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using MessageBox = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBox;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    /// <summary>
    /// The program's prompts and messages. Each is shown on the UI thread (the caller waits for the answer).
    /// </summary>
    public static class MessageBoxManager
    {
        private const string Caption = "ValtaLor";

        public static MessageBoxResult PromptYesNo(string text, MessageBoxResult yesNoDefault = MessageBoxResult.Yes)
        {
            return PromptYesNo(null, text, yesNoDefault);
        }

        public static MessageBoxResult PromptYesNo(Window owner, string text, MessageBoxResult yesNoDefault = MessageBoxResult.Yes)
        {
            return Show(owner, text, MessageBoxButton.YesNo, MessageBoxImage.Question, yesNoDefault);
        }

        public static MessageBoxResult PromptYesNoCancel(string text, MessageBoxResult defaultResult = MessageBoxResult.Yes)
        {
            return Show(null, text, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, defaultResult);
        }

        /// <summary>Yes / No / Cancel with the given button texts.</summary>
        public static MessageBoxResult PromptYesNoCancel(string text, string yesText, string noText, string cancelText)
        {
            var result = MessageBoxResult.Cancel;
            Threading.Invoke(() => result = MessageBox.Show(GetOwner(null), text, Caption, yesText, noText, cancelText));
            return result;
        }

        public static System.Windows.MessageBoxResult Show(string text, string caption, MessageBoxButton buttons)
        {
            return (System.Windows.MessageBoxResult)Show(null, text, buttons, MessageBoxImage.None, MessageBoxResult.None, caption);
        }

        public static void ShowError(string text)
        {
            ShowError(null, text);
        }

        public static void ShowError(Window owner, string text)
        {
            Show(owner, text, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }

        public static MessageBoxResult ShowErrorOkCancel(string text)
        {
            return Show(null, text, MessageBoxButton.OKCancel, MessageBoxImage.Error, MessageBoxResult.OK);
        }

        public static void ShowException(Exception exception)
        {
            ShowError(null, exception.Message);
        }

        public static void ShowInfo(string text)
        {
            ShowInfo(null, text);
        }

        public static void ShowInfo(Window owner, string text)
        {
            Show(owner, text, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }

        private static MessageBoxResult Show(Window owner, string text, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult, string caption = Caption)
        {
            var result = MessageBoxResult.None;
            Threading.Invoke(() => result = MessageBox.Show(GetOwner(owner), text, caption, buttons, icon, defaultResult));
            return result;
        }

        // Without an owner given, the message box belongs to the application's active window.
        private static Window GetOwner(Window owner)
        {
            if (owner != null)
            {
                return owner;
            }

            var application = Application.Current;
            if (application == null)
            {
                return null;
            }
            foreach (Window window in application.Windows)
            {
                if (window.IsActive)
                {
                    return window;
                }
            }
            return application.MainWindow != null && application.MainWindow.IsVisible ? application.MainWindow : null;
        }
    }
}
