using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>The Xbox / Microsoft Store import: a wizard reads the account's games, the chosen ones are imported.</summary>
    public class ImportXboxMenuAction : WorkingMenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                var imageTypes = ImageTypes.GetList().Where(t => !ImageTypes.IntegrationImageTypes().Contains(t))
                    .Select(t => new KeyValuePair<string, bool>(t, Root.DataManager.ShouldSelectImageType(t))).ToList();
                imageTypes.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo, Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));

                var wizard = new WizardViewModel(Strings.LabelMicrosoftStoreXboxGames, new BitmapImage(new Uri("pack://application:,,,/WpfResources/Xbox.png")), ResizeMode.CanResizeWithGrip,
                    new List<WizardPageViewModelBase>
                    {
                        new WizardTextPageViewModel(Strings.LabelMicrosoftStoreXboxGames, Strings.MessageImportMicrosoftStoreXboxGamesv2),
                        new ImportWizardPlatformSelectViewModel("Windows"),
                        new XboxImportWizardMetadataOptionsViewModel(),
                        new ImportWizardImageTypesViewModel(imageTypes),
                        new ImportWizardEmuMoviesViewModel(),
                        new XboxImportCustomOptionsViewModel(),
                        new XboxImportParseViewModel(),
                        new XboxImportGameSelectViewModel(),
                        new XboxImportNoGamesFoundViewModel(),
                        new XboxImportNoAccessViewModel()
                    });

                ShowImportWizardDialog(wizard, w => w.GetPage<XboxImportGameSelectViewModel>()?.GetTask(), Strings.ErrorCouldNotImportGame);
            }
        }

        public static void Go()
        {
            new ImportXboxMenuAction().OnSelect();
        }
    }
}
