namespace Unbroken.ValtaLor.Windows.Processes
{
    /// <summary>
    /// What an import does with the files it finds: leave them where they are, copy or move them
    /// into the platform's games folder, or (for folders of MS-DOS games) link to them.
    /// </summary>
    public enum ImportCopyMode
    {
        None,
        CopyAll,
        /// <summary>The same as <see cref="CopyAll"/> (the import code tests for copying under this name).</summary>
        Copy = CopyAll,
        MoveAll,
        CreateSymbolicLink
    }
}
