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
    /// <summary>The Steam import: a wizard reads the games of the Steam account (API key and custom URL), the chosen ones are imported.</summary>
    public class ImportSteamGamesMenuAction : WorkingMenuActionBase
    {
        private static readonly string[] SteamImageTypes = { "Steam Banner", "Steam Poster", "Steam Screenshot" };

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
                {
                    MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                    return;
                }

                var wizard = new WizardViewModel(Strings.LabelImportSteamGames, new BitmapImage(new Uri("pack://application:,,,/WpfResources/Steam.png")), ResizeMode.CanResizeWithGrip,
                    new List<WizardPageViewModelBase>
                    {
                        new WizardTextPageViewModel(Strings.LabelImportSteamGames, Strings.MessageImportSteamGamesv2),
                        new ImportWizardPlatformSelectViewModel("Windows"),
                        new SteamImportMetadataOptionsViewModel(),
                        new ImportWizardImageTypesViewModel(GetImageTypes()),
                        new SteamImportWizardApiKeyViewModel(),
                        new SteamImportWizardCustomUrlViewModel(),
                        new SteamImportWizardAccountParseViewModel(),
                        new SteamImportGameSelectViewModel(),
                        new SteamImportNoGamesFoundViewModel(),
                        new SteamImportCannotAccessViewModel()
                    });

                ShowImportWizardDialog(wizard, w => w.GetPage<SteamImportGameSelectViewModel>()?.GetTask(), Strings.ErrorCouldNotImportGame);
            }
        }

        public static void Go()
        {
            new ImportSteamGamesMenuAction().OnSelect();
        }

        // The library's image types, Steam's own ones, Steam's trailer video and the BigBox Cinematix theme video.
        private static KeyValuePair<string, bool>[] GetImageTypes()
        {
            var entries = ImageTypes.GetList().Where(t => !ImageTypes.IntegrationImageTypes().Contains(t))
                .Select(t => new KeyValuePair<string, bool>(t, Root.DataManager.ShouldSelectImageType(t))).ToList();
            entries.AddRange(SteamImageTypes.Select(t => new KeyValuePair<string, bool>(t,
                !Root.DataManager.ImageTypeSettings.TryGetValue(t, out var setting) || setting.IsDefault)));
            entries.Add(new KeyValuePair<string, bool>(Strings.LabelSteamClearLogo,
                !Root.DataManager.ImageTypeSettings.TryGetValue("Clear Logo", out var logo) || logo.IsDefault));
            entries.Add(new KeyValuePair<string, bool>(Strings.ValueSteamTrailerVideo, Root.DataManager.Settings.ImportDefaultSteamTrailerVideo));
            entries.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo, Root.DataManager.Settings.ImportDefaultCinematicThemeVideo));
            return entries.ToArray();
        }
    }
}
