/*
 * Scans one named platform for ROM files not yet in the library and passes any that are found to
 * the import wizard. OnSelect applies the same busy check as the all-platforms scan, stops the
 * bulk image download queue and queues ScanPlatform through Threading.Queue. ScanPlatform has no
 * cancellation check and reports indeterminate progress. It hides the panel and then either opens
 * the wizard or restarts the image queue and reports that nothing was found.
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
	public class ScanForAddedRomsForPlatformMenuAction : ImportRomFilesMenuAction
	{
		private readonly string _platform;

		public ScanForAddedRomsForPlatformMenuAction(string platform)
		{
			_platform = platform;
		}

		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
				{
					MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunning);
				}
				else
				{
					BulkImageDownloader.StopProcessingQueue();
					App.MainViewModel.WorkingViewModel.Hide();
					App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageSearchingForAdditionalRoms, string.Format(CultureInfo.CurrentCulture, Strings.LabelSearchingForRoms, string.Empty));
					Threading.Queue((Action)ScanPlatform);
				}
			}
		}

		private void ScanPlatform()
		{
			// This is called before the lookup below, which indexes Platforms by the stored name.
			Root.DataManager.AddMissingPlatforms(true);
			
			// The dictionary holds at most this one platform, in the same shape RunImportWizard
			// takes.
			var queriesPathDict = new Dictionary<string, List<string>>();
			
			Scanning.FilePathCachePopulated = false;
			App.MainViewModel.WorkingViewModel.ReportIndeterminate(Strings.MessageSearchingForAdditionalRoms,
				string.Format(CultureInfo.CurrentCulture, Strings.LabelSearchingForRoms, _platform));

			var list = Scanning.ScanForNewRoms(Root.DataManager.Platforms[_platform]);
			if (list.Count > 0)
			{
				queriesPathDict.Add(_platform, list);
			}
			
			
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
