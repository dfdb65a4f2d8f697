using System;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The dialog that edits one game's own startup screen settings (used when the game overrides the defaults).
/// The load delay is given in milliseconds and edited in steps of 125 ms (the slider's unit); the caller
/// multiplies <see cref="StartupLoadDelay"/> by 125 after OK. The shutdown screen is edited as "enabled" while
/// the game stores "disabled".
/// </summary>
public class GameStartupScreenSettingsViewModel : DialogViewModelBase
{
	public const int LoadDelayStep = 125;

	private bool _enableStartupScreen;
	private int _startupLoadDelay;

	public GameStartupScreenSettingsViewModel(bool enableStartupScreen, bool hideNonFullscreenWindows, int startupLoadDelayMilliseconds, bool hideMouseCursor, bool disableShutdownScreen, bool aggressiveWindowHiding)
	{
		_enableStartupScreen = enableStartupScreen;
		HideNonFullscreenWindows = hideNonFullscreenWindows;
		_startupLoadDelay = Math.Max(0, startupLoadDelayMilliseconds) / LoadDelayStep;
		HideMouseCursor = hideMouseCursor;
		EnableShutdownScreen = !disableShutdownScreen;
		AggressiveWindowHiding = aggressiveWindowHiding;
	}

	public string Title => Strings.LabelGameStartup;

	public bool EnableStartupScreen
	{
		get => _enableStartupScreen;
		set
		{
			_enableStartupScreen = value;
			NotifyOfPropertyChange(() => EnableStartupScreen);
		}
	}

	public bool HideNonFullscreenWindows { get; set; }

	/// <summary>The load delay in steps of 125 ms.</summary>
	public int StartupLoadDelay
	{
		get => _startupLoadDelay;
		set
		{
			_startupLoadDelay = Math.Max(0, value);
			NotifyOfPropertyChange(() => StartupLoadDelay);
			NotifyOfPropertyChange(() => StartupLoadDelayText);
		}
	}

	public string StartupLoadDelayText => $"{_startupLoadDelay * LoadDelayStep / 1000.0:0.###} s";

	public bool HideMouseCursor { get; set; }

	public bool EnableShutdownScreen { get; set; }

	public bool AggressiveWindowHiding { get; set; }

	public void Ok()
	{
		Close(true);
	}
}
