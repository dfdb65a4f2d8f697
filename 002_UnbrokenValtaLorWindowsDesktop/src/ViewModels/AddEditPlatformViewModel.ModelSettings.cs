using System;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

// The platform's default 3D model settings (the model settings view models call back here): this file joins the build
// with ModelSettings and the FlowModel control.
public partial class AddEditPlatformViewModel
{
	/// <summary>Redraws the dialog's 3D box preview with the given settings, showing a game of the platform.</summary>
	public void RefreshBoxModel(ModelSettings settings)
	{
		var game = Root.DataManager.Games.Values.OfType<Game>()
			.FirstOrDefault(g => string.Equals(g.Platform, Platform?.Name, StringComparison.OrdinalIgnoreCase));
		var flowModel = FindVisualChildren<FlowModel>(View)?.FirstOrDefault();
		flowModel?.RedrawModel(game, settings);
	}
}
