/*
 * Deletes an image file after a yes/no confirmation. It first clears the given Image control's
 * source on the UI thread, then refreshes the game details in the content view.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class DeleteImageMenuAction : MenuActionBase
    {
        private readonly Image m_Image;
        private readonly string m_ImagePath;

        public DeleteImageMenuAction(Image image, string imagePath)
        {
            m_Image = image;
            m_ImagePath = imagePath;
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (MessageBoxManager.PromptYesNo(Strings.MessageAreYouSureDeleteImage, MessageBoxResult.No) == MessageBoxResult.No)
                    return;

                // The control is cleared before the delete, so it no longer shows the file being
                // removed.
                Threading.Invoke(() => m_Image.Source = null);

                try
                {
                    // A failed delete is reported with the path and the exception message, and the
                    // refresh below still runs.
                    File.Delete(m_ImagePath);
                }
                catch (Exception ex)
                {
                    MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotDeleteFile, m_ImagePath, ex.Message));
                }

                App.MainViewModel?.ContentViewModel?.RefreshGameDetails();
            }
        }
    }
}
