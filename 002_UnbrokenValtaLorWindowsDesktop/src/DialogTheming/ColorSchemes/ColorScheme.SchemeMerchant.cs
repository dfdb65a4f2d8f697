/*
 * Builds a WPF ResourceDictionary of theme colors from five base colors, deriving each shade by
 * scaling hue, saturation and brightness values through ColorHelper. GetResourceDictionary reads
 * the base colors and ContrastMultiplier and checks IsDarkTheme on the background. It then routes
 * each derived shade through AdjustBrightness or AdjustSaturationAndBrightness, which scale their
 * factors by ContrastMultiplier, multiplying on dark themes and dividing on light ones. Building a
 * dictionary also publishes the instance through the static Current, so set the base colors and
 * multiplier before calling it.
 */
using System.Windows;
using System.Windows.Media;
using Unbroken.ValtaLor.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.DialogTheming.ColorSchemes
{
    public class ColorScheme
    {
        /// <summary>
        /// Shared across instances and assigned only in GetResourceDictionary, so it holds the
        /// scheme whose dictionary was built last and is null until then.
        /// </summary>
        private static ColorScheme _current;
        private Color _accentColor;
        private Color _highlightColor;
        private Color _backgroundColor;
        private Color _borderColor;
        private Color _foregroundColor;
        /// <summary>
        /// Scales how far every factor strays from 1; at 0 every factor becomes 1, and each derived
        /// shade gets its base color's hue, saturation and brightness.
        /// </summary>
        private double _contrastMultiplier;

        public static ColorScheme Current
        {
            get => _current;
            private set => _current = value;
        }

        public Color AccentColor
        {
            get => _accentColor;
            set => _accentColor = value;
        }
        public Color HighlightColor
        {
            get => _highlightColor;
            set => _highlightColor = value;
        }
        public Color BackgroundColor
        {
            get => _backgroundColor;
            set => _backgroundColor = value;
        }

        public Color BorderColor
        {
            get => _borderColor;
            set => _borderColor = value;
        }

        public Color ForegroundColor
        {
            get => _foregroundColor;
            set => _foregroundColor = value;
        }

        public double ContrastMultiplier
        {
            get => _contrastMultiplier;
            set => _contrastMultiplier = value;
        }

        /// <summary>
        /// Recomputed from BackgroundColor on each read, so changing the background can flip the
        /// direction every derived shade moves.
        /// </summary>
        public bool IsDarkTheme
        {
            get
            {
                ColorHelper.GetHsbFromColor(BackgroundColor, out _, out _, out double brightness);
                return brightness < 0.5;
            }
        }

        public ResourceDictionary GetResourceDictionary()
        {
            // This instance becomes the shared Current as soon as a dictionary is requested,
            // before any color is computed.
            Current = this;

            ResourceDictionary resource = new();

            // ResourceDictionary.Add throws on a duplicate key, so every Colors key used below
            // must be distinct.
            resource.Add(Colors.AccentColor, AccentColor);
            resource.Add(Colors.AccentHighlightColor, AdjustBrightness(AccentColor, 1.2414));
            resource.Add(Colors.AccentIntenseHighlightColor, AdjustBrightness(AccentColor, 1.3793));
            resource.Add(Colors.AccentIntenseHighlightBorderColor, AdjustBrightness(AccentColor, 1.3793));
            resource.Add(Colors.AccentInteractionColor, AdjustBrightness(AccentColor, 1.1207));
            resource.Add(Colors.AccentInteractionBorderColor, AdjustBrightness(AccentColor, 1.1207));
            resource.Add(Colors.AccentInteractionForegroundColor, AdjustBrightness(ForegroundColor, 1.0638));

            resource.Add(Colors.Layer0BackgroundColor, BackgroundColor);
            resource.Add(Colors.Layer0BorderColor, BorderColor);
            resource.Add(Colors.Layer1BackgroundColor, AdjustSaturationAndBrightness(BackgroundColor, 1.0526, 1.5000));
            resource.Add(Colors.Layer1BorderColor, AdjustSaturationAndBrightness(BorderColor, 1.1053, 1.8500));
            resource.Add(Colors.Layer1HighlightColor, HighlightColor);
            resource.Add(Colors.Layer1HighlightBorderColor, AdjustSaturationAndBrightness(HighlightColor, 0.9545, 1.4737));
            resource.Add(Colors.Layer1IntenseHighlightColor, AdjustSaturationAndBrightness(HighlightColor, 0.9545, 1.1842));
            resource.Add(Colors.Layer1IntenseHighlightBorderColor, AdjustSaturationAndBrightness(HighlightColor, 0.5455, 1.9737));

            resource.Add(Colors.Layer2BackgroundColor, AdjustSaturationAndBrightness(BackgroundColor, 1.1053, 1.2500));
            // The factor is picked per theme so the border darkens either way: dark themes
            // multiply brightness by 0.95 and light ones divide it by 1.75, so with
            // ContrastMultiplier 1 a light brightness of 0.9 becomes about 0.51.
            resource.Add(Colors.Layer2BorderColor, AdjustSaturationAndBrightness(BorderColor, 1.0000, IsDarkTheme ? 0.95 : 1.75));
            resource.Add(Colors.Layer2HighlightColor, AdjustSaturationAndBrightness(HighlightColor, 0.9091, 0.7895));
            resource.Add(Colors.Layer2HighlightBorderColor, AdjustSaturationAndBrightness(HighlightColor, 1.0000, 1.1579));
            resource.Add(Colors.Layer2IntenseHighlightColor, AdjustSaturationAndBrightness(HighlightColor, 0.8636, 0.8684));
            resource.Add(Colors.Layer2IntenseHighlightBorderColor, AdjustSaturationAndBrightness(HighlightColor, 0.9091, 1.5789));

            resource.Add(Colors.Layer3BackgroundColor, AdjustSaturationAndBrightness(BackgroundColor, 1.1053, 0.9500));
            resource.Add(Colors.Layer3BorderColor, AdjustSaturationAndBrightness(BorderColor, 1.2632, 0.8000));
            resource.Add(Colors.Layer3HighlightColor, AdjustSaturationAndBrightness(HighlightColor, 0.9091, 0.7632));
            resource.Add(Colors.Layer3HighlightBorderColor, AdjustSaturationAndBrightness(HighlightColor, 1.1364, 1.0000));
            resource.Add(Colors.Layer3IntenseHighlightColor, AdjustSaturationAndBrightness(HighlightColor, 0.9545, 0.9211));
            resource.Add(Colors.Layer3IntenseHighlightBorderColor, AdjustSaturationAndBrightness(HighlightColor, 1.0000, 1.4737));

            resource.Add(Colors.Layer4BackgroundColor, AdjustSaturationAndBrightness(BackgroundColor, 1.2105, 1.2500));
            resource.Add(Colors.Layer4BorderColor, AdjustSaturationAndBrightness(BorderColor, 1.2632, 1.6500));
            resource.Add(Colors.Layer4HighlightColor, AdjustSaturationAndBrightness(HighlightColor, 1.0909, 0.7632));
            resource.Add(Colors.Layer4HighlightBorderColor, AdjustSaturationAndBrightness(HighlightColor, 1.0909, 1.1053));
            resource.Add(Colors.Layer4IntenseHighlightColor, AdjustSaturationAndBrightness(HighlightColor, 1.0000, 0.9474));
            resource.Add(Colors.Layer4IntenseHighlightBorderColor, AdjustSaturationAndBrightness(HighlightColor, 0.5455, 1.4737));

            resource.Add(Colors.ForegroundColor, ForegroundColor);
            // Light themes call ColorHelper.GetColorAtBrightness with a fixed 0.95, which
            // ContrastMultiplier does not affect, unlike the dark-theme branch.
            resource.Add(Colors.AccentForegroundColor, IsDarkTheme ? AdjustBrightness(ForegroundColor, 1.0638) : ColorHelper.GetColorAtBrightness(ForegroundColor, 0.95));
            // Alpha 150 of 255 leaves the foreground about 59% opaque while keeping its RGB.
            resource.Add(Colors.DisabledForegroundColor, Color.FromArgb(150, ForegroundColor.R, ForegroundColor.G, ForegroundColor.B));
            resource.Add(Colors.DisabledAccentForegroundColor, IsDarkTheme ? AdjustBrightness(ForegroundColor, 0.7128) : ColorHelper.GetColorAtBrightness(ForegroundColor, 0.8));

            // These three are fixed RGB values, the same for every scheme and theme.
            resource.Add(Colors.SuccessColor, Color.FromRgb(0, 177, 74));
            resource.Add(Colors.ErrorColor, Color.FromRgb(176, 0, 32));
            resource.Add(Colors.AlertColor, Color.FromRgb(255, 193, 7));
            resource.Add(Colors.HyperlinkColor, AdjustSaturationAndBrightness(AccentColor, 1.3214, 1.5517));

            resource.Add(Colors.WindowButtonHighlightColor, AdjustSaturationAndBrightness(HighlightColor, 0.9091, 0.7895));
            resource.Add(Colors.WindowButtonInteractionColor, HighlightColor);

            return resource;
        }

        /// <summary>
        /// With ContrastMultiplier 0.5, factor 1.2 becomes 1.1 and factor 0.8 becomes 0.9, so the
        /// multiplier scales the distance from 1 on either side. A dark theme then multiplies
        /// brightness (0.2 becomes 0.22) while a light one divides it (0.8 becomes about 0.727). A
        /// factor above 1 therefore brightens on a dark background and darkens on a light one.
        /// </summary>
        private Color AdjustBrightness(Color color, double factor)
        {
            ColorHelper.GetHsbFromColor(color, out double hue, out double saturation, out double brightness);
            factor = factor > 1 ? 1 + (factor - 1) * ContrastMultiplier : 1 - (1 - factor) * ContrastMultiplier;

            return IsDarkTheme ? ColorHelper.GetColorFromHsb(hue, saturation, brightness * factor) :  ColorHelper.GetColorFromHsb(hue, saturation, brightness / factor);
        }

        /// <summary>
        /// Scales saturation and brightness independently by the same contrast rule as
        /// AdjustBrightness. On light themes both values are divided, so a saturation factor above
        /// 1 desaturates there while it saturates on dark themes.
        /// </summary>
        private Color AdjustSaturationAndBrightness(Color color, double saturationFactor, double brightnessFactor)
        {
            ColorHelper.GetHsbFromColor(color, out double hue, out double saturation, out double brightness);
            saturationFactor = saturationFactor > 1 ? 1 + (saturationFactor - 1) * ContrastMultiplier : 1 - (1 - saturationFactor) * ContrastMultiplier;
            brightnessFactor = brightnessFactor > 1 ? 1 + (brightnessFactor - 1) * ContrastMultiplier : 1 - (1 - brightnessFactor) * ContrastMultiplier;

            return IsDarkTheme ? ColorHelper.GetColorFromHsb(hue, saturation * saturationFactor, brightness * brightnessFactor) : ColorHelper.GetColorFromHsb(hue, saturation / saturationFactor, brightness / brightnessFactor); 
        }
    }
}
