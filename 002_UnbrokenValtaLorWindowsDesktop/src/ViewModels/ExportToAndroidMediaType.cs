namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The kinds of media the Export to Android wizard can put into the package.</summary>
    public enum ExportToAndroidMediaType
    {
        BoxFront,
        ClearLogo,
        Background,
        GameTitleScreenshot,
        GameplayScreenshot,
        GameplayVideo
    }
}
