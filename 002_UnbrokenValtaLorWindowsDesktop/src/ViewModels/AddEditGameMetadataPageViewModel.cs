using System;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The metadata page of the add/edit game dialog: the game's title, platform, region and games-database id, and the
/// fields the game details show (developer, publisher, genres, release date, series, notes, rating, play mode, max
/// players, favorite, completed, status, source, version, star rating). Other pages follow the platform through
/// OnPlatformChanged.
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

	public string Developer { get; set; }

	public string Publisher { get; set; }

	/// <summary>The genres, separated by ";".</summary>
	public string Genres { get; set; }

	public DateTime? ReleaseDate { get; set; }

	public string Series { get; set; }

	public string Notes { get; set; }

	public string Rating { get; set; }

	public string PlayMode { get; set; }

	public int? MaxPlayers { get; set; }

	public bool Favorite { get; set; }

	public bool Completed { get; set; }

	public string Status { get; set; }

	public string Source { get; set; }

	public string Version { get; set; }

	/// <summary>The user's star rating, 0 (none) to 5.</summary>
	public float StarRating { get; set; }

	public BindableCollection<string> Platforms { get; }

	public BindableCollection<string> Regions { get; }

	public string PlatformLabel => Strings.FieldPlatform;

	public string RegionLabel => Strings.FieldRegion;

	public string TitleLabel => Strings.LabelTitle;

	public string ValtaLorDbIdLabel => Strings.LabelValtaLorDatabaseIdBare;

	public string DeveloperLabel => Strings.FieldDeveloper;

	public string PublisherLabel => Strings.FieldPublisher;

	public string GenresLabel => Strings.LabelGenres;

	public string ReleaseDateLabel => Strings.FieldReleaseDate;

	public string SeriesLabel => Strings.FieldSeries;

	public string NotesLabel => Strings.FieldNotes;

	public string RatingLabel => Strings.FieldRating;

	public string PlayModeLabel => Strings.FieldPlayMode;

	public string MaxPlayersLabel => Strings.FieldMaxPlayers;

	public string FavoriteLabel => Strings.FieldFavorite;

	public string CompletedLabel => Strings.FieldComplete;

	public string StatusLabel => Strings.FieldStatus;

	public string SourceLabel => Strings.LabelSource;

	public string VersionLabel => Strings.FieldVersion;

	public string StarRatingLabel => Strings.FieldStarRating;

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
		Developer = game.Developer ?? string.Empty;
		Publisher = game.Publisher ?? string.Empty;
		Genres = game.GetGenresString(true);
		ReleaseDate = game.ReleaseDate;
		Series = game.Series ?? string.Empty;
		Notes = game.Notes ?? string.Empty;
		Rating = game.Rating ?? string.Empty;
		PlayMode = game.PlayMode ?? string.Empty;
		MaxPlayers = game.MaxPlayers;
		Favorite = game.Favorite;
		Completed = game.Completed;
		Status = game.Status ?? string.Empty;
		Source = game.Source ?? string.Empty;
		Version = game.Version ?? string.Empty;
		StarRating = game.StarRatingFloat;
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
		game.Developer = Text(Developer);
		game.Publisher = Text(Publisher);
		game.GenresString = Genres ?? string.Empty;
		game.ReleaseDate = ReleaseDate;
		game.Series = Text(Series);
		game.Notes = string.IsNullOrWhiteSpace(Notes) ? null : Notes;
		game.Rating = Text(Rating);
		game.PlayMode = Text(PlayMode);
		game.MaxPlayers = MaxPlayers;
		game.Favorite = Favorite;
		game.Completed = Completed;
		game.Status = Text(Status);
		game.Source = Text(Source);
		game.Version = Text(Version);
		game.StarRatingFloat = Math.Max(0, Math.Min(5, StarRating));
	}

	private static string Text(string value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
