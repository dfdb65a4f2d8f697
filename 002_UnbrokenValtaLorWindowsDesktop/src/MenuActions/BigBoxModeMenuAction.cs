/*
 * Switches to BigBox mode by setting BigBoxOnClose and closing the main view model. This happens
 * only for premium members, or for users who pick the trial option, and only when no other task is
 * running.
 */
using System.ComponentModel;
using System.Globalization;
using ValtaLor.Identifiers;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class BigBoxModeMenuAction : MenuActionBase
    {
        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                // Non-premium users get three choices. Yes opens the premium web page and stops.
                // No, the second (trial) button, goes on to the switch. Any other result stops.
                if (!MembershipHelper.IsPremium())
                {
                    var result = MessageBoxManager.PromptYesNoCancel(Strings.MessageBigBoxIsPremiumOnly,
                        Strings.LabelLearnMore, Strings.LabelStartTrial, Strings.LabelCancel);
                    if (result == MessageBoxResult.Yes)
                    {
                        try
                        {
                            Root.OpenWebLink("http://www.premium-store.example/premium");
                        }
                        catch (Win32Exception ex)
                        {
                            MessageBoxManager.ShowError(string.Format(CultureInfo.CurrentCulture,
                                Strings.ErrorCouldNotOpenWebsite, ex.Message));
                        }

                        return;
                    }

                    if (result != MessageBoxResult.No)
                        return;
                }

                if (!App.MainViewModel.WorkingVisible)
                {
                    // The flag is set before Close so it is already true while the close runs.
                    App.MainViewModel.BigBoxOnClose = true;
                    App.MainViewModel.Close(true);
                }
                else
                    MessageBoxManager.ShowError(Strings.ErrorWaitBeforeSwitchingToBigBox);
            }
        }

        public static void Go()
        {
            new BigBoxModeMenuAction().OnSelect();
        }
    }
}
