using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using DialogColors = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.ColorSchemes.Colors;

namespace Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls
{
    /// <summary>
    /// The window of the themed dialogs: takes its background, border and text colours from the dialog colour
    /// scheme (the keys of ColorSchemes.Colors in the application's resources) and can hide its minimise and
    /// maximise buttons (MinMaxVisibility) while staying resizable.
    /// </summary>
    public class ThemedWindow : Window
    {
        public static readonly DependencyProperty MinMaxVisibilityProperty = DependencyProperty.Register(
            nameof(MinMaxVisibility), typeof(Visibility), typeof(ThemedWindow),
            new PropertyMetadata(Visibility.Visible, (d, e) => ((ThemedWindow)d).ApplyMinMaxVisibility()));

        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        public ThemedWindow()
        {
            ApplyColors();
            SourceInitialized += (s, e) => ApplyMinMaxVisibility();
        }

        /// <summary>Whether the minimise and maximise buttons show in the title bar.</summary>
        public Visibility MinMaxVisibility
        {
            get => (Visibility)GetValue(MinMaxVisibilityProperty);
            set => SetValue(MinMaxVisibilityProperty, value);
        }

        private void ApplyColors()
        {
            SetBrush(BackgroundProperty, DialogColors.Layer0BackgroundColor);
            SetBrush(BorderBrushProperty, DialogColors.Layer0BorderColor);
            SetBrush(ForegroundProperty, DialogColors.ForegroundColor);
        }

        private void SetBrush(DependencyProperty property, string colorKey)
        {
            if (Application.Current?.TryFindResource(colorKey) is Color color)
            {
                var brush = new SolidColorBrush(color);
                brush.Freeze();
                SetValue(property, brush);
            }
        }

        private void ApplyMinMaxVisibility()
        {
            var handle = new WindowInteropHelper(this).Handle;
            if (handle == IntPtr.Zero)
            {
                return;
            }

            var style = GetWindowLong(handle, GWL_STYLE);
            style = MinMaxVisibility == Visibility.Visible
                ? style | WS_MAXIMIZEBOX | WS_MINIMIZEBOX
                : style & ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
            SetWindowLong(handle, GWL_STYLE, style);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
