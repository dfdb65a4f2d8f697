using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The add/edit platform category dialog: edits the category's name; OK writes it into the category (a new one for
/// an add) and, for a new category made under a sidebar item, records that parent in the library. The callers add
/// the category and save the library.
/// </summary>
public class AddEditPlatformCategoryViewModel : DialogViewModelBase
{
	private readonly IPlatform _parent;
	private string _name;

	public AddEditPlatformCategoryViewModel(PlatformCategory category, IPlatform parent = null)
	{
		Category = category;
		_parent = parent;
		_name = category?.Name ?? string.Empty;
	}

	/// <summary>The edited category; for an add, the new category once OK was pressed.</summary>
	public PlatformCategory Category { get; private set; }

	public string Name
	{
		get => _name;
		set
		{
			_name = value ?? string.Empty;
			NotifyOfPropertyChange(() => Name);
		}
	}

	public string Title => Category?.Name ?? string.Empty;

	public void Ok()
	{
		if (string.IsNullOrWhiteSpace(Name))
		{
			return;
		}

		var name = Name.Trim();
		if (Category == null)
		{
			Category = new PlatformCategory(name) { NestedName = name };
			var parent = new Parent(null, null, name,
				_parent is Platform ? _parent.Name : null,
				_parent is Playlist parentPlaylist ? parentPlaylist.PlaylistId : null,
				_parent is PlatformCategory ? _parent.Name : null);
			Root.DataManager.Parents.TryAdd(parent.Id, parent);
			DataManager.ParentsChanged = true;
		}
		else
		{
			if (Category.NestedName == Category.Name)
			{
				Category.NestedName = name;
			}

			Category.Name = name;
		}

		Close(true);
	}
}
