namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

// The add/edit game pages (after the videos page) that need the EmuMovies search (media), the game controllers dialog and the 3D model
// settings (options), the startup/pause screen settings dialogs (launching) and the game saves (GameSave): this file joins the build with them.
public partial class AddEditGameViewModel
{
	partial void AddWaitingPages()
	{
		var videos = Pages.IndexOf(GetChild<AddEditGameVideosPageViewModel>());
		Pages.Insert(videos + 1, new AddEditGameMediaPageViewModel());
		Pages.Insert(videos + 2, new AddEditGameControllerSupportPageViewModel());
		Pages.Insert(videos + 3, new AddEditGameModelSettingsPageViewModel());
		Pages.Add(new AddEditGameStartupPausePageViewModel());
		Pages.Add(new AddEditGameSavesPageViewModel());
	}
}
