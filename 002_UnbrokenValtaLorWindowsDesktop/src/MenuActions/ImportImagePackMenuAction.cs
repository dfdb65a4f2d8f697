/*
 * Applies an image pack to existing games. The action refuses to start while any working process
 * is visible, then runs a five-page wizard. On acceptance it applies each previewed file to its
 * game with progress, collects the errors, and reports the success count or shows an error list.
 * After that it hides the panel and refreshes the data. The copy-mode, platform-select and preview
 * pages are kept in variables because their choices are read after the dialog closes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.ImagePacks;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Desktop.Views;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ImportImagePackMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            if (App.MainViewModel.WorkingVisible)
            {
                MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
                return;
            }

            var copyOptions = new ImagePackWizardCopyModeViewModel();
            var platformSelect = new ImagePackWizardPlatformSelectViewModel();
            var preview = new ImagePackWizardPreviewViewModel();
            var wizardPages = new List<WizardPageViewModelBase>
            {
                new ImagePackWizardImportWelcomeViewModel(),
                platformSelect,
                new ImagePackWizardParsePathViewModel(),
                preview,
                copyOptions
            };

            var wizard = new WizardViewModel(Strings.LabelImportImagePackWizard, new BitmapImage(new Uri("pack://application:,,,/WpfResources/ImagePackImport.png")), System.Windows.ResizeMode.CanResizeWithGrip, wizardPages);
            var dlg = new WindowManager().ShowDialog(wizard);
            if (dlg ?? false)
            {
                var mode = copyOptions.Mode;
                var successes = 0;
                var itemCount = 0;
                var items = wizard.GetPage<ImagePackWizardPreviewViewModel>().GetItemsForImport().ToList();
                var errors = new ConcurrentBag<string>();

                App.MainViewModel.WorkingViewModel.ShowProgress(0f, items.Count, Strings.LabelApplyingImagePackEllipsis);
                foreach (var item in items)
                {
                    itemCount++;
                    // Items with a blank file or no Game are skipped but still counted, so 10
                    // items with 3 skipped still reach 10/10, with at most 7 successes.
                    if (String.IsNullOrWhiteSpace(item?.File) || !(item?.Game is Data.Game game))
                    {
                        continue;
                    }

                    App.MainViewModel.WorkingViewModel.ReportProgress(itemCount, items.Count, Strings.LabelApplyingImagePackEllipsis, game.Title);

                    // ApplyImage's error callback adds to the shared error bag, so an item can
                    // report errors through it whatever it returns.
                    if (ImagePackHelp.ApplyImage(game, item.File, platformSelect.ImageType, platformSelect.Region, mode, error => App.MainViewModel.WorkingViewModel.AddError(errors, error)))
                    {
                        successes++;
                    }
                }

                // Any error switches to the errors form, even when some images were applied.
                if (!errors.Any())
                {
                    MessageBoxManager.ShowInfo(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MessageImagePackImported, successes));
                }
                else
                {
                    using (var errorsForm = new ErrorsForm(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MessageImagePackImportedWithErrors, successes), errors))
                    {
                        errorsForm.ShowDialog();
                    }
                }

                App.MainViewModel.WorkingViewModel.Hide();
                App.MainViewModel?.RefreshData();
            }
        }

        public static void Go()
        {
            new ImportImagePackMenuAction().OnSelect();
        }
    }
}
