/*
 * Shows one welcome form sized and placed over the main window, or brings back the one already
 * open. The form is kept in a static field, so all instances share it. Nothing is shown when
 * Root.IsLinuxWine is true.
 */
using Root = Unbroken.ValtaLor.Windows.Root;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Desktop.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
  public class WelcomeMenuAction : MenuActionBase
  {
    private static WelcomeForm welcomeForm;

    public override void OnSelect()
    {
      if (Root.IsLinuxWine)
        return;
      using (new WaitCursor())
      {
        // A new form is built when none exists yet or the previous one is no longer visible.
        // Otherwise the existing form is restored from minimized and activated.
        if (WelcomeMenuAction.welcomeForm == null || !((System.Windows.Forms.Control) WelcomeMenuAction.welcomeForm).Visible)
        {
          // The main view's top-left corner is converted to screen coordinates, and its width and
          // height go through Rendering.GetDpiRatioValue. The constructor takes Y before X.
          System.Windows.Point point = ((System.Windows.Media.Visual) App.MainView).PointToScreen(new System.Windows.Point(0.0, 0.0));
          WelcomeMenuAction.welcomeForm = new WelcomeForm(Root.DataManager, Rendering.GetDpiRatioValue((int) ((System.Windows.FrameworkElement) App.MainView).Width), Rendering.GetDpiRatioValue((int) ((System.Windows.FrameworkElement) App.MainView).Height), (int) point.Y, (int) point.X);
          ((System.Windows.Forms.Control) WelcomeMenuAction.welcomeForm).Show();
        }
        else
        {
          if (WelcomeMenuAction.welcomeForm.WindowState == System.Windows.Forms.FormWindowState.Minimized)
            WelcomeMenuAction.welcomeForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
          WelcomeMenuAction.welcomeForm.Activate();
        }
      }
    }

    public static void Go()
    {
      new WelcomeMenuAction().OnSelect();
    }
  }
}
