/*
 * Builds the download task from the answers on the other wizard pages, fetching each page from the
 * wizard by its type. GetTask first saves the image-type, EmuMovies, rough-match, search and
 * media-limit choices as defaults through the data manager's reload-and-save call. It then stores
 * the chosen bezel option and finally assembles a DownloadMetadataTask. Page lookups are
 * null-conditional, so a wizard without a given page yields that argument's fallback value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class DownloadMetadataMediaReadyPageViewModel : WizardPageViewModelBase
    {
        public string PageContent => Strings.MessageReadyToDownload;

        public DownloadMetadataMediaReadyPageViewModel()
        {
            Title = Strings.LabelReadyToDownload;

            IsFinish = true;
            NextButtonLabel = Strings.LabelFinish;
        }

        public DownloadMetadataTask GetTask(IEnumerable<string> gameIds)
        {
            // Copied to a list before the save callback is built; with no wizard or no image-types
            // page it is empty, and no image-type defaults change.
            var typesDownloads = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes?.ToList() ??
                                 new List<ImportWizardImageTypesViewModel.ImageTypeDownload>();

            var metadataSourcePage = WizardViewModel?.GetPage<DownloadMetadataMediaMetadataSourcePageViewModel>();
            var imageTypesPage = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>();

            Root.DataManager.BackgroundReloadSave(() =>
            {
                foreach (var typeDownload in typesDownloads)
                {
                    // Types with no entry in ImageTypeSettings are skipped, except the cinematic
                    // theme video, whose default is kept in a separate setting.
                    if (!Root.DataManager.ImageTypeSettings.TryGetValue(typeDownload.ImageType, out var settings))
                    {
                        if (typeDownload.ImageType == Strings.ValueBigBoxCinematixThemeVideo)
                        {
                            Root.DataManager.Settings.ImportDefaultCinematicThemeVideo = typeDownload.Download;
                        }
                        continue;
                    }

                    settings.IsDefault = typeDownload.Download;
                }
                var types = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>()?.MediaTypes?.ToList() ??
                            new List<ImportWizardEmuMoviesViewModel.MediaType>();

                foreach (var type in types)
                {
                    string key;

                    // Builds the settings key: names containing "cd" or "disc" in any case use
                    // FriendlyName, while others use ImageType and fall back to FriendlyName when
                    // that is null. For example, a type named "Disc Art" keys on "EmuMovies " plus
                    // its FriendlyName.
                    if (!(type.Type.Name.Contains("cd", StringComparison.InvariantCultureIgnoreCase) ||
                          type.Type.Name.Contains("disc", StringComparison.InvariantCultureIgnoreCase)))
                        key = $"EmuMovies {type.Type.ImageType ?? type.Type.FriendlyName}";
                    else
                        key = $"EmuMovies {type.Type.FriendlyName}";

                    // A key with no matching setting is ignored, so EmuMovies types unknown to the
                    // library leave the defaults untouched.
                    if (!Root.DataManager.ImageTypeSettings.TryGetValue(key, out var settings)) continue;

                    settings.IsDefault = type.Download;
                }

                // These two settings keep their current value when their page is absent, whereas
                // the media limit below is overwritten outright and becomes null if the
                // image-types page is missing.
                Root.DataManager.Settings.ImportDefaultRemoveRoughMatches = imageTypesPage?.RemoveRoughMatches ??
                                                                            Root.DataManager.Settings
                                                                                .ImportDefaultRemoveRoughMatches;

                Root.DataManager.Settings.ImportDefaultSearchGamesDatabase =
                    metadataSourcePage?.SearchValtaLor ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;

                Root.DataManager.Settings.ImportDefaultMediaLimit = imageTypesPage?.MediaLimit;
            });

            var addBezelProjectBezels = WizardViewModel?.GetPage<BezelProjectWizardPageViewModel>();
            // The bezel default is recorded only when that page applies; it stores the selected
            // option's position in DownloadOptions, or null when nothing is selected.
            if (addBezelProjectBezels?.IsApplicable == true)
            {
                Root.DataManager.Settings.ImportDefaultBezelProjectOption = addBezelProjectBezels.SelectedOption == null
                    ? default(int?)
                    : addBezelProjectBezels.DownloadOptions.IndexOf(addBezelProjectBezels.SelectedOption);
            }

            // Fallbacks: the mode defaults to NoOverwrite and the games-database search to true,
            // while each store priority and rough-match removal default to false. The trailer and
            // cinematic theme videos are filtered out of the image-type list and passed as their
            // own flags. The three bezel flags come out as false, false, true both when the page
            // doesn't apply and when it applies with no selection.
            var task = new DownloadMetadataTask(gameIds?.ToList(),
                                            WizardViewModel?.GetPage<DownloadMetadataMediaModeSelectPageViewModel>()
                                                              ?.DownloadMode ??
                                            DownloadMode.NoOverwrite,
                                            metadataSourcePage?.SearchValtaLor ?? true,
                                            WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>()
                                                           ?.MediaTypes?.Where(t => t.Download).Select(t => t.Type?.Name)
                                                           .ToList(),
                                            WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes
                                                           .Where(i => i.Download && i.ImageType !=
                                                                       Strings.ValueSteamTrailerVideo &&
                                                                       i.ImageType !=
                                                                       Strings.ValueBigBoxCinematixThemeVideo)
                                                           .Select(i => i.ImageType), imageTypesPage
                                                                                         ?.ImageTypes
                                                                                         .FirstOrDefault(i =>
                                                                                              i.ImageType ==
                                                                                              Strings.ValueSteamTrailerVideo)
                                                                                         ?.Download ?? false,
                                            imageTypesPage
                                               ?.ImageTypes
                                               .FirstOrDefault(i =>
                                                    i.ImageType == Strings.ValueBigBoxCinematixThemeVideo)
                                               ?.Download ?? false,
                                            metadataSourcePage?.PrioritizeSteam ?? false,
                                            metadataSourcePage?.PrioritizeGog ?? false,
                                            metadataSourcePage?.PrioritizeEpicGames ?? false,
                                            metadataSourcePage?.PrioritizeOrigin ?? false,
                                            imageTypesPage?.RemoveRoughMatches ?? false,
                                            imageTypesPage?.MediaLimit,
                                            addBezelProjectBezels?.IsApplicable == true &&
                                            (addBezelProjectBezels.SelectedOption?.DownloadSystemBezels ?? false),
                                            addBezelProjectBezels?.IsApplicable == true &&
                                            (addBezelProjectBezels.SelectedOption?.DownloadThemeBezels ?? false),
                                            addBezelProjectBezels?.IsApplicable != true ||
                                            (addBezelProjectBezels.SelectedOption?.PreferThemeBezels ?? true));

            // All games (no ids): the library's playlists are written again for the full-screen front end when the task finishes.
            if (task.GameIds == null)
            {
                task.ModeName = Strings.LabelAll;
                // Entries are keyed by PlaylistId, so each playlist is added once, and any entry
                // already under that ID in NewPlaylists is replaced.
                foreach (var playlist in Root.DataManager.Playlists.Values)
                {
                    task.NewPlaylists[playlist.PlaylistId] = playlist;
                }
            }

            return task;
        }

        public override void OnActivated()
        {
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        /// <summary>
        /// Always passes, since this page has no input of its own to check.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
