using System;
using System.Drawing;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    /// <summary>
    /// Scales WinForms sizes written for 96 DPI to the screen's DPI.
    /// </summary>
    public static class Rendering
    {
        private static float? _dpiRatio;

        /// <summary>The screen's DPI over 96 (1 at 100 % scaling; 1 when no screen can be asked).</summary>
        public static float DpiRatio
        {
            get
            {
                if (_dpiRatio == null)
                {
                    try
                    {
                        using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                        {
                            _dpiRatio = graphics.DpiX > 0 ? graphics.DpiX / 96f : 1f;
                        }
                    }
                    catch (Exception)
                    {
                        _dpiRatio = 1f;
                    }
                }
                return _dpiRatio.Value;
            }
        }

        /// <summary>A size in pixels at 96 DPI, scaled to the screen's DPI.</summary>
        public static int GetDpiRatioValue(int value)
        {
            return (int) Math.Round(value * DpiRatio);
        }
    }
}
