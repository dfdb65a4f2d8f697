using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// The add/edit emulator dialog: shows its pages one at a time (chosen in a list); OK checks every page and lets every
/// page write its fields into the emulator. An emulator already in the library is saved with it; a new one is added by
/// the callers (which then save).
/// </summary>
public partial class AddEditEmulatorViewModel : DialogViewModelBase
{
	private readonly PageViews _pageViews = new();
	private AddEditEmulatorPageViewModelBase _selectedPageViewModel;

	/// <summary>Adds a new emulator set up for the given platform.</summary>
	public AddEditEmulatorViewModel(string platform, bool isAddingEmulator)
		: this(null, platform)
	{
	}

	/// <summary>Edits the given emulator, opening the platform pages on the given platform.</summary>
	public AddEditEmulatorViewModel(Emulator emulator, string openToPlatform = null)
	{
		Emulator = emulator ?? new Emulator();
		IsAddingEmulator = emulator == null;
		OpenToPlatform = openToPlatform;

		Pages = new BindableCollection<AddEditEmulatorPageViewModelBase>
		{
			new AddEditEmulatorDetailsPageViewModel(),
			new AddEditEmulatorPlatformsPageViewModel(),
			new AddEditEmulatorPauseScreenPageViewModel(),
			new AddEditEmulatorAutoHotkeyPageViewModel(Strings.LabelEmulatorAutoHotkeyScript, LocalDbEmulator.GetAutoHotkeyScript,
				() => Emulator.AutoHotkeyScript, script => Emulator.AutoHotkeyScript = script, isPauseScript: false),
		};
		AddWaitingPages();

		foreach (var page in Pages)
		{
			page.OnFormLoad(this);
		}

		SelectedPageViewModel = Pages.FirstOrDefault();
	}

	public Emulator Emulator { get; }

	public bool IsAddingEmulator { get; }

	/// <summary>The platform the dialog was opened for (a new emulator gets it as its first platform).</summary>
	public string OpenToPlatform { get; }

	public string Title => Emulator.Title ?? string.Empty;

	public BindableCollection<AddEditEmulatorPageViewModelBase> Pages { get; }

	public AddEditEmulatorPageViewModelBase SelectedPageViewModel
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

	public UIElement SelectedPageView => _selectedPageViewModel == null ? null : _pageViews.Get(_selectedPageViewModel);

	/// <summary>The page of the given type.</summary>
	public T GetChild<T>() where T : AddEditEmulatorPageViewModelBase
	{
		return Pages.OfType<T>().FirstOrDefault();
	}

	/// <summary>Checks all pages (the first failing one is shown) and writes them into the emulator; false when a page refused its values.</summary>
	public bool SaveEmulator()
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
			page.Save(Emulator);
		}

		if (!IsAddingEmulator && Root.DataManager.Emulators.ContainsKey(Emulator.Id))
		{
			Root.DataManager.Save();
		}

		return true;
	}

	public void Ok()
	{
		using (new WaitCursor())
		{
			if (!SaveEmulator())
			{
				return;
			}
		}

		Close(true);
	}

	// The dependency (BIOS) files page, which needs the emulator integrations: AddEditEmulatorViewModel.WaitingPages.cs.
	partial void AddWaitingPages();
}
