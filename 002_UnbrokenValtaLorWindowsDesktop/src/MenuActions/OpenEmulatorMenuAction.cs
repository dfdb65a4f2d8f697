/*
 * Starts a configured emulator's executable from its own folder. It shows an error when the file
 * no longer exists or Windows refuses to start it. A null emulator makes selection a no-op.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class OpenEmulatorMenuAction : MenuActionBase
	{
		#region Public Methods

		public OpenEmulatorMenuAction(Emulator emulator)
		{
			Emulator = emulator;
		}

		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				if (Emulator != null)
				{
					// The stored path goes through FileHelper.GetFullPath before File.Exists
					// checks it.
					var path = FileHelper.GetFullPath(Emulator.ApplicationPath);
					if (File.Exists(path))
					{
						var currentDirectory = Path.GetDirectoryName(path);
						// The current directory is switched only when the path has a folder part.
						if (!string.IsNullOrEmpty(currentDirectory))
							Directory.SetCurrentDirectory(currentDirectory);
						try
						{
							Process.Start(path);
						}
						catch (System.ComponentModel.Win32Exception e)
						{
							MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.ErrorEmulatorCouldNotBeStarted, e.Message));
						}
					}
					else
						MessageBoxManager.ShowError(Strings.ErrorEmulatorNoLongerExists);
				}
			}
		}

		#endregion

		#region Variables

		private readonly Emulator Emulator;

		#endregion
	}
}
