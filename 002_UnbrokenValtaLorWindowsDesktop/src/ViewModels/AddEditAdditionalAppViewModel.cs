using System;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The add/edit additional application dialog of the add/edit game dialog: name, application path, command line,
/// emulator and when it runs. OK writes the fields into the application (a new one for an add, a copy for an edit).
/// </summary>
public class AddEditAdditionalAppViewModel : DialogViewModelBase
{
	private readonly bool _isNew;
	private string _name;
	private string _applicationPath;
	private string _commandLine;
	private bool _useEmulator;
	private Emulator _emulator;
	private bool _autoRunBefore;
	private bool _autoRunAfter;
	private bool _waitForExit;

	/// <summary>A new application of the game; the platform's default emulator is preselected.</summary>
	public AddEditAdditionalAppViewModel(string gameId, string platform)
		: this(new AdditionalApplication(gameId), true)
	{
		Emulator = Emulators.FirstOrDefault(e => e.Platforms.Any(p => p.IsDefault && string.Equals(p.Platform, platform, StringComparison.OrdinalIgnoreCase)))
		           ?? Emulators.FirstOrDefault(e => e.Platforms.Any(p => string.Equals(p.Platform, platform, StringComparison.OrdinalIgnoreCase)));
	}

	/// <summary>Edits an existing application.</summary>
	public AddEditAdditionalAppViewModel(AdditionalApplication additionalApplication)
		: this(additionalApplication, false)
	{
	}

	private AddEditAdditionalAppViewModel(AdditionalApplication additionalApplication, bool isNew)
	{
		AdditionalApplication = additionalApplication ?? new AdditionalApplication();
		_isNew = isNew;
		Emulators = new BindableCollection<Emulator>(Root.DataManager.Emulators.Values.OrderBy(e => e.Title, StringComparer.CurrentCultureIgnoreCase));
		_name = AdditionalApplication.Name;
		_applicationPath = AdditionalApplication.ApplicationPath;
		_commandLine = AdditionalApplication.CommandLine;
		_useEmulator = AdditionalApplication.UseEmulator;
		_emulator = string.IsNullOrEmpty(AdditionalApplication.EmulatorId) ? null : Emulators.FirstOrDefault(e => e.Id == AdditionalApplication.EmulatorId);
		_autoRunBefore = AdditionalApplication.AutoRunBefore;
		_autoRunAfter = AdditionalApplication.AutoRunAfter;
		_waitForExit = AdditionalApplication.WaitForExit;
	}

	/// <summary>The edited application (the new one for an add).</summary>
	public AdditionalApplication AdditionalApplication { get; }

	public string Title => _isNew ? Strings.LabelAddApplication : Strings.LabelEditApplication;

	public string NameLabel => Strings.LabelName;

	public string ApplicationPathLabel => Strings.LabelApplicationPath;

	public string CommandLineLabel => Strings.LabelCommandLineParameters;

	public string BrowseLabel => Strings.LabelBrowse;

	public string UseEmulatorLabel => Strings.LabelUseAnEmulatorBare;

	public string AutoRunBeforeLabel => Strings.LabelAutoRunBefore;

	public string AutoRunAfterLabel => Strings.LabelAutoRunAfter;

	public string WaitForExitLabel => Strings.LabelWaitForExit;

	public BindableCollection<Emulator> Emulators { get; }

	public string Name
	{
		get => _name;
		set { _name = value; NotifyOfPropertyChange(() => Name); }
	}

	public string ApplicationPath
	{
		get => _applicationPath;
		set { _applicationPath = value; NotifyOfPropertyChange(() => ApplicationPath); }
	}

	public BrowseFileCommand ApplicationPathBrowseCommand => new BrowseFileCommand(s => ApplicationPath = FileHelper.GetRelativePath(s), Strings.LabelApplicationBrowseFilter);

	public string CommandLine
	{
		get => _commandLine;
		set { _commandLine = value; NotifyOfPropertyChange(() => CommandLine); }
	}

	public bool UseEmulator
	{
		get => _useEmulator;
		set { _useEmulator = value; NotifyOfPropertyChange(() => UseEmulator); }
	}

	public Emulator Emulator
	{
		get => _emulator;
		set { _emulator = value; NotifyOfPropertyChange(() => Emulator); }
	}

	public bool AutoRunBefore
	{
		get => _autoRunBefore;
		set { _autoRunBefore = value; NotifyOfPropertyChange(() => AutoRunBefore); }
	}

	public bool AutoRunAfter
	{
		get => _autoRunAfter;
		set { _autoRunAfter = value; NotifyOfPropertyChange(() => AutoRunAfter); }
	}

	public bool WaitForExit
	{
		get => _waitForExit;
		set { _waitForExit = value; NotifyOfPropertyChange(() => WaitForExit); }
	}

	public void Ok()
	{
		if (string.IsNullOrWhiteSpace(ApplicationPath))
		{
			MessageBoxManager.ShowError(Window, Strings.LabelApplicationPath);
			return;
		}

		Write(AdditionalApplication);
		Close(true);
	}

	/// <summary>Writes the fields into the application: the one edited here, then the library's own when the game dialog saves.</summary>
	public void Write(AdditionalApplication app)
	{
		app.ApplicationPath = ApplicationPath.Trim();
		app.Name = string.IsNullOrWhiteSpace(Name) ? System.IO.Path.GetFileNameWithoutExtension(app.ApplicationPath) : Name.Trim();
		app.CommandLine = CommandLine;
		app.UseEmulator = UseEmulator && Emulator != null;
		app.EmulatorId = app.UseEmulator ? Emulator.Id : null;
		app.AutoRunBefore = AutoRunBefore;
		app.AutoRunAfter = AutoRunAfter;
		app.WaitForExit = WaitForExit;
	}
}
