using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The dialog that edits one game's own pause screen settings (used when the game overrides the defaults):
/// whether the pause screen is shown, how it is activated, whether the emulator process is suspended, and the
/// AutoHotkey scripts run for reset, save state, load state, resume, pause and swap discs. The caller reads the
/// values back after OK.
/// </summary>
public class GamePauseScreenSettingsViewModel : DialogViewModelBase
{
	private bool _enablePauseScreen;

	public GamePauseScreenSettingsViewModel(bool enablePauseScreen, bool forceActivation, bool suspendEmulatorProcess, string resetGameScript, string saveStateScript, string loadStateScript, string onResumeScript, string onPauseScript, string swapDiscsScript)
	{
		_enablePauseScreen = enablePauseScreen;
		ForceActivation = forceActivation;
		SuspendEmulatorProcess = suspendEmulatorProcess;
		ResetGameScript = resetGameScript ?? string.Empty;
		SaveStateScript = saveStateScript ?? string.Empty;
		LoadStateScript = loadStateScript ?? string.Empty;
		OnResumeScript = onResumeScript ?? string.Empty;
		OnPauseScript = onPauseScript ?? string.Empty;
		SwapDiscsScript = swapDiscsScript ?? string.Empty;
	}

	public string Title => Strings.LabelPauseScreen;

	public bool EnablePauseScreen
	{
		get => _enablePauseScreen;
		set
		{
			_enablePauseScreen = value;
			NotifyOfPropertyChange(() => EnablePauseScreen);
		}
	}

	public string EnablePauseScreenLabel => Strings.LabelEnableGamePauseScreen;

	public bool ForceActivation { get; set; }

	public string ForceActivationLabel => Strings.LabelForcefulPauseScreenActivation;

	public bool SuspendEmulatorProcess { get; set; }

	public string SuspendEmulatorProcessLabel => Strings.LabelSuspendEmulatorProcessWhilePaused;

	public string ResetGameScript { get; set; }

	public string SaveStateScript { get; set; }

	public string LoadStateScript { get; set; }

	public string OnResumeScript { get; set; }

	public string OnPauseScript { get; set; }

	public string SwapDiscsScript { get; set; }

	public void Ok()
	{
		Close(true);
	}
}
