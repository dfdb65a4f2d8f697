namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

// The add/edit game pages that need the EmuMovies search (media), the game controllers dialog and the 3D model
// settings (options) and the startup/pause screen settings dialogs (launching): this file joins the build with them.
public partial class AddEditGameViewModel
{
	partial void AddWaitingPages()
	{
		var customFields = Pages.IndexOf(GetChild<AddEditGameCustomFieldsPageViewModel>());
		Pages.Insert(customFields + 1, new AddEditGameMediaPageViewModel());
		Pages.Insert(customFields + 2, new AddEditGameControllerSupportPageViewModel());
		Pages.Insert(customFields + 3, new AddEditGameModelSettingsPageViewModel());
		Pages.Add(new AddEditGameStartupPausePageViewModel());
	}
}
