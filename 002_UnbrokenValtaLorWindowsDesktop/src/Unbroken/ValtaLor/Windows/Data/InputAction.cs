namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// The actions a game controller's buttons can be bound to (the Mappings options page lists them; the main window acts on
    /// them). The main window calls some of them by shorter names: those are the same values.
    /// </summary>
    public enum InputAction
    {
        Select,
        Back,
        ContextMenu,
        PlayGame,
        ShowImages,
        ToggleSidebar,
        ToggleGameDetails,
        ZoomIn,
        ZoomOut,
        PageUp,
        PageDown,
        FlipBoxArt,
        PlayThemeMusic,
        ScrollBoxArtUp,
        ScrollBoxArtDown,
        MoveMouseUp,
        MoveMouseDown,
        MoveMouseLeft,
        MoveMouseRight,
        NavigateUp,
        NavigateDown,
        NavigateLeft,
        NavigateRight,
        PlayMenuShowPauseScreen,
        PlayMenuExitGame,
        PlayMenuFocusValtaLor,
        PlayMenuIncreaseVolume,
        PlayMenuDecreaseVolume,
        PlayMenuScreenCapture,

        ViewImages = ShowImages,
        ToggleDetails = ToggleGameDetails,
        FlipBox = FlipBoxArt,
        PlayMusic = PlayThemeMusic
    }
}
