using System.Windows;
using System.Windows.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls
{
    /// <summary>
    /// The dialog message box. Standard buttons use the system message box; buttons with texts of
    /// their own use a small window built here. Call it on the UI thread.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            var result = owner != null
                ? System.Windows.MessageBox.Show(owner, text, caption, buttons, icon, (System.Windows.MessageBoxResult)defaultResult)
                : System.Windows.MessageBox.Show(text, caption, buttons, icon, (System.Windows.MessageBoxResult)defaultResult);
            return (MessageBoxResult)result;
        }

        /// <summary>Yes / No / Cancel with button texts of the caller's choosing; closing the window answers Cancel.</summary>
        public static MessageBoxResult Show(Window owner, string text, string caption, string yesText, string noText, string cancelText)
        {
            var result = MessageBoxResult.Cancel;
            var window = new Window
            {
                Title = caption,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                MaxWidth = 600,
                ShowInTaskbar = owner == null,
                WindowStartupLocation = owner != null && owner.IsVisible ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
            }

            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            void AddButton(string label, MessageBoxResult value, bool isDefault, bool isCancel)
            {
                var button = new Button { Content = label, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(12, 4, 12, 4), IsDefault = isDefault, IsCancel = isCancel };
                if (!isCancel)
                {
                    // The cancel button (and Esc) closes the dialog by itself, leaving the answer at Cancel.
                    button.Click += (sender, e) =>
                    {
                        result = value;
                        window.DialogResult = true;
                    };
                }
                buttonPanel.Children.Add(button);
            }
            AddButton(yesText, MessageBoxResult.Yes, true, false);
            AddButton(noText, MessageBoxResult.No, false, false);
            AddButton(cancelText, MessageBoxResult.Cancel, false, true);

            var content = new StackPanel { Margin = new Thickness(16) };
            content.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap });
            content.Children.Add(buttonPanel);
            window.Content = content;
            window.ShowDialog();
            return result;
        }
    }
}
