namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

// The main window's part of the add/edit game dialog: this file joins the build with App.MainViewModel and App.MainView.
public partial class AddEditGameViewModel
{
	partial void AddMainWindowPages()
	{
		var metadata = Pages.IndexOf(GetChild<AddEditGameMetadataPageViewModel>());
		Pages.Insert(metadata + 1, new AddEditGameLaunchingPageViewModel());
		Pages.Insert(metadata + 2, new AddEditGameRootFolderPageViewModel());
		Pages.Insert(metadata + 3, new AddEditGameEmulationPageViewModel());
		Pages.Insert(metadata + 4, new AddEditGameDosBoxPageViewModel());
		Pages.Insert(Pages.IndexOf(GetChild<AddEditGameScummVmPageViewModel>()) + 1, new AddEditGameAdditionalAppsPageViewModel());
	}

	partial void OnGameSaved()
	{
		App.MainViewModel?.SideBarViewModel?.Repopulate(true);
	}
}
