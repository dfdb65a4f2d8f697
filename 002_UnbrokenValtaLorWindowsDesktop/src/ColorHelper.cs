using System;
using DrawingColor = System.Drawing.Color;
using MediaColor = System.Windows.Media.Color;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    /// <summary>
    /// Conversions between WinForms (System.Drawing) and WPF colours, and hue / saturation / brightness (HSB, as HSV) sums.
    /// Hue is in degrees (0-360), saturation and brightness from 0 to 1.
    /// </summary>
    public static class ColorHelper
    {
        public static MediaColor ConvertColor(DrawingColor color)
        {
            return MediaColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>The colour with the given alpha in place of its own.</summary>
        public static MediaColor ConvertColor(byte alpha, DrawingColor color)
        {
            return MediaColor.FromArgb(alpha, color.R, color.G, color.B);
        }

        public static DrawingColor ConvertColor(MediaColor color)
        {
            return DrawingColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static MediaColor ChangeAlpha(MediaColor color, byte alpha)
        {
            return MediaColor.FromArgb(alpha, color.R, color.G, color.B);
        }

        /// <summary>The colour's hue and saturation at the given brightness; its alpha is kept.</summary>
        public static MediaColor GetColorAtBrightness(MediaColor color, double brightness)
        {
            GetHsbFromColor(color, out var hue, out var saturation, out _);
            return ChangeAlpha(GetColorFromHsb(hue, saturation, brightness), color.A);
        }

        public static void GetHsbFromColor(MediaColor color, out double hue, out double saturation, out double brightness)
        {
            var r = color.R / 255.0;
            var g = color.G / 255.0;
            var b = color.B / 255.0;
            var max = Math.Max(r, Math.Max(g, b));
            var min = Math.Min(r, Math.Min(g, b));
            var delta = max - min;

            brightness = max;
            saturation = max == 0 ? 0 : delta / max;
            if (delta == 0)
            {
                hue = 0;
            }
            else if (max == r)
            {
                hue = 60 * (((g - b) / delta + 6) % 6);
            }
            else if (max == g)
            {
                hue = 60 * ((b - r) / delta + 2);
            }
            else
            {
                hue = 60 * ((r - g) / delta + 4);
            }
        }

        /// <summary>An opaque colour from hue, saturation and brightness; saturation and brightness are held to 0-1.</summary>
        public static MediaColor GetColorFromHsb(double hue, double saturation, double brightness)
        {
            saturation = Clamp(saturation);
            brightness = Clamp(brightness);
            hue = ((hue % 360) + 360) % 360;

            var chroma = brightness * saturation;
            var x = chroma * (1 - Math.Abs((hue / 60) % 2 - 1));
            var m = brightness - chroma;
            double r, g, b;
            switch ((int)(hue / 60))
            {
                case 0: r = chroma; g = x; b = 0; break;
                case 1: r = x; g = chroma; b = 0; break;
                case 2: r = 0; g = chroma; b = x; break;
                case 3: r = 0; g = x; b = chroma; break;
                case 4: r = x; g = 0; b = chroma; break;
                default: r = chroma; g = 0; b = x; break;
            }
            return MediaColor.FromRgb(ToByte(r + m), ToByte(g + m), ToByte(b + m));
        }

        private static double Clamp(double value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }

        private static byte ToByte(double value)
        {
            return (byte)Math.Round(Clamp(value) * 255);
        }
    }
}
