/*
 * Starts the bundled DOSBox executable with the -noconsole argument, after making its folder the
 * current directory of the process.
 */
using Caliburn.Micro;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using MsgBox = System.Windows.Forms.MessageBox;
using MsgBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MsgBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MsgBoxResult = System.Windows.Forms.DialogResult;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class OpenDosBoxMenuAction : MenuActionBase
	{
		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				var dosboxExecutable = FileHelper.GetFullPath(@"ThirdParty\DOSBox\DOSBox.exe");
				var dosboxDirectory = Path.GetDirectoryName(dosboxExecutable);
				// An empty directory name means there is no usable folder, so nothing is started.
				if (string.IsNullOrEmpty(dosboxDirectory))
					return;
				// This changes the current directory for the whole process. The new DOSBox process
				// inherits it as its working directory.
				Directory.SetCurrentDirectory(dosboxDirectory);
				Process.Start(dosboxExecutable, @"-noconsole");
			}
		}

		public static void Go()
		{
			new OpenDosBoxMenuAction().OnSelect();
		}
	}
}
