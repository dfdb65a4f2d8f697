namespace Unbroken.ValtaLor.Windows.Processes
{
    /// <summary>
    /// How a metadata and media download (or an image pack import) treats what a game already has.
    /// </summary>
    public enum DownloadMode
    {
        NoOverwrite,
        Overwrite,
        NoDownload,
        All,
        MissingFilesOnly,
        UnmatchedGamesOnly,
        RedownloadMetadata,
        Multiple,
        Replace,
        OnlyIfExisting,
        OnlyIfNoExisting,
        GalleryLibrary,
        GalleryReplace
    }
}
