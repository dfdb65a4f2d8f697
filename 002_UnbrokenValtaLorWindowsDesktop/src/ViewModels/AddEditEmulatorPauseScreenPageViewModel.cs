/*
 * Form page for three pause-screen switches: enable the pause screen, force its activation, and
 * suspend the emulator process while paused. OnFormLoad copies the three values from the root
 * model's emulator. It also subscribes to the details page's EmulatorSelected event. Whenever that
 * event fires later, the three values are replaced with DataManager's defaults for the chosen
 * emulator name. Save copies the values back onto the given emulator, and ValidateValues accepts
 * every state.
 */
using System.Linq.Expressions;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class AddEditEmulatorPauseScreenPageViewModel : AddEditEmulatorPageViewModelBase
{
	private bool _enablePauseScreen;

	private bool _forceActivation;

	private bool _suspendEmulatorProcess;

	public bool EnablePauseScreen
	{
		get
		{
			return _enablePauseScreen;
		}
		set
		{
			_enablePauseScreen = value;
			// The change notification keeps the bound control in step when OnFormLoad or
			// OnEmulatorSelected sets the value from code.
			NotifyOfPropertyChange(() => EnablePauseScreen);
		}
	}

	public string EnablePauseScreenLabel => Strings.LabelEnableGamePauseScreen;

	public bool ForceActivation
	{
		get
		{
			return _forceActivation;
		}
		set
		{
			_forceActivation = value;
			NotifyOfPropertyChange(() => ForceActivation);
		}
	}

	public string ForceActivationLabel => Strings.LabelForcefulPauseScreenActivation;

	public bool SuspendEmulatorProcess
	{
		get
		{
			return _suspendEmulatorProcess;
		}
		set
		{
			_suspendEmulatorProcess = value;
			NotifyOfPropertyChange(() => SuspendEmulatorProcess);
		}
	}

	public string SuspendEmulatorProcessLabel => Strings.LabelSuspendEmulatorProcessWhilePaused;

	public AddEditEmulatorPauseScreenPageViewModel()
		: base(Strings.LabelPauseScreen)
	{
	}

	public override void OnFormLoad(AddEditEmulatorViewModel rootModel)
	{
		// With a null root model or no details page, nothing subscribes, so choosing an emulator
		// never applies defaults here.
		if (rootModel?.GetChild<AddEditEmulatorDetailsPageViewModel>() is AddEditEmulatorDetailsPageViewModel addEditEmulatorDetailsPageViewModel)
		{
			addEditEmulatorDetailsPageViewModel.EmulatorSelected += OnEmulatorSelected;
		}
		// If there is no emulator to edit, the three values keep their current state, which is
		// false on a fresh instance.
		if (rootModel?.Emulator is Emulator emulator)
		{
			EnablePauseScreen = emulator.UsePauseScreen;
			ForceActivation = emulator.ForcefulPauseScreenActivation;
			SuspendEmulatorProcess = emulator.SuspendProcessOnPause;
		}
	}

	private void OnEmulatorSelected(string emulatorName)
	{
		// The out values come in the order pause screen, suspend, force focus, and forceFocus
		// feeds ForceActivation.
		DataManager.GetDefaultEmulatorPauseScreenSettings(emulatorName, out var usePauseScreen, out var suspendOnPause, out var forceFocus);
		EnablePauseScreen = usePauseScreen;
		SuspendEmulatorProcess = suspendOnPause;
		ForceActivation = forceFocus;
	}

	public override void Save(Emulator emulator)
	{
		// A null emulator is skipped, so nothing is written.
		if (emulator != null)
		{
			emulator.UsePauseScreen = EnablePauseScreen;
			emulator.ForcefulPauseScreenActivation = ForceActivation;
			emulator.SuspendProcessOnPause = SuspendEmulatorProcess;
		}
	}

	public override bool ValidateValues()
	{
		return true;
	}
}
