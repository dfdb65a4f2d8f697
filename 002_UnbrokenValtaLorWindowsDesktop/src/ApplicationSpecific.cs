using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    /// <summary>The desktop program's answers to launching questions (Root.ApplicationSpecific): message boxes.</summary>
    public class ApplicationSpecific
    {
        public void ShowEmulatorNotConfiguredMessage(Game game)
        {
            MessageBoxManager.ShowInfo(Strings.ErrorPleaseEditGameAndChooseApplication);
        }

        /// <summary>Asks whether to launch although dependency files are missing; true stops the launch.</summary>
        public bool ShouldStopForMissingDependencies(Game game)
        {
            return MessageBoxManager.PromptYesNo(Strings.MessageMissingDependenciesStillShouldProceed, MessageBoxResult.No) != MessageBoxResult.Yes;
        }
    }
}
