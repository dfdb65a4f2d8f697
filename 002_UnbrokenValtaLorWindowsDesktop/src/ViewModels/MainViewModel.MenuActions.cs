namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// Short forms of main window members that the generic menu actions call (edit; popping the details out is in MainViewModel.Calls).
/// </summary>
public sealed partial class MainViewModel
{
	/// <summary>Shows the background image of the game in the details pane (none when no game is shown).</summary>
	public void UpdateContentBackgroundImage()
	{
		var game = GameDetailsViewModel?.Game;
		UpdateContentBackgroundImage(game?.GetActualRandomBackgroundImagePath(out _));
	}
}
