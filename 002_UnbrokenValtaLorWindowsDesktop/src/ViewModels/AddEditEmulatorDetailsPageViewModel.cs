using System;
using System.IO;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>The emulator's name, program and default command line.</summary>
public class AddEditEmulatorDetailsPageViewModel : AddEditEmulatorPageViewModelBase
{
	private AddEditEmulatorViewModel _rootModel;
	private string _emulatorName = string.Empty;
	private string _applicationPath = string.Empty;
	private string _commandLine = string.Empty;

	public AddEditEmulatorDetailsPageViewModel()
		: base(Strings.LabelGeneral)
	{
	}

	/// <summary>Raised with the name when a new emulator gets its name, so the other pages take that emulator's defaults.</summary>
	public event Action<string> EmulatorSelected;

	public string EmulatorName
	{
		get => _emulatorName;
		set
		{
			_emulatorName = value ?? string.Empty;
			NotifyOfPropertyChange(() => EmulatorName);
			if (_rootModel?.IsAddingEmulator == true)
			{
				EmulatorSelected?.Invoke(_emulatorName.Trim());
			}
		}
	}

	public string ApplicationPath
	{
		get => _applicationPath;
		set
		{
			_applicationPath = value ?? string.Empty;
			NotifyOfPropertyChange(() => ApplicationPath);
		}
	}

	public string CommandLine
	{
		get => _commandLine;
		set
		{
			_commandLine = value ?? string.Empty;
			NotifyOfPropertyChange(() => CommandLine);
		}
	}

	public string NameLabel => Strings.LabelName;

	public string ApplicationPathLabel => Strings.LabelApplicationPath;

	public string CommandLineLabel => Strings.LabelDefaultCommandLineParameters;

	public string BrowseLabel => Strings.LabelBrowse;

	public BrowseFileCommand ApplicationPathBrowseCommand => new BrowseFileCommand(
		path => ApplicationPath = path,
		Strings.LabelApplicationBrowseFilter,
		string.IsNullOrWhiteSpace(ApplicationPath) ? string.Empty : Path.GetDirectoryName(FileHelper.GetFullPath(ApplicationPath)));

	public override void OnFormLoad(AddEditEmulatorViewModel rootModel)
	{
		_rootModel = rootModel;
		_emulatorName = rootModel.Emulator.Title ?? string.Empty;
		_applicationPath = rootModel.Emulator.ApplicationPath ?? string.Empty;
		_commandLine = rootModel.Emulator.CommandLine ?? string.Empty;
	}

	public override bool ValidateValues()
	{
		// An emulator needs a name (the dialog shows this page again when it has none).
		return !string.IsNullOrWhiteSpace(EmulatorName);
	}

	public override void Save(Emulator emulator)
	{
		emulator.Title = EmulatorName.Trim();
		emulator.ApplicationPath = ApplicationPath.Trim();
		emulator.CommandLine = CommandLine;
	}
}
