/*
 * Opens the Games folder under NamingHelper.RootFolder in the shell, creating the folder first if
 * it is missing.
 */
using System.Diagnostics;
using System.IO;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions;

public class OpenValtaLorGamesFolderMenuAction
    : MenuActionBase
{
    public override void OnSelect()
    {
        var path = Path.Combine(NamingHelper.RootFolder, "Games");
        if (!Directory.Exists(path))
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch
            {
                // If the folder cannot be created, the action ends without opening anything or
                // showing an error.
                return;
            }
        }

        // UseShellExecute lets the shell open the directory instead of trying to run it as a
        // program.
        Process.Start(new ProcessStartInfo(path) {UseShellExecute = true});
    }

    public static void Go()
    {
        new OpenValtaLorGamesFolderMenuAction()
            .OnSelect();
    }
}
