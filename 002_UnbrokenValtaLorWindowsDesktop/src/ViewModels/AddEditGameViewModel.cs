using System;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The add/edit game dialog: shows its pages one at a time (chosen in a list), and on Save checks every page,
/// lets every page write its fields into the game, adds a new game to the library and saves the library.
/// </summary>
public partial class AddEditGameViewModel : DialogViewModelBase
{
	private readonly PageViews _pageViews = new();
	private AddEditGamePageViewModelBase _selectedPageViewModel;

	/// <summary>Adds a new game, on the given platform when one is given.</summary>
	public AddEditGameViewModel(string platform)
		: this(new Game { Platform = platform ?? string.Empty }, true)
	{
	}

	/// <summary>Edits the given game (or adds it when isAddingGame).</summary>
	public AddEditGameViewModel(Game game, bool isAddingGame = false, bool openedFromGameDetails = false)
	{
		Game = game ?? new Game();
		IsAddingGame = isAddingGame;
		OpenedFromGameDetails = openedFromGameDetails;

		Pages = new BindableCollection<AddEditGamePageViewModelBase>
		{
			new AddEditGameMetadataPageViewModel(),
			new AddEditGameScummVmPageViewModel(),
			new AddEditGameAlternateNamePageViewModel(),
			new AddEditGameCustomFieldsPageViewModel(),
			new AddEditGameImagesPageViewModel(),
			new AddEditGameVideosPageViewModel(),
		};
		AddMainWindowPages();
		AddWaitingPages();

		foreach (var page in Pages)
		{
			page.OnFormLoad(this);
		}

		SelectedPageViewModel = Pages.FirstOrDefault();
	}

	public Game Game { get; }

	public bool IsAddingGame { get; }

	/// <summary>True when the dialog was opened from the game details panel.</summary>
	public bool OpenedFromGameDetails { get; }

	public string Title => string.IsNullOrWhiteSpace(Game.Title) ? string.Empty : Game.Title;

	public BindableCollection<AddEditGamePageViewModelBase> Pages { get; }

	public AddEditGamePageViewModelBase SelectedPageViewModel
	{
		get => _selectedPageViewModel;
		set
		{
			if (_selectedPageViewModel == value)
			{
				return;
			}

			_selectedPageViewModel?.OnPageLeave();
			_selectedPageViewModel = value;
			_selectedPageViewModel?.OnPageEnter();
			NotifyOfPropertyChange(() => SelectedPageViewModel);
			NotifyOfPropertyChange(() => SelectedPageView);
		}
	}

	/// <summary>The view of the selected page.</summary>
	public UIElement SelectedPageView => _selectedPageViewModel == null ? null : _pageViews.Get(_selectedPageViewModel);

	/// <summary>The page of the given type.</summary>
	public T GetChild<T>() where T : AddEditGamePageViewModelBase
	{
		return Pages.OfType<T>().FirstOrDefault();
	}

	/// <summary>
	/// Checks all pages (the first failing page is shown and the dialog stays open), writes them into the game
	/// and saves the library; returns false when a page refused its values.
	/// </summary>
	public bool SaveGame()
	{
		foreach (var page in Pages)
		{
			if (!page.ValidateValues())
			{
				SelectedPageViewModel = page;
				return false;
			}
		}

		foreach (var page in Pages)
		{
			page.Save(Game);
		}

		Game.DateModified = DateTime.Now;

		Root.DataManager.ReloadIfNeeded();
		DataManagerBase.MarkGamePlatformChanged(Game);
		Root.DataManager.Games[Game.Id] = Game;

		Root.DataManager.Save();
		return true;
	}

	/// <summary>The OK button: saves and closes the dialog with true.</summary>
	public void Ok()
	{
		using (new WaitCursor())
		{
			if (!SaveGame())
			{
				return;
			}
		}

		OnGameSaved();
		Close(true);
	}

	// The pages whose files wait for other parts of the program (media, controllers, 3D model settings, startup/pause screens): AddEditGameViewModel.WaitingPages.cs.
	partial void AddWaitingPages();

	// The pages that use the main window (launching, root folder, emulation, DOSBox, additional applications): AddEditGameViewModel.MainWindow.cs.
	partial void AddMainWindowPages();

	// Shows the saved game in the main window: AddEditGameViewModel.MainWindow.cs.
	partial void OnGameSaved();
}
