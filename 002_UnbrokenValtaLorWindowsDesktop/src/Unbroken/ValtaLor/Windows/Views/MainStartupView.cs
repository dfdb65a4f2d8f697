using System.Windows;

namespace Unbroken.ValtaLor.Windows.Views
{
    /// <summary>The startup screen's window: the one open is Instance; closing it by hand aborts the launch.</summary>
    public class MainStartupView : Window
    {
        public MainStartupView()
        {
            Instance = this;
            Closed += (s, e) =>
            {
                if (Instance == this)
                {
                    IsAborted = true;
                    Instance = null;
                }
            };
        }

        public static MainStartupView Instance { get; private set; }

        public bool IsAborted { get; private set; }

        /// <summary>Closes the window once the game is running (not an abort).</summary>
        public void CloseAndDispose()
        {
            if (Instance == this)
                Instance = null;
            Close();
        }

        /// <summary>Closes the window from any thread when the game has exited.</summary>
        public void ShutDown()
        {
            Dispatcher.Invoke(CloseAndDispose);
        }
    }
}
