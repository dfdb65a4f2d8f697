namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// What a game controller button can be bound to (Options, Mappings). Some actions go by two names in the
    /// callers; those names share one value, so one binding serves both.
    /// </summary>
    public enum InputAction
    {
        Select,
        Back,
        ContextMenu,
        PlayGame,
        ShowImages,
        ViewImages = ShowImages,
        ToggleSidebar,
        ToggleGameDetails,
        ToggleDetails = ToggleGameDetails,
        ZoomIn,
        ZoomOut,
        PageUp,
        PageDown,
        FlipBoxArt,
        FlipBox = FlipBoxArt,
        PlayThemeMusic,
        PlayMusic = PlayThemeMusic,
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
    }
}
