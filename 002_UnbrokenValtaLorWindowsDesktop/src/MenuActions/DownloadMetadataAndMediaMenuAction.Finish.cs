using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public partial class DownloadMetadataAndMediaMenuAction
    {
        /// <summary>
        /// The image types downloaded when the wizard is skipped: the types the user selects by default.
        /// </summary>
        private static List<string> GetDefaultImageTypes()
        {
            return ImageTypes.GetList()
                .Where(t => !ImageTypes.IntegrationImageTypes().Contains(t) && Root.DataManager.ShouldSelectImageType(t))
                .ToList();
        }

        /// <summary>
        /// The task's games are updated: saves the library and shows it again.
        /// </summary>
        private static void OnTaskWorked(object sender, EventArgs e)
        {
            Root.DataManager.Save(true);
            App.MainViewModel.SideBarViewModel.Repopulate(true, true, null, false);
            App.MainViewModel.WorkingViewModel.Hide();
        }

        /// <summary>
        /// The task is over: lists its errors, then downloads the media it queued.
        /// </summary>
        private static void OnTaskFinished(object sender, EventArgs e)
        {
            if (sender is DownloadMetadataTask task && !task.Errors.IsEmpty)
            {
                using (var form = new ErrorsForm(Strings.MessageFollowingErrorsOccurred, task.Errors.ToArray()))
                {
                    form.ShowDialog();
                }
            }

            if (BulkImageDownloader.RequiresProcessing)
            {
                ImageDownloaderHelp.ProcessQueue();
            }
        }
    }
}
