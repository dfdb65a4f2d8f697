using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// Global keyboard keys while a game runs: a low-level keyboard hook that opens the pause screen on the pause key
    /// and saves a picture of the screen on the screenshot key. Keys are WPF Key values as Options keeps them, modifiers are
    /// <see cref="Keys"/> modifier flags (0 for none); a key of 0 is off.
    /// </summary>
    public static class KeyboardAutomation
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        private static IntPtr m_Hook = IntPtr.Zero;
        private static LowLevelKeyboardProc m_Proc;
        private static Keys m_PauseKey;
        private static Keys m_ScreenshotKey;
        private static Action m_Pause;
        private static Func<bool> m_PauseValid;

        /// <summary>
        /// Sets the keys and (re)installs the hook. The desktop program has no exit keys: it passes false and zeros for
        /// <paramref name="exitEnabled"/> through <paramref name="exitHoldSeconds"/>, which are kept for the signature its callers use.
        /// </summary>
        public static void Initialize(bool exitEnabled, int exitKey, int exitModifiers, int exitHoldKey, int exitHoldModifiers, int exitHoldSeconds,
            int pauseKey, int pauseModifiers, Action pause, Func<bool> pauseValid, int screenshotKey, int screenshotModifiers)
        {
            m_PauseKey = ToKeys(pauseKey, pauseModifiers);
            m_ScreenshotKey = ToKeys(screenshotKey, screenshotModifiers);
            m_Pause = pause;
            m_PauseValid = pauseValid;

            var wanted = m_PauseKey != Keys.None || m_ScreenshotKey != Keys.None;
            if (wanted && m_Hook == IntPtr.Zero)
            {
                try
                {
                    m_Proc = HookCallback;
                    using var module = Process.GetCurrentProcess().MainModule;
                    m_Hook = SetWindowsHookEx(WH_KEYBOARD_LL, m_Proc, GetModuleHandle(module?.ModuleName), 0);
                }
                catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
                {
                    m_Hook = IntPtr.Zero;
                }
            }
            else if (!wanted && m_Hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(m_Hook);
                m_Hook = IntPtr.Zero;
            }
        }

        /// <summary>A key as the options pages keep it (WPF's Key, 0 for none) with its modifiers, as the hook reads keys.</summary>
        internal static Keys ToKeys(int key, int modifiers) =>
            key == 0 ? Keys.None : (Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey((System.Windows.Input.Key)key) | (Keys)modifiers;

        /// <summary>The key with the modifiers held now, as one <see cref="Keys"/> value.</summary>
        internal static Keys WithModifiers(Keys key, Keys modifiers) => key | (modifiers & Keys.Modifiers);

        private static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && (wParam == (IntPtr)WM_KEYDOWN || wParam == (IntPtr)WM_SYSKEYDOWN))
            {
                var pressed = WithModifiers((Keys)Marshal.ReadInt32(lParam), Control.ModifierKeys);
                if (m_PauseKey != Keys.None && pressed == m_PauseKey && (m_PauseValid?.Invoke() ?? false))
                {
                    Threading.Invoke(() => m_Pause?.Invoke());
                    return (IntPtr)1;
                }
                if (m_ScreenshotKey != Keys.None && pressed == m_ScreenshotKey)
                {
                    Threading.Queue(() => SaveScreenshot(Path.Combine(NamingHelper.RootFolder, "Screenshots")));
                }
            }
            return CallNextHookEx(m_Hook, nCode, wParam, lParam);
        }

        /// <summary>Saves a picture of the primary screen as a PNG file named by the time into the folder; returns its path.</summary>
        internal static string SaveScreenshot(string folder)
        {
            try
            {
                var bounds = Screen.PrimaryScreen.Bounds;
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + ".png");
                using var bitmap = new Bitmap(bounds.Width, bounds.Height);
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                bitmap.Save(path, ImageFormat.Png);
                return path;
            }
            catch (Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex);
                return null;
            }
        }
    }
}
