using System;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The ScummVM page of the add/edit game dialog: whether the game runs in ScummVM and its game data folder.
/// The launching, DOSBox, emulation and root folder pages follow UseScummVm through OnUseScummVmChanged.
/// </summary>
public class AddEditGameScummVmPageViewModel : AddEditGamePageViewModelBase
{
	private bool _useScummVm;
	private string _gameDataFolderPath = string.Empty;

	public AddEditGameScummVmPageViewModel()
		: base("ScummVM")
	{
	}

	/// <summary>Raised with the new value when UseScummVm changes.</summary>
	public event Action<bool> OnUseScummVmChanged;

	public bool UseScummVm
	{
		get => _useScummVm;
		set
		{
			if (_useScummVm == value)
			{
				return;
			}

			_useScummVm = value;
			NotifyOfPropertyChange(() => UseScummVm);
			OnUseScummVmChanged?.Invoke(value);
		}
	}

	public string GameDataFolderPath
	{
		get => _gameDataFolderPath;
		set
		{
			_gameDataFolderPath = value ?? string.Empty;
			NotifyOfPropertyChange(() => GameDataFolderPath);
		}
	}

	public override void OnFormLoad(AddEditGameViewModel rootModel)
	{
		_useScummVm = rootModel.Game.UseScummVm;
		_gameDataFolderPath = rootModel.Game.ScummVmGameDataFolderPath ?? string.Empty;
		Refresh();
	}

	public override bool ValidateValues() => true;

	public override void Save(Game game)
	{
		game.UseScummVm = UseScummVm;
		game.ScummVmGameDataFolderPath = UseScummVm ? FileHelper.GetRelativePath(GameDataFolderPath) : null;
	}
}
