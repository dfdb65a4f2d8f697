using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	/// <summary>Switches the content from the list back to the images (boxes) view; the counterpart of ListViewMenuAction.</summary>
	public class ImagesViewMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			if (App.MainViewModel.ListView)
			{
				using (new WaitCursor())
				{
					App.MainViewModel.ListView = false;
					App.MainViewModel.SideBarViewModel.Repopulate(listView: false, force: false);
				}
			}
		}

		public static void Go()
		{
			new ImagesViewMenuAction().OnSelect();
		}
	}
}
