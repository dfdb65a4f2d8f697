using System;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The metadata page of the add/edit game dialog: the game's title, platform, region and games-database id.
/// Other pages follow the platform through OnPlatformChanged.
/// </summary>
public class AddEditGameMetadataPageViewModel : AddEditGamePageViewModelBase
{
	private string _gameTitle = string.Empty;
	private string _platform = string.Empty;
	private string _region = string.Empty;
	private int? _valtaLorDbId;
	private AddEditGameViewModel _rootModel;

	public AddEditGameMetadataPageViewModel()
		: base(Strings.FieldPlatform)
	{
		Platforms = new BindableCollection<string>();
		Regions = new BindableCollection<string>();
	}

	/// <summary>Raised with the new platform name when the platform changes.</summary>
	public event Action<string> OnPlatformChanged;

	public string GameTitle
	{
		get => _gameTitle;
		set
		{
			_gameTitle = value ?? string.Empty;
			NotifyOfPropertyChange(() => GameTitle);
		}
	}

	public string Platform
	{
		get => _platform;
		set
		{
			var newValue = value ?? string.Empty;
			if (newValue == _platform)
			{
				return;
			}

			_platform = newValue;
			NotifyOfPropertyChange(() => Platform);
			OnPlatformChanged?.Invoke(_platform);
		}
	}

	public string Region
	{
		get => _region;
		set
		{
			_region = value ?? string.Empty;
			NotifyOfPropertyChange(() => Region);
		}
	}

	public int? ValtaLorDbId
	{
		get => _valtaLorDbId;
		set
		{
			_valtaLorDbId = value;
			NotifyOfPropertyChange(() => ValtaLorDbId);
		}
	}

	public BindableCollection<string> Platforms { get; }

	public BindableCollection<string> Regions { get; }

	public string PlatformLabel => Strings.FieldPlatform;

	public string RegionLabel => Strings.FieldRegion;

	public override void OnFormLoad(AddEditGameViewModel rootModel)
	{
		_rootModel = rootModel;
		var game = rootModel.Game;

		Platforms.Clear();
		Platforms.AddRange(Root.DataManager.Platforms.Keys.OrderBy(p => p, StringComparer.CurrentCultureIgnoreCase));
		Regions.Clear();
		Regions.AddRange(Root.DataManager.GetAllRegions(true, true, true, false, false, false, false, false, null).OrderBy(r => r));

		_gameTitle = game.Title ?? string.Empty;
		_platform = game.Platform ?? string.Empty;
		_region = game.Region ?? string.Empty;
		_valtaLorDbId = game.ValtaLorDbId;
		Refresh();
	}

	public override bool ValidateValues()
	{
		if (string.IsNullOrWhiteSpace(Platform))
		{
			_rootModel.SelectedPageViewModel = this;
			MessageBoxManager.ShowError(_rootModel.Window ?? System.Windows.Application.Current?.MainWindow, Strings.ErrorPleaseSpecifyPlatform);
			return false;
		}

		return true;
	}

	public override void Save(Game game)
	{
		game.Title = GameTitle.Trim();
		game.Platform = Platform.Trim();
		game.Region = Region.Trim();
		game.ValtaLorDbId = ValtaLorDbId;
	}
}
