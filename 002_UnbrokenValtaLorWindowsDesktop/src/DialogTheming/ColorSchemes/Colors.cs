namespace Unbroken.ValtaLor.Windows.Desktop.DialogTheming.ColorSchemes
{
    /// <summary>
    /// The resource keys of the dialog colours that ColorScheme.GetResourceDictionary fills and the themed dialogs look up.
    /// </summary>
    public static class Colors
    {
        public const string AccentColor = nameof(AccentColor);
        public const string AccentHighlightColor = nameof(AccentHighlightColor);
        public const string AccentIntenseHighlightColor = nameof(AccentIntenseHighlightColor);
        public const string AccentIntenseHighlightBorderColor = nameof(AccentIntenseHighlightBorderColor);
        public const string AccentInteractionColor = nameof(AccentInteractionColor);
        public const string AccentInteractionBorderColor = nameof(AccentInteractionBorderColor);
        public const string AccentInteractionForegroundColor = nameof(AccentInteractionForegroundColor);
        public const string Layer0BackgroundColor = nameof(Layer0BackgroundColor);
        public const string Layer0BorderColor = nameof(Layer0BorderColor);
        public const string Layer1BackgroundColor = nameof(Layer1BackgroundColor);
        public const string Layer1BorderColor = nameof(Layer1BorderColor);
        public const string Layer1HighlightColor = nameof(Layer1HighlightColor);
        public const string Layer1HighlightBorderColor = nameof(Layer1HighlightBorderColor);
        public const string Layer1IntenseHighlightColor = nameof(Layer1IntenseHighlightColor);
        public const string Layer1IntenseHighlightBorderColor = nameof(Layer1IntenseHighlightBorderColor);
        public const string Layer2BackgroundColor = nameof(Layer2BackgroundColor);
        public const string Layer2BorderColor = nameof(Layer2BorderColor);
        public const string Layer2HighlightColor = nameof(Layer2HighlightColor);
        public const string Layer2HighlightBorderColor = nameof(Layer2HighlightBorderColor);
        public const string Layer2IntenseHighlightColor = nameof(Layer2IntenseHighlightColor);
        public const string Layer2IntenseHighlightBorderColor = nameof(Layer2IntenseHighlightBorderColor);
        public const string Layer3BackgroundColor = nameof(Layer3BackgroundColor);
        public const string Layer3BorderColor = nameof(Layer3BorderColor);
        public const string Layer3HighlightColor = nameof(Layer3HighlightColor);
        public const string Layer3HighlightBorderColor = nameof(Layer3HighlightBorderColor);
        public const string Layer3IntenseHighlightColor = nameof(Layer3IntenseHighlightColor);
        public const string Layer3IntenseHighlightBorderColor = nameof(Layer3IntenseHighlightBorderColor);
        public const string Layer4BackgroundColor = nameof(Layer4BackgroundColor);
        public const string Layer4BorderColor = nameof(Layer4BorderColor);
        public const string Layer4HighlightColor = nameof(Layer4HighlightColor);
        public const string Layer4HighlightBorderColor = nameof(Layer4HighlightBorderColor);
        public const string Layer4IntenseHighlightColor = nameof(Layer4IntenseHighlightColor);
        public const string Layer4IntenseHighlightBorderColor = nameof(Layer4IntenseHighlightBorderColor);
        public const string ForegroundColor = nameof(ForegroundColor);
        public const string AccentForegroundColor = nameof(AccentForegroundColor);
        public const string DisabledForegroundColor = nameof(DisabledForegroundColor);
        public const string DisabledAccentForegroundColor = nameof(DisabledAccentForegroundColor);
        public const string SuccessColor = nameof(SuccessColor);
        public const string ErrorColor = nameof(ErrorColor);
        public const string AlertColor = nameof(AlertColor);
        public const string HyperlinkColor = nameof(HyperlinkColor);
        public const string WindowButtonHighlightColor = nameof(WindowButtonHighlightColor);
        public const string WindowButtonInteractionColor = nameof(WindowButtonInteractionColor);
    }
}
