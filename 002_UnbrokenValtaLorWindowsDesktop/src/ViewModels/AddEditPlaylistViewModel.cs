using System;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ContextMenus;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The add/edit playlist dialog: edits the playlist's name (refusing one another playlist has), its filters (field,
/// comparison, value) and whether they fill it, its sort, notes, category and whether it shows with the platforms; OK
/// writes them into the playlist and, for a new playlist made under a sidebar item, records that parent in the library.
/// The callers add the playlist and save the library.
/// </summary>
public class AddEditPlaylistViewModel : DialogViewModelBase
{
	private readonly IPlatform _parent;
	private string _name;
	private bool _autoPopulate;

	/// <summary>Edits the given playlist (a new one made by the caller, or an existing one).</summary>
	public AddEditPlaylistViewModel(Playlist playlist)
	{
		Playlist = playlist ?? new Playlist();
		_name = Playlist.Name ?? string.Empty;
		_autoPopulate = Playlist.AutoPopulate;
		Filters = new BindableCollection<PlaylistFilter>(Playlist.Filters.Select(f => new PlaylistFilter { FieldKey = f.FieldKey, ComparisonTypeKey = f.ComparisonTypeKey, Value = f.Value }));
		SortBy = string.IsNullOrEmpty(Playlist.SortBy) ? "Default" : Playlist.SortBy;
		Notes = Playlist.Notes ?? string.Empty;
		Category = Playlist.Category ?? string.Empty;
		IncludeWithPlatforms = Playlist.IncludeWithPlatforms;
	}

	/// <summary>Makes a new playlist under the given sidebar item (null for the top level).</summary>
	public AddEditPlaylistViewModel(IPlatform parent)
		: this(new Playlist())
	{
		_parent = parent;
	}

	public Playlist Playlist { get; }

	public string Name
	{
		get => _name;
		set
		{
			_name = value ?? string.Empty;
			NotifyOfPropertyChange(() => Name);
		}
	}

	public bool AutoPopulate
	{
		get => _autoPopulate;
		set
		{
			_autoPopulate = value;
			NotifyOfPropertyChange(() => AutoPopulate);
		}
	}

	/// <summary>The filter rows being edited (copies; OK writes them into the playlist).</summary>
	public BindableCollection<PlaylistFilter> Filters { get; }

	public PlaylistFilter SelectedFilter { get; set; }

	public Field[] FieldChoices => Fields.All;

	public FieldComparisonType[] ComparisonChoices => FieldComparisonTypes.All;

	/// <summary>"Default" (the main window's order) or one of the fields the games can be arranged by.</summary>
	public string SortBy { get; set; }

	public string[] SortChoices => new[] { "Default" }.Concat(ArrangeByMenu.Fields).ToArray();

	public string Notes { get; set; }

	public string Category { get; set; }

	public string[] CategoryChoices => Root.DataManager.PlatformCategories.Keys.OrderBy(c => c, StringComparer.CurrentCultureIgnoreCase).ToArray();

	public bool IncludeWithPlatforms { get; set; }

	public string Title => string.IsNullOrEmpty(Playlist.Name) ? Strings.LabelNewPlaylist : Playlist.Name;

	public string NameLabel => Strings.LabelName;

	public string AutoPopulateLabel => Strings.LabelAutoPopulate;

	public string FieldLabel => Strings.LabelField;

	public string ComparisonLabel => Strings.LabelComparison;

	public string ValueLabel => Strings.LabelValue;

	public string AddFilterLabel => Strings.LabelAdd;

	public string RemoveFilterLabel => Strings.LabelRemove;

	public string SortByLabel => Strings.LabelArrangeBy;

	public string NotesLabel => Strings.LabelNotes;

	public string CategoryLabel => Strings.LabelCategory;

	public string IncludeWithPlatformsLabel => Strings.LabelIncludeWithPlatforms;

	public void AddFilter()
	{
		var filter = new PlaylistFilter { FieldKey = Fields.Genre.Key, ComparisonTypeKey = FieldComparisonTypes.EqualTo.Key };
		Filters.Add(filter);
		AutoPopulate = true;
	}

	public void RemoveFilter()
	{
		if (SelectedFilter != null)
		{
			Filters.Remove(SelectedFilter);
		}
	}

	public void Ok()
	{
		if (string.IsNullOrWhiteSpace(Name))
		{
			return;
		}

		if (Root.DataManager.IsPlaylistNameUsed(Name.Trim(), Playlist))
		{
			MessageBoxManager.ShowError(Window, Strings.ErrorPlaylistNameInUse);
			return;
		}

		if (string.IsNullOrWhiteSpace(Playlist.NestedName) || Playlist.NestedName == Playlist.Name)
		{
			Playlist.NestedName = Name.Trim();
		}

		Playlist.Name = Name.Trim();

		Playlist.AutoPopulate = AutoPopulate;
		Playlist.Filters = Filters.Where(f => !string.IsNullOrEmpty(f.FieldKey) && !string.IsNullOrEmpty(f.ComparisonTypeKey))
			.Select(f => new PlaylistFilter { PlaylistId = Playlist.PlaylistId, FieldKey = f.FieldKey, ComparisonTypeKey = f.ComparisonTypeKey, Value = f.Value })
			.ToList();
		Playlist.SortBy = SortBy == "Default" ? null : SortBy;
		Playlist.Notes = string.IsNullOrWhiteSpace(Notes) ? null : Notes;
		Playlist.Category = string.IsNullOrWhiteSpace(Category) ? null : Category.Trim();
		Playlist.IncludeWithPlatforms = IncludeWithPlatforms;

		if (_parent != null)
		{
			var parent = new Parent(null, Playlist.PlaylistId, null,
				_parent is Platform ? _parent.Name : null,
				_parent is Playlist parentPlaylist ? parentPlaylist.PlaylistId : null,
				_parent is PlatformCategory ? _parent.Name : null);
			Root.DataManager.Parents.TryAdd(parent.Id, parent);
			DataManager.ParentsChanged = true;
		}

		Close(true);
	}
}
