/*
 * Runs a game's own configuration when it uses DOSBox or ScummVM or has an application path. Unset
 * settings default to false, except ExitDosBox, which defaults to true. Any non-empty text
 * returned is shown as an error.
 */
using System.Linq;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ConfigureMenuAction : MenuActionBase
	{
		public ConfigureMenuAction(Game game) : base(game)
		{}

		public override void OnSelect()
		{
			// Without braces the using covers the whole if statement, so the wait cursor stays up
			// until Configure returns.
			using(new WaitCursor())

			if (Game != null && (Game.UseDosBox || Game.UseScummVm || !string.IsNullOrEmpty(Game.ApplicationPath)))
			{
				string result = Game.Configure(Root.DataManager.Settings.ShowCommands ?? false, Root.DataManager.Settings.ExitDosBox ?? true, Root.DataManager.Settings.PauseBeforeCommands ?? false, Root.DataManager.Settings.PauseBeforeExit ?? false);
				if (!string.IsNullOrEmpty(result))
				{
					MessageBoxManager.ShowError(result);
				}
			}
		}

		public static void Go()
		{
			new ConfigureMenuAction(App.MainViewModel?.ContentViewModel?.SelectedItems?.FirstOrDefault()?.Game).OnSelect();
		}
	}
}
