/*
 * Toggles music shuffling by flipping MainViewModel.ShuffleMusic under a wait cursor.
 */
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ShuffleMusicMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				App.MainViewModel.ShuffleMusic = !App.MainViewModel.ShuffleMusic;
			}
		}

		public static void Go()
		{
			new ShuffleMusicMenuAction().OnSelect();
		}
	}
}
