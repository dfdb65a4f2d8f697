/*
 * Runs the missing-media scan on a background thread for derived menu actions. It shows
 * indeterminate progress first and feeds per-game progress to the working panel. When the scan
 * finishes it hides the panel, force-rebuilds the sidebar and calls the optional callback.
 */
using System;
using System.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Views;
using Application = System.Windows.Forms.Application;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public abstract class MissingMediaMenuActionBase : MenuActionBase
	{
		#region Protected Methods

		protected void ProcessMissingMedia(bool recheck, Action onComplete = null)
		{
			// Only one job runs at a time: a visible working panel means another job is using it.
			if (App.MainViewModel.WorkingVisible)
				MessageBoxManager.ShowError(Strings.ErrorExistingProcessRefreshAllMissingMedia);
			else
			{
				// The processor is static and created lazily, so every subclass shares one
				// processor across runs.
				Processor ??= new MissingMediaProcessor();
				App.MainViewModel.WorkingViewModel.ShowIndeterminate(Strings.MessageProcessingMissingMedia, string.Empty);
				new Thread(() =>
				{
					// As a background thread it does not keep the process alive at exit.
					Thread.CurrentThread.IsBackground = true;
					// The last lambda is polled for cancellation, so the Cancel state of the
					// working panel can stop the scan.
					Processor.Process(recheck, (progressCount, totalCount, currentGame) =>
						App.MainViewModel.WorkingViewModel.ReportProgress(progressCount, totalCount, currentGame, Strings.MessageProcessingMissingMedia),
						() => App.MainViewModel.WorkingViewModel.Cancelled);
					App.MainViewModel.WorkingViewModel.Hide();
					App.MainViewModel.SideBarViewModel.Repopulate(listView: true, force: true);
					// The callback runs on this worker thread, not on the UI thread.
					onComplete?.Invoke();
				}).Start();
			}
		}

		#endregion

		#region Variables

		private static MissingMediaProcessor Processor;

		#endregion
	}
}
