using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// Short forms of main window members that the generic menu actions call (edit, pop out game details).
/// </summary>
public sealed partial class MainViewModel
{
	private const double DefaultPoppedOutDetailsWidth = 460;

	/// <summary>Shows the background image of the game in the details pane (none when no game is shown).</summary>
	public void UpdateContentBackgroundImage()
	{
		var game = GameDetailsViewModel?.Game;
		UpdateContentBackgroundImage(game?.GetActualRandomBackgroundImagePath(out _));
	}

	/// <summary>Pops the game details out into their own window, as wide as the details pane and as tall as the main window.</summary>
	public void PopOutGameDetails()
	{
		var window = Application.Current?.MainWindow;
		var width = GameDetailsWidth > 0 ? GameDetailsWidth : DefaultPoppedOutDetailsWidth;
		var height = window != null && window.ActualHeight > 0 ? window.ActualHeight : 720;
		PopOutGameDetails(height, width);
	}

	/// <summary>Pops the game details out into a window of the given size, beside the main window's right edge (inside the screen).</summary>
	public void PopOutGameDetails(double height, double width)
	{
		var window = Application.Current?.MainWindow;
		var left = window != null ? window.Left + window.ActualWidth - width : 0;
		var top = window != null ? window.Top : 0;
		left = System.Math.Max(SystemParameters.VirtualScreenLeft, System.Math.Min(left, SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - width));
		top = System.Math.Max(SystemParameters.VirtualScreenTop, top);
		PopOutGameDetails(left, top, width, height, false);
	}
}
