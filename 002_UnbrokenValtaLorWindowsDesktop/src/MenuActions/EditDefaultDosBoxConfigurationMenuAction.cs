/*
 * Opens the default DOSBox configuration file, found under the root folder, in a modal form while
 * a wait cursor shows. If the file does not exist, an error message is shown instead.
 */
using System.IO;
using System.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class EditDefaultDosBoxConfigurationMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // For example, a root folder of C:\App gives C:\App\ThirdParty\DOSBox\dosbox.conf.
                var filePath = Path.Combine(Path.Combine(NamingHelper.RootFolder, "ThirdParty", "DOSBox"), "dosbox.conf");

                if (File.Exists(filePath) == true)
                {
                    // The form is disposed once its modal dialog closes.
                    using (var form = new DosBoxConfigForm(filePath))
                    {
                        form.ShowDialog();
                    }
                }
                else
                {
                    MessageBoxManager.ShowError(Properties.Strings.ErrorDefaultDosBoxConfigurationFileNotFound);
                }
            }
        }

        public static void Go()
        {
            new EditDefaultDosBoxConfigurationMenuAction().OnSelect();
        }
    }
}
