/*
 * Runs a five-page wizard that gathers image pack options and previews the games' images. If the
 * wizard returns true, it writes an image pack file. The options page supplies the output path and
 * the preview page supplies the items, and both are read after the dialog closes, so those page
 * instances are kept in locals. Progress callbacks from ImagePackHelp.CreateFile update the
 * working indicator, which is hidden before the success or failure message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Unbroken.ValtaLor.Windows.ImagePacks;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ExportImagePackMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            // Refuses to start while any busy indicator is visible.
            if (App.MainViewModel.WorkingVisible == false)
            {
                var optionsPage = new ImagePackWizardCreationOptionsViewModel();
                var previewPage = new ImagePackWizardCreationPreviewViewModel();

                // The pages are passed to the wizard in this list order: welcome text, options,
                // parse, preview, then the no-images page.
                var pages = new List<WizardPageViewModelBase>
                {
                    {
                        new WizardTextPageViewModel(
                            Properties.Strings.LabelCreateImagePackWizard,
                            Properties.Strings.MessageCreateImagePackWizardWelcome)
                    },

                    optionsPage,

                    new ImagePackWizardCreationParseViewModel(),

                    previewPage,

                    new ImagePackWizardNoImagesViewModel(),
                };

                // The wizard icon is loaded from an application resource through a pack URI.
                var viewModel = new WizardViewModel(
                    Properties.Strings.LabelCreateImagePackWizard,
                    new BitmapImage(new Uri("pack://application:,,,/WpfResources/ImagePackExport.png")),
                    ResizeMode.CanResizeWithGrip,
                    pages);

                var windowManager = new Caliburn.Micro.WindowManager();
                var result = windowManager.ShowDialog(viewModel);

                if (result == true)
                {
                    // Start exporting images.

                    App.MainViewModel.WorkingViewModel.ShowProgress(0, previewPage.Items.Count, Properties.Strings.LabelCreatingImagePackEllipsis);

                    // The chosen path is split into a directory and a file name, so
                    // C:\Packs\MyPack gives C:\Packs and MyPack. Each preview item becomes an
                    // ImagePackItem holding its title, active image path and database id.
                    bool success = ImagePackHelp.CreateFile(
                        Path.GetDirectoryName(optionsPage.Path), Path.GetFileName(optionsPage.Path),
                        previewPage.Items.Select(i => new ImagePackItem(i.GameTitle, i.ActiveImagePath, i.ValtaLorDatabaseId)).ToList(),
                        out string message,
                        delegate (string file, int progress, int total)
                        {
                            // The file being processed is passed as extra detail along with the
                            // current progress and total.
                            App.MainViewModel.WorkingViewModel.ReportProgress(progress, total, Properties.Strings.LabelCreatingImagePackEllipsis, file);
                        });

                    // The indicator is hidden whether or not creation succeeded. The out message
                    // is shown only on failure.
                    App.MainViewModel.WorkingViewModel.Hide();

                    if (success == true)
                    {
                        MessageBoxManager.ShowInfo(string.Format(Properties.Strings.LabelImagePackCreatedSuccessfullyAtPath, optionsPage.Path));
                    }
                    else
                    {
                        MessageBoxManager.ShowError(string.Format(Properties.Strings.LabelImagePackCreationFailedWithReasion, message));
                    }
                }
            }
            else
            {
                MessageBoxManager.ShowError(Properties.Strings.ErrorExistingProcessRunning);
            }
        }

        public static void Go()
        {
            new ExportImagePackMenuAction().OnSelect();
        }
    }
}
