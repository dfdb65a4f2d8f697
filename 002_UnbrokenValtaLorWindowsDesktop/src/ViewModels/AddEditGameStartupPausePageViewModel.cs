/*
 * Holds a game's startup-screen and pause-screen settings for one page of the game editor.
 * OnFormLoad copies them from the root model's Game into private fields. Two customize commands
 * open modal dialogs seeded from those fields and copy the results back only when the dialog is
 * accepted. Save then writes them onto a Game. Only the two override flags are bindable
 * properties; the other settings are reachable only through the dialogs, and Save writes them only
 * for a section whose override flag is set.
 */
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.Views;
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class AddEditGameStartupPausePageViewModel : AddEditGamePageViewModelBase
	{
		/// <summary>
		/// The detail fields below are filled by OnFormLoad, changed by the customize dialogs and
		/// read by Save; nothing binds to them directly.
		/// </summary>
		private bool aggressiveWindowHiding;

		private bool disableShutdownScreen;

		private bool forcePauseActivation;

		private bool hideNonFullscreenWindows;

		private bool hideMouseCursor;

		private bool pauseScreenOverride;

		private bool startupScreenOverride;

		private bool suspendEmulatorProcess;

		private bool enablePauseScreen;

		private bool enableStartupScreen;

		/// <summary>
		/// Holds either the raw value read from the game or the dialog's value multiplied by 125.
		/// </summary>
		private int startupLoadDelay;

		private string loadStateScript;

		private string onPauseScript;

		private string resetGameScript;

		private string onResumeScript;

		private string saveStateScript;

		private string swapDiscsScript;

		/// <summary>
		/// Localized label with an ellipsis appended, shared by both customize buttons.
		/// </summary>
		public string CustomizeLabel => Unbroken.ValtaLor.Properties.Strings.LabelCustomize + "...";

		public bool PauseScreenOverride
		{
			get
			{
				return pauseScreenOverride;
			}
			set
			{
				pauseScreenOverride = value;
				// Raising the change notification lets bound views refresh when OnFormLoad sets
				// the flag from code.
				NotifyOfPropertyChange(() => PauseScreenOverride);
			}
		}

		/// <summary>
		/// Each read of this property builds a new command wrapping CustomizePauseScreen.
		/// </summary>
		public ActionCommand PauseScreenOverrideCustomizeCommand => new ActionCommand(CustomizePauseScreen);

		public string PauseScreenOverrideLabel => Unbroken.ValtaLor.Properties.Strings.LabelOverrideDefaultPauseScreenSettings;

		public bool StartupScreenOverride
		{
			get
			{
				return startupScreenOverride;
			}
			set
			{
				startupScreenOverride = value;
				NotifyOfPropertyChange(() => StartupScreenOverride);
			}
		}

		public ActionCommand StartupScreenOverrideCustomizeCommand => new ActionCommand(CustomizeStartupScreen);

		public string StartupScreenOverrideLabel => Unbroken.ValtaLor.Properties.Strings.LabelOverrideDefaultStartupScreenSettings;

		/// <summary>
		/// Passes the localized page title to the base page.
		/// </summary>
		public AddEditGameStartupPausePageViewModel()
			: base(Unbroken.ValtaLor.Properties.Strings.LabelStartupSlashPause)
		{
		}

		private void CustomizePauseScreen()
		{
			// The dialog is seeded from the current fields, so edits accepted earlier in the same
			// session are shown again.
			GamePauseScreenSettingsViewModel settingsViewModel = new GamePauseScreenSettingsViewModel(enablePauseScreen, forcePauseActivation, suspendEmulatorProcess, resetGameScript, saveStateScript, loadStateScript, onResumeScript, onPauseScript, swapDiscsScript);
			// GetValueOrDefault turns a null result into false, so a cancelled or closed dialog
			// leaves every field unchanged.
			if (new WindowManager().ShowDialog(settingsViewModel).GetValueOrDefault())
			{
				enablePauseScreen = settingsViewModel.EnablePauseScreen;
				forcePauseActivation = settingsViewModel.ForceActivation;
				suspendEmulatorProcess = settingsViewModel.SuspendEmulatorProcess;
				resetGameScript = settingsViewModel.ResetGameScript;
				saveStateScript = settingsViewModel.SaveStateScript;
				loadStateScript = settingsViewModel.LoadStateScript;
				onResumeScript = settingsViewModel.OnResumeScript;
				onPauseScript = settingsViewModel.OnPauseScript;
				swapDiscsScript = settingsViewModel.SwapDiscsScript;
			}
		}

		private void CustomizeStartupScreen()
		{
			// The delay is passed to the dialog as stored, without scaling.
			GameStartupScreenSettingsViewModel settingsViewModel = new GameStartupScreenSettingsViewModel(enableStartupScreen, hideNonFullscreenWindows, startupLoadDelay, hideMouseCursor, disableShutdownScreen, aggressiveWindowHiding);
			if (new WindowManager().ShowDialog(settingsViewModel).GetValueOrDefault())
			{
				enableStartupScreen = settingsViewModel.EnableStartupScreen;
				hideNonFullscreenWindows = settingsViewModel.HideNonFullscreenWindows;
				// The dialog's delay is scaled by 125 on the way back; for example 4 becomes 500.
				startupLoadDelay = settingsViewModel.StartupLoadDelay * 125;
				hideMouseCursor = settingsViewModel.HideMouseCursor;
				// The dialog exposes an enable flag while the game stores a disable flag, so the
				// value is inverted here.
				disableShutdownScreen = !settingsViewModel.EnableShutdownScreen;
				aggressiveWindowHiding = settingsViewModel.AggressiveWindowHiding;
			}
		}

		public override void OnFormLoad(AddEditGameViewModel rootModel)
		{
			// True only when the user is premium and the game already overrides the defaults; a
			// null Game yields false.
			StartupScreenOverride = IsPremium && rootModel.Game?.OverrideDefaultStartupScreenSettings == true;
			// Each detail flag is false unless the override is on, so a game without an override
			// opens its dialog with every option cleared.
			enableStartupScreen = StartupScreenOverride && rootModel.Game?.UseStartupScreen == true;
			hideNonFullscreenWindows = StartupScreenOverride && rootModel.Game?.HideAllNonExclusiveFullscreenWindows == true;
			// Unlike the flags, the delay is read whether or not the override is on, and is 0 when
			// Game is null.
			startupLoadDelay = rootModel.Game?.StartupLoadDelay ?? 0;
			hideMouseCursor = StartupScreenOverride && rootModel.Game?.HideMouseCursorInGame == true;
			disableShutdownScreen = StartupScreenOverride && rootModel.Game?.DisableShutdownScreen == true;
			aggressiveWindowHiding = StartupScreenOverride && rootModel.Game?.AggressiveWindowHiding == true;
			PauseScreenOverride = IsPremium && rootModel.Game?.OverrideDefaultPauseScreenSettings == true;
			enablePauseScreen = PauseScreenOverride && rootModel.Game?.UsePauseScreen == true;
			forcePauseActivation = PauseScreenOverride && rootModel.Game?.ForcefulPauseScreenActivation == true;
			suspendEmulatorProcess = PauseScreenOverride && rootModel.Game?.SuspendProcessOnPause == true;
			// Scripts become empty strings when the override is off, the Game is null or the
			// stored script is null.
			resetGameScript = ((PauseScreenOverride && rootModel.Game?.ResetAutoHotkeyScript != null) ? rootModel.Game?.ResetAutoHotkeyScript : string.Empty);
			saveStateScript = ((PauseScreenOverride && rootModel.Game?.SaveStateAutoHotkeyScript != null) ? rootModel.Game?.SaveStateAutoHotkeyScript : string.Empty);
			// Same rule as the neighbouring scripts, written with a null-coalescing fallback
			// instead.
			loadStateScript = ((!PauseScreenOverride) ? string.Empty : (rootModel.Game?.LoadStateAutoHotkeyScript ?? string.Empty));
			onResumeScript = ((PauseScreenOverride && rootModel.Game?.ResumeAutoHotkeyScript != null) ? rootModel.Game?.ResumeAutoHotkeyScript : string.Empty);
			onPauseScript = ((PauseScreenOverride && rootModel.Game?.PauseAutoHotkeyScript != null) ? rootModel.Game?.PauseAutoHotkeyScript : string.Empty);
			swapDiscsScript = ((PauseScreenOverride && rootModel.Game?.SwapDiscsAutoHotkeyScript != null) ? rootModel.Game?.SwapDiscsAutoHotkeyScript : string.Empty);
		}

		public override void Save(Unbroken.ValtaLor.Windows.Data.Game game)
		{
			// The flag is always written; the detail values only when it is on, so turning the
			// override off leaves the game's earlier values in place.
			game.OverrideDefaultStartupScreenSettings = StartupScreenOverride;
			if (StartupScreenOverride)
			{
				game.UseStartupScreen = enableStartupScreen;
				game.HideAllNonExclusiveFullscreenWindows = hideNonFullscreenWindows;
				game.StartupLoadDelay = startupLoadDelay;
				game.HideMouseCursorInGame = hideMouseCursor;
				game.DisableShutdownScreen = disableShutdownScreen;
				game.AggressiveWindowHiding = aggressiveWindowHiding;
			}
			game.OverrideDefaultPauseScreenSettings = PauseScreenOverride;
			if (PauseScreenOverride)
			{
				game.UsePauseScreen = enablePauseScreen;
				game.ForcefulPauseScreenActivation = forcePauseActivation;
				game.SuspendProcessOnPause = suspendEmulatorProcess;
				game.ResetAutoHotkeyScript = resetGameScript;
				game.SaveStateAutoHotkeyScript = saveStateScript;
				game.LoadStateAutoHotkeyScript = loadStateScript;
				game.ResumeAutoHotkeyScript = onResumeScript;
				game.PauseAutoHotkeyScript = onPauseScript;
				game.SwapDiscsAutoHotkeyScript = swapDiscsScript;
			}
		}

		/// <summary>
		/// The page has no checks of its own and never blocks saving.
		/// </summary>
		public override bool ValidateValues()
		{
			return true;
		}
	}
}
