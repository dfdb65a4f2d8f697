/*
 * Imports MS-DOS games through a wizard, builds them on a background queue, and merges them into
 * the data manager. OnSelect checks whether another working process is visible and then shows the
 * wizard. When the user confirms, the bulk image downloader is stopped and the task from the last
 * wizard page goes through Run and then Finish. Run can fetch theme video lists and refresh local
 * metadata, then turns each import operation into a Game, recording failures in task.Errors
 * instead of stopping. Finish decides whether to keep the games, then saves them and refreshes the
 * UI.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using MessageBox = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBox;
using Strings = Unbroken.ValtaLor.Properties.Strings;
using WindowManager = Caliburn.Micro.WindowManager;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ImportDosGamesMenuAction : WorkingMenuActionBase
	{
        public override void OnSelect()
		{
			using (new WaitCursor())
			{
				// A visible working panel blocks the import unless the bulk image downloader is
				// the process running; that job is stopped after the wizard instead.
				if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
				{
					MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
					return;
				}

				ShowWizard();
			}
		}

		private void ShowWizard()
		{
			// The pages are stepped through in list order. The final DosImportGameListViewModel
			// page is the one later asked for the task, so it must stay in the list.
			WizardViewModel wizard = new WizardViewModel(Strings.LabelImportMsDosGamesWizard, new BitmapImage(new Uri("pack://application:,,,/WpfResources/DosBox.png")), System.Windows.ResizeMode.CanResizeWithGrip, new List<WizardPageViewModelBase>
			{
				new WizardTextPageViewModel(Strings.MessageWelcomeImportMsDosGamesWizard, Strings.MessageWelcomeDescriptionImportMsDosGamesWizard),
				new DosImportLocationSelectViewModel(),
				new ImportWizardMoveFilesViewModel(() => "MS-DOS"),
				new DosImportMetadataOptionsViewModel(),
				new ImportWizardImageTypesViewModel(GetImageTypeSelections()),
				new ImportWizardEmuMoviesViewModel(),
				new DosImportCustomOptionsViewModel(),
				new DosImportGameListViewModel()
			});

			Threading.Invoke(() =>
			{
				// GetValueOrDefault turns a null dialog result into false, so closing the wizard
				// without confirming imports nothing.
				if (new WindowManager().ShowDialog(wizard).GetValueOrDefault())
				{
					// Stopping the downloader keeps the two jobs from sharing the working view.
					// The queue is processed again after Finish if it still requires it.
					if (BulkImageDownloader.ProcessingQueue)
					{
						BulkImageDownloader.StopProcessingQueue();
						App.MainViewModel.WorkingViewModel.Hide();
					}

					App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);

					// The import runs through Threading.Queue, so the UI prompts inside it go
					// through Threading.Invoke.
					Threading.Queue(() =>
					{
						Thread.Sleep(100);

						// If the final page is absent or returns no task, Run and Finish are both
						// skipped.
						DosImportTask? task = wizard.GetPage<DosImportGameListViewModel>()?.GetTask();

						if (task != null)
						{
							try
							{
								Run(task);
							}
							catch (Exception e)
							{
								// On failure the error is shown, the side bar is reloaded, the
								// working view is hidden and the queue is restarted. Finish is
								// skipped, so no games from this run are stored.
								Threading.Invoke(() => MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames, e.Message)), DispatcherPriority.Input);

								App.MainViewModel.SideBarViewModel.Repopulate(true, true);
								App.MainViewModel.WorkingViewModel.Hide();
								ImageDownloaderHelp.ProcessQueue();

								return;
							}

							Thread.Sleep(100);
							Finish(task);

							if (BulkImageDownloader.RequiresProcessing)
							{
								App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess);
								ImageDownloaderHelp.ProcessQueue();
							}
						}
					});
				}
			}, DispatcherPriority.Input);
		}

		/// <summary>
		/// Builds the image-type choices from ImageTypes.GetList, leaving out integration types and
		/// preselecting each one through the data manager. It then appends one theme-video entry
		/// whose default comes from settings.
		/// </summary>
		private static KeyValuePair<string, bool>[] GetImageTypeSelections()
		{
			List<KeyValuePair<string, bool>> selected = new List<KeyValuePair<string, bool>>();

			foreach (string imageType in ImageTypes.GetList())
			{
				if (!ImageTypes.IntegrationImageTypes().Contains(imageType))
				{
					selected.Add(new KeyValuePair<string, bool>(imageType, Root.DataManager!.ShouldSelectImageType(imageType)));
				}
			}

			selected.Add(new KeyValuePair<string, bool>(Strings.ValueBigBoxCinematixThemeVideo, Root.DataManager!.Settings.ImportDefaultCinematicThemeVideo));

			return selected.ToArray();
		}

		/// <summary>
		/// Static entry point that runs the same check-then-wizard path as a menu click.
		/// </summary>
		public static void Go()
		{
			new ImportDosGamesMenuAction().OnSelect();
		}

		/// <summary>
		/// All early exits repopulate the side bar and hide the working view without saving. A
		/// cancelled import with zero games exits silently.
		/// </summary>
		public static void Finish(ImportTask task)
		{
			if (task.Cancelled)
			{
				if (task.Games.Count == 0)
				{
					App.MainViewModel.SideBarViewModel.Repopulate(true, true);
					App.MainViewModel.WorkingViewModel.Hide();

					return;
				}

				MessageBoxResult keepGames = MessageBoxResult.None;
				// The prompt runs on the UI thread and writes back into keepGames. Only an
				// explicit No discards the games; the default answer is Yes.
				Threading.Invoke(() =>
				{
					keepGames = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames, MessageBoxResult.Yes);
				}, DispatcherPriority.Input);

				if (keepGames == MessageBoxResult.No)
				{
					App.MainViewModel.SideBarViewModel.Repopulate(true, true);
					App.MainViewModel.WorkingViewModel.Hide();

					return;
				}
			}

			if (task.Errors.Count > 0)
			{
				// The errors form lists every entry in task.Errors, and answering No discards the
				// whole import.
				using (ErrorsKeepForm errors = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred, Strings.MessageLikeToKeepImportedGamesDespiteErrors, task.Errors.ToArray()))
				{
					if (errors.ShowDialog() == System.Windows.Forms.DialogResult.No)
					{
						App.MainViewModel.SideBarViewModel.Repopulate(true, true);
						App.MainViewModel.WorkingViewModel.Hide();

						return;
					}
				}
			}

			// ReloadIfNeeded runs before the merge so the games join the current data. TryAdd
			// skips any game whose Id already exists.
			Root.DataManager!.ReloadIfNeeded();

			foreach (Game game in task.Games)
			{
				Root.DataManager.Games.TryAdd(game.Id, game);
			}

			Root.DataManager.SyncCloudData();
			Root.DataManager.Save();

			App.MainViewModel.SideBarViewModel.Repopulate(true, true);
			App.MainViewModel.WorkingViewModel.Hide();

			// The success message is queued so it appears after the side bar has been repopulated.
			Threading.PriorityQueue(() => Threading.Invoke(() =>
			{
				MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfullyDownloadingMedia, task.Games.Count.ToString(CultureInfo.CurrentCulture)));
			}, DispatcherPriority.Input));
		}

		public void Run(ImportTask task)
		{
			string? prefix = null;
			Dictionary<string, List<string>>? bigBoxCinematixThemeVideosList = null;

			try
			{
				// Any failure while fetching the list becomes an entry in task.Errors. The import
				// then goes on with a null list and prefix.
				if (task.DownloadBigBoxCinematixGameThemeVideo)
				{
					App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageSearchingForBigBoxCinematixVideos, string.Empty);

					// A graphing id is passed only when AssetTransformerProxy returns true.
					string? graphingId = global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy() ? Root.Graphing.Id.ToString() : null;

					bigBoxCinematixThemeVideosList = LocalDb.GetGameThemeVideosList(graphingId, ref prefix);
				}
			}
			catch (Exception e)
			{
				App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorSearchingForBigBoxCinematixVideos, e.Message));
			}

			if (task.SearchLocalDb)
			{
				App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata, string.Empty);

				if (LocalDbWindows.NeedsUpdate)
				{
					try
					{
						// Above 0.98 the bar switches to indeterminate; for example, 0.5 shows
						// half of 1. The second lambda lets the user cancel the download.
						LocalDbWindows.DownloadUpdate(progress =>
						{
							if (progress > 0.98)
							{
								App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata, string.Empty);
							}
							else
							{
								App.MainViewModel.WorkingViewModel.ReportProgress(progress, 1, Strings.MessageRefreshingLocalMetadata, string.Empty);
							}
						}, () => App.MainViewModel.WorkingViewModel.Cancelled);
					}
					catch (Exception e)
					{
						// A failed download is recorded as an error, and ForcePopulate still runs
						// on the data already present.
						App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorMetadataOutdated, e.Message));
					}
				}

				// Checked after the download so that a cancel skips ForcePopulate.
				if (App.MainViewModel.WorkingViewModel.Cancelled)
				{
					task.Cancelled = true;

					return;
				}

				LocalDb.ForcePopulate();
			}

			if (App.MainViewModel.WorkingViewModel.Cancelled)
			{
				task.Cancelled = true;

				return;
			}

			int index = 0;
			// Counts operations across all platforms, so 3 plus 2 gives 5. The index is
			// incremented before reporting, so it runs from 1 to 5.
			int total = task.Operations.Sum(pr => pr.Value.Count);

			foreach (string platform in task.Operations.Keys)
			{
				foreach (ImportOperation operation in task.Operations[platform])
				{
					index++;

					// Games built before a cancel stay in task.Games, so Finish can offer to keep
					// them.
					if (App.MainViewModel.WorkingViewModel.Cancelled)
					{
						task.Cancelled = true;

						return;
					}

					App.MainViewModel.WorkingViewModel.ReportProgress(index, total, string.Format(CultureInfo.CurrentCulture, Strings.MessageImporting, Path.GetFileName(operation.Name)));

					try
					{

						// A null result adds nothing and records no error.
						Game? game = GetGame(
							operation: operation,
							task: task,
							emuMoviesDownloads: new List<EmuMoviesSearchResult>(),
							platform: platform,
							themeVideosList: bigBoxCinematixThemeVideosList,
							themeVideosPass: prefix
						);

						if (game != null)
						{
							task.Games.Add(game);
						}
					}
					catch (Exception e)
					{
						// A failing operation is recorded with its file name, and the loop moves
						// on to the next one.
						App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotImportDosGame, Path.GetFileName(operation.FilePath), e.Message));
					}
				}
			}

			// Media is queued for the imported games only when the user chose EmuMovies media
			// types.
			if (task.EmuMoviesMediaTypes.Count > 0)
			{
				BulkImageDownloader.Queue(task.MediaLimit, task.Games, task.EmuMoviesMediaTypes);
			}
		}
	}
}
