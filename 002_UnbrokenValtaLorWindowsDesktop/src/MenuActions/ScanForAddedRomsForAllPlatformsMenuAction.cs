/*
 * Scans every emulated platform for ROM files not yet in the library and hands any that are found
 * to the import wizard. OnSelect stops the bulk image download queue, shows an indeterminate
 * working panel and queues ScanAllPlatforms through Threading.Queue. That method reports progress
 * for each platform, checks for cancellation and hides the panel at the end. The image queue is
 * restarted when the scan is cancelled or finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Desktop.Processes;
using Unbroken.ValtaLor.Windows.Processes;
using Strings = Unbroken.ValtaLor.Properties.Strings;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ScanForAddedRomsForAllPlatformsMenuAction : ImportRomFilesMenuAction
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				// The scan starts only when no working panel is visible, or when the visible one
				// belongs to the image download queue, which is then stopped. Otherwise another
				// process is running.
				if (!App.MainViewModel.WorkingVisible || BulkImageDownloader.ProcessingQueue)
				{
					BulkImageDownloader.StopProcessingQueue();
					App.MainViewModel.WorkingViewModel.Hide();
					App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageSearchingForAdditionalRoms, string.Format(CultureInfo.CurrentCulture, Strings.LabelSearchingForRoms, string.Empty));
					Threading.Queue((Action)ScanAllPlatforms);
				}
				else
				{
					MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
				}
			}
		}

		public static void Go()
		{
			new ScanForAddedRomsForAllPlatformsMenuAction().OnSelect();
		}

		private void ScanAllPlatforms()
		{
			var totalCount = Root.DataManager.Platforms.Keys.Count;
			var num = 0;
			var queriesPathDict = new Dictionary<string, List<string>>();
			Scanning.FilePathCachePopulated = false;
			var wasCancelled = false;
			foreach (var platform in Root.DataManager.Platforms.Keys)
			{
				if (App.MainViewModel.WorkingViewModel.Cancelled)
				{
					wasCancelled = true;
					break;
				}

				// The counter advances before non-emulated platforms are skipped, so progress
				// counts them. With 10 platforms whose first three are not emulated, the first
				// report reads 4 of 10.
				++num;
				
				if (!Root.DataManager.Platforms[platform].IsEmulated)
				{
					continue;
				}
				
				App.MainViewModel.WorkingViewModel.ReportProgress(num, totalCount, Strings.MessageSearchingForAdditionalRoms,
					string.Format(CultureInfo.CurrentCulture, Strings.LabelSearchingForRoms, platform));

				var list = Scanning.ScanForNewRoms(Root.DataManager.Platforms[platform]);
				if (list.Count > 0)
				{
					queriesPathDict.Add(platform, list);
				}
			}
			if (wasCancelled)
			{
				App.MainViewModel.WorkingViewModel.Hide();
				ImageDownloaderHelp.ProcessQueue();
				return;
			}
			// The dictionary is keyed by platform name and holds only platforms with at least one
			// new file. The wizard is started through Threading.Invoke.
			if (queriesPathDict.Count > 0)
			{
				App.MainViewModel.WorkingViewModel.Hide();
				Threading.Invoke((Action)(() => RunImportWizard(queriesPathDict)));
			}
			else
			{
				App.MainViewModel.WorkingViewModel.Hide();
				ImageDownloaderHelp.ProcessQueue();
				Threading.Invoke((Action)(() => MessageBoxManager.ShowInfo(Strings.MessageNoAdditionalRoms)));
			}
		}
	}
}
