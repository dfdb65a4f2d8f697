/*
 * Launches a game's additional application unless the startup screen claims it. It reports launch
 * errors and notifies the launching plugins, then records play statistics in a background
 * reload-and-save.
 */
using System;
using System.Linq;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class OpenAdditionalApplicationMenuAction : MenuActionBase
	{
		#region Public Methods

		public OpenAdditionalApplicationMenuAction(Game game, AdditionalApplication app)
			: base(game)
		{
			AdditionalApplication = app;
		}

		public override void OnSelect()
		{
			// When TryShow returns true, this method returns without launching anything.
			if (StartupViewModel.TryShow(Game, AdditionalApplication, false))
				return;

			using (new WaitCursor())
			{
				// Null settings count as false for ShowCommands and both pause flags. For
				// ExitDosBox a null counts as true, because that one is compared with != false.
				var errorMessage = AdditionalApplication.Launch(Root.DataManager.Settings.ShowCommands == true, Root.DataManager.Settings.ExitDosBox != false, Root.DataManager.Settings.PauseBeforeCommands == true,
					Root.DataManager.Settings.PauseBeforeExit == true, Game);
				var appId = AdditionalApplication.Id;
				var gameId = AdditionalApplication.GameId;
				// The counts are computed before the save callback runs. For example, a stored
				// PlayCount of 4 is written back as 5 onto the freshly reloaded game.
				var playCount = Root.DataManager.Games[AdditionalApplication.GameId].PlayCount + 1;
				var applicationPlayCount = AdditionalApplication.PlayCount + 1;

				if (!string.IsNullOrEmpty(errorMessage))
					MessageBoxManager.ShowError(errorMessage);
				else
				{
					// An exception from any plugin is logged and swallowed, so the remaining
					// plugins and the save still run.
					foreach (var plugin in Root.GameLaunchingPlugins.Values)
						try
						{
							plugin.OnAfterGameLaunched(Game, AdditionalApplication, App.MainViewModel.EmulatorBeingRun);
						}
						catch (Exception e)
						{
							Root.Logging.PublishIgnoredException(e);
						}
					Root.DataManager.BackgroundReloadSave(() =>
					{
						// Manual applications, and games no longer present after the reload, get
						// no statistics and no time tracking.
						if (Root.DataManager.Games.TryGetValue(gameId, out var game) && !AdditionalApplication.IsManual())
						{
							game.LastPlayedDate = DateTime.Now;
							game.PlayCount = playCount;
							var app = game.AdditionalApplications.FirstOrDefault(a => a.Id == appId);
							if (app != null)
							{
								app.LastPlayed = DateTime.Now;
								app.PlayCount = applicationPlayCount;
								GameTimeTracker.Start(game, app);
							}
							else
								GameTimeTracker.Start(game, null);
						}
					});
				}
			}
		}

		#endregion

		#region Variables

		private readonly AdditionalApplication AdditionalApplication;

		#endregion
	}
}
