using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The add/edit playlist dialog: edits the playlist's name; OK writes it into the playlist and, for a new playlist
/// made under a sidebar item, records that parent in the library. The callers add the playlist and save the library.
/// </summary>
public class AddEditPlaylistViewModel : DialogViewModelBase
{
	private readonly IPlatform _parent;
	private string _name;

	/// <summary>Edits the given playlist (a new one made by the caller, or an existing one).</summary>
	public AddEditPlaylistViewModel(Playlist playlist)
	{
		Playlist = playlist ?? new Playlist();
		_name = Playlist.Name ?? string.Empty;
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

	public string Title => Playlist.Name ?? string.Empty;

	public void Ok()
	{
		if (string.IsNullOrWhiteSpace(Name))
		{
			return;
		}

		Playlist.Name = Name.Trim();
		if (string.IsNullOrWhiteSpace(Playlist.NestedName))
		{
			Playlist.NestedName = Playlist.Name;
		}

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
