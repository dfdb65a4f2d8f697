using System;
using System.Drawing;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    /// <summary>The screen's scaling for the WinForms windows: sizes laid out at 96 DPI, scaled to the screen's DPI.</summary>
    public static class Rendering
    {
        private static readonly Lazy<float> s_DpiRatio = new Lazy<float>(ReadDpiRatio);

        /// <summary>The screen's DPI over 96 (1 at 100% scaling, 1.5 at 150%).</summary>
        public static float DpiRatio => s_DpiRatio.Value;

        /// <summary>A size in 96-DPI pixels as screen pixels.</summary>
        public static int GetDpiRatioValue(int value) => (int) Math.Round(value * DpiRatio);

        private static float ReadDpiRatio()
        {
            try
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                    return graphics.DpiX > 0 ? graphics.DpiX / 96f : 1f;
            }
            catch (Exception ex) when (ex is OutOfMemoryException || ex is ArgumentException || ex is DllNotFoundException || ex is TypeInitializationException)
            {
                return 1f;
            }
        }
    }
}
