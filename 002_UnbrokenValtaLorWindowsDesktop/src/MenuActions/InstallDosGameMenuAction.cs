using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// Installs an MS-DOS game from its installation files: DOSBox starts with the MS-DOS games folder as drive C: and the
    /// chosen folder of installation files as drive D: (where the user runs the installer); when DOSBox closes, the MS-DOS
    /// import wizard opens for the installed game.
    /// </summary>
    public class InstallDosGameMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            if (App.MainViewModel.WorkingVisible && !BulkImageDownloader.ProcessingQueue)
            {
                MessageBoxManager.ShowError(Strings.ErrorExistingProcessRunningWaitToImport);
                return;
            }

            new BrowseFolderCommand(Install, null).Execute(null);
        }

        public static void Go()
        {
            new InstallDosGameMenuAction().OnSelect();
        }

        private static void Install(string installFilesFolder)
        {
            if (string.IsNullOrWhiteSpace(installFilesFolder) || !Directory.Exists(installFilesFolder))
                return;

            var gamesFolder = (Root.DataManager.GetPlatformByName("MS-DOS") as Platform ?? new Platform("MS-DOS")).GetGamesFolderPath(true);
            Directory.CreateDirectory(gamesFolder);

            var dosBoxPath = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox", "DOSBox.exe");
            var arguments = string.Format(CultureInfo.InvariantCulture, "-noconsole -c \"mount c \\\"{0}\\\"\" -c \"mount d \\\"{1}\\\" -t cdrom\" -c \"d:\"",
                gamesFolder.TrimEnd('\\', '/'), installFilesFolder.TrimEnd('\\', '/'));
            try
            {
                var process = Process.Start(new ProcessStartInfo(dosBoxPath, arguments) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(dosBoxPath) });
                if (process == null)
                    return;

                process.EnableRaisingEvents = true;
                process.Exited += (s, e) => Threading.Invoke(ImportDosGamesMenuAction.Go, DispatcherPriority.Input);
            }
            catch (Exception e)
            {
                Root.Logging.PublishIgnoredException(e);
                MessageBoxManager.ShowError(e.Message);
            }
        }
    }
}
