/*
 * Shows the cloud connect dialog under a wait cursor. OnSelect queues that work through
 * Threading.PriorityQueue and shows the dialog through Threading.Invoke. The static Invoke skips
 * the queueing step, so the wait cursor stays up on the caller's thread until the dialog closes.
 */
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class CloudConnectMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			Threading.PriorityQueue(delegate
			{
				using (new WaitCursor())
				{
					Threading.Invoke(delegate
					{
						new WindowManager().ShowDialog(new CloudConnectViewModel());
					});
				}
			});
		}

		public static void Go()
		{
			new CloudConnectMenuAction().OnSelect();
		}

		public static void Invoke()
		{
			using (new WaitCursor())
			{
				Threading.Invoke(delegate
				{
					new WindowManager().ShowDialog(new CloudConnectViewModel());
				});
			}
		}
	}
}
