/*
 * Launches the ScummVM executable that FileHelper.GetFullPath resolves from a relative path,
 * passing --no-console.
 */
using System.Diagnostics;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions;

public class OpenScummVmMenuAction
    : MenuActionBase
{
    public override void OnSelect()
    {
        // The WaitCursor scope covers only the start call, not the life of the process.
        using (new WaitCursor())
        {
            Process.Start(FileHelper.GetFullPath(@"ThirdParty\ScummVM\scummvm.exe"), "--no-console");
        }
    }

    public static void Go()
    {
        new OpenScummVmMenuAction()
            .OnSelect();
    }
}
