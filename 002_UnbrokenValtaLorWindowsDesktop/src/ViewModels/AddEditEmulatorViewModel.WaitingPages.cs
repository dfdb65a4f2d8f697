namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

// The add/edit emulator page that needs EmulatorDependencies and Root.GetBestEmulatorController (emulator
// integrations): this file joins the build with them.
public partial class AddEditEmulatorViewModel
{
	partial void AddWaitingPages()
	{
		Pages.Insert(Pages.IndexOf(GetChild<AddEditEmulatorPlatformsPageViewModel>()) + 1, new AddEditEmulatorDependenciesPageViewModel(OpenToPlatform));
	}
}
