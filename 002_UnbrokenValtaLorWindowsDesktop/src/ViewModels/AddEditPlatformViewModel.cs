using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The add/edit platform dialog: edits the platform's name, scrape-as name, folder and notes. OK writes them into the
/// platform (a new one for an add, kept in the library under its name, with the sidebar item it was made under
/// recorded as its parent) and saves the library. Renaming leaves the old name's entry to the callers, which move the
/// games over.
/// </summary>
public partial class AddEditPlatformViewModel : DialogViewModelBase
{
	private readonly IPlatform _parent;
	private string _platformTitle;
	private string _scrapeAs;
	private string _folder;
	private string _notes;

	public AddEditPlatformViewModel(Platform platform, IPlatform parent = null)
	{
		Platform = platform;
		_parent = parent;
		_platformTitle = platform?.Name ?? string.Empty;
		_scrapeAs = platform?.ScrapeAs ?? string.Empty;
		_folder = platform?.Folder ?? string.Empty;
		_notes = platform?.Notes ?? string.Empty;
	}

	/// <summary>The edited platform; for an add, the new platform once OK was pressed.</summary>
	public Platform Platform { get; private set; }

	public string PlatformTitle
	{
		get => _platformTitle;
		set
		{
			_platformTitle = value ?? string.Empty;
			NotifyOfPropertyChange(() => PlatformTitle);
		}
	}

	public string ScrapeAs
	{
		get => _scrapeAs;
		set
		{
			_scrapeAs = value ?? string.Empty;
			NotifyOfPropertyChange(() => ScrapeAs);
		}
	}

	public string Folder
	{
		get => _folder;
		set
		{
			_folder = value ?? string.Empty;
			NotifyOfPropertyChange(() => Folder);
		}
	}

	public string Notes
	{
		get => _notes;
		set
		{
			_notes = value ?? string.Empty;
			NotifyOfPropertyChange(() => Notes);
		}
	}

	public string Title => Platform?.Name ?? string.Empty;

	public string NameLabel => Strings.LabelName;

	public string ScrapeAsLabel => Strings.LabelScrapeAsColon;

	public string FolderLabel => Strings.LabelFolder;

	public string NotesLabel => Strings.LabelNotes;

	/// <summary>Writes the fields into the platform and the library; false (dialog stays open) without a name.</summary>
	public bool SavePlatform()
	{
		if (string.IsNullOrWhiteSpace(PlatformTitle))
		{
			MessageBoxManager.ShowError(Window, Strings.ErrorPleaseSpecifyPlatform);
			return false;
		}

		var name = PlatformTitle.Trim();
		Root.DataManager.ReloadIfNeeded();
		if (Platform == null)
		{
			Platform = new Platform(name);
			var parent = new Parent(name, null, null,
				_parent is Platform ? _parent.Name : null,
				_parent is Playlist parentPlaylist ? parentPlaylist.PlaylistId : null,
				_parent is PlatformCategory ? _parent.Name : null);
			Root.DataManager.Parents.TryAdd(parent.Id, parent);
			DataManager.ParentsChanged = true;
		}

		Platform.Name = name;
		Platform.ScrapeAs = string.IsNullOrWhiteSpace(ScrapeAs) ? null : ScrapeAs.Trim();
		Platform.Folder = string.IsNullOrWhiteSpace(Folder) ? null : Folder.Trim();
		Platform.Notes = Notes;
		Root.DataManager.Platforms.TryAdd(name, Platform);
		DataManager.PlatformsChanged = true;
		Root.DataManager.Save();
		return true;
	}

	public void Ok()
	{
		if (SavePlatform())
		{
			Close(true);
		}
	}
}
