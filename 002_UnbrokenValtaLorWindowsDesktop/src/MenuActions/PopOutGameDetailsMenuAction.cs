/*
 * Opens the game details in a separate window when premium features are on; otherwise it asks a
 * yes/no question and, on yes, opens the premium web page. The two Go overloads differ only in
 * that the second passes a requested size.
 */
using System.Windows;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public static class PopOutGameDetailsMenuAction
    {
        public static void Go()
        {
            if (Runtime.PremiumFeatures)
            {
                App.MainViewModel.PopOutGameDetails();
            }
            else
            {
                if (MessageBoxManager.PromptYesNo(Properties.Strings.MessageDetailsPopOutPremium) == MessageBoxResult.Yes)
                {
                    Root.OpenWebLink("https://www.product.example/premium");
                }
            }
        }

        public static void Go(Size size)
        {
            if (Runtime.PremiumFeatures)
            {                
                // The size goes in as height first, then width.
                App.MainViewModel.PopOutGameDetails(size.Height, size.Width);
            }
            else
            {
                if (MessageBoxManager.PromptYesNo(Properties.Strings.MessageDetailsPopOutPremium) == MessageBoxResult.Yes)
                {
                    Root.OpenWebLink("https://www.product.example/premium");
                }
            }
        }
    }
}
