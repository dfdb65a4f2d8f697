using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using System.Windows.Forms;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Search;
using WindowManager = Caliburn.Micro.WindowManager;
using Threading = Unbroken.ValtaLor.Windows.Threading;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	// The run and finish of an import wizard's task, shared by the ROM, Steam and Xbox imports.
	public abstract partial class WorkingMenuActionBase
	{
		/// <summary>
		/// Shows the import wizard; when it is finished, takes its task (on a worker thread), makes the games and adds them
		/// to the library, then lets the media downloads run.
		/// </summary>
		protected void ShowImportWizardDialog(WizardViewModel wizard, Func<WizardViewModel, ImportTask> getTask, string errorFormat)
		{
			Threading.Invoke(() =>
			{
				if (new WindowManager().ShowDialog(wizard) != true)
					return;

				if (BulkImageDownloader.ProcessingQueue)
				{
					BulkImageDownloader.StopProcessingQueue();
					App.MainViewModel.WorkingViewModel.Hide();
				}

				App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingImportProcess);
				Threading.Queue(() =>
				{
					Thread.Sleep(100);
					var task = getTask(wizard);
					if (task == null)
					{
						App.MainViewModel.WorkingViewModel.Hide();
						return;
					}

					try
					{
						RunImportTask(task, errorFormat);
					}
					catch (Exception e)
					{
						Threading.Invoke(() => MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorWhileImportingGames, e.Message)), DispatcherPriority.Input);
						App.MainViewModel.SideBarViewModel.Repopulate(true, true);
						App.MainViewModel.WorkingViewModel.Hide();
						ImageDownloaderHelp.ProcessQueue();
						return;
					}

					Thread.Sleep(100);
					FinishImportTask(task);

					if (BulkImageDownloader.RequiresProcessing)
					{
						App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.LabelInitializingProcess);
						ImageDownloaderHelp.ProcessQueue();
					}
				});
			}, DispatcherPriority.Input);
		}

		/// <summary>
		/// Makes the games of the task's operations through GetGame (the games database refreshed first when metadata is
		/// searched), reporting progress in the working view; <paramref name="errorFormat"/> words a failed operation
		/// ({0} its file or name, {1} the error).
		/// </summary>
		protected void RunImportTask(ImportTask task, string errorFormat)
		{
			string themeVideosPass = null;
			Dictionary<string, List<string>> themeVideosList = null;
			if (task.DownloadBigBoxCinematixGameThemeVideo)
			{
				try
				{
					App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageSearchingForBigBoxCinematixVideos);
					var graphingId = global::ValtaLor.Identifiers.BroadcasterObserverID.AssetTransformerProxy() ? Root.Graphing.Id.ToString() : null;
					themeVideosList = LocalDb.GetGameThemeVideosList(graphingId, ref themeVideosPass);
				}
				catch (Exception e)
				{
					App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorSearchingForBigBoxCinematixVideos, e.Message));
				}
			}

			if (task.SearchLocalDb)
			{
				App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata);
				if (LocalDbWindows.NeedsUpdate)
				{
					try
					{
						LocalDbWindows.DownloadUpdate(progress =>
						{
							if (progress > 0.98)
								App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageRefreshingLocalMetadata);
							else
								App.MainViewModel.WorkingViewModel.ReportProgress(progress, 1, Strings.MessageRefreshingLocalMetadata);
						}, () => App.MainViewModel.WorkingViewModel.Cancelled);
					}
					catch (Exception e)
					{
						App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, Strings.ErrorMetadataOutdated, e.Message));
					}
				}

				if (App.MainViewModel.WorkingViewModel.Cancelled)
				{
					task.Cancelled = true;
					return;
				}

				LocalDb.ForcePopulate();
			}

			var index = 0;
			var total = task.Operations.Sum(o => o.Value.Count);
			foreach (var platform in task.Operations.Keys)
			{
				foreach (var operation in task.Operations[platform])
				{
					index++;
					if (App.MainViewModel.WorkingViewModel.Cancelled)
					{
						task.Cancelled = true;
						return;
					}

					App.MainViewModel.WorkingViewModel.ReportProgress(index, total, string.Format(CultureInfo.CurrentCulture, Strings.MessageImporting, operation.Name));
					try
					{
						var game = GetGame(operation, task, new List<EmuMoviesSearchResult>(), platform, themeVideosList, themeVideosPass);
						if (game != null)
							task.Games.Add(game);
					}
					catch (Exception e)
					{
						App.MainViewModel.WorkingViewModel.AddError(task.Errors, string.Format(CultureInfo.CurrentCulture, errorFormat,
							string.IsNullOrEmpty(operation.FilePath) ? operation.Name : Path.GetFileName(operation.FilePath), e.Message));
					}
				}
			}

			if ((task.DownloadSystemBezels || task.DownloadThemeBezels) && !task.Games.IsEmpty)
				BulkImageDownloader.QueueBezels(task.Games.ToList(), task.DownloadSystemBezels, task.DownloadThemeBezels, task.PreferThemeBezels);

			if (task.EmuMoviesMediaTypes.Count > 0)
				BulkImageDownloader.Queue(task.MediaLimit, task.Games, task.EmuMoviesMediaTypes);
		}

		/// <summary>Adds the games made to the library and saves it (after asking, when the import was cancelled or had errors).</summary>
		protected static void FinishImportTask(ImportTask task)
		{
			if (task.Cancelled)
			{
				var keepGames = MessageBoxResult.No;
				if (task.Games.Count > 0)
					Threading.Invoke(() => keepGames = MessageBoxManager.PromptYesNo(Strings.MessageCancelledLikeToKeepGames, MessageBoxResult.Yes), DispatcherPriority.Input);

				if (keepGames != MessageBoxResult.Yes)
				{
					App.MainViewModel.SideBarViewModel.Repopulate(true, true);
					App.MainViewModel.WorkingViewModel.Hide();
					return;
				}
			}

			if (task.Errors.Count > 0)
			{
				using (var form = new ErrorsKeepForm(Strings.MessageFollowingErrorsOccurred, Strings.MessageLikeToKeepImportedGamesDespiteErrors, task.Errors.ToArray()))
				{
					if (form.ShowDialog() == DialogResult.No)
					{
						App.MainViewModel.SideBarViewModel.Repopulate(true, true);
						App.MainViewModel.WorkingViewModel.Hide();
						return;
					}
				}
			}

			Root.DataManager.ReloadIfNeeded();
			foreach (var game in task.Games)
				Root.DataManager.Games.TryAdd(game.Id, game);

			Root.DataManager.SyncCloudData(true, true);
			Root.DataManager.Save(true);

			App.MainViewModel.SideBarViewModel.Repopulate(true, true, platformEmulatorMapsChanged: true);
			App.MainViewModel.WorkingViewModel.Hide();

			Threading.PriorityQueue(() => Threading.Invoke(() =>
				MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture, Strings.MessageGamesImportedSuccessfullyDownloadingMedia, task.Games.Count.ToString(CultureInfo.CurrentCulture))),
				DispatcherPriority.Input));
		}
	}
}
