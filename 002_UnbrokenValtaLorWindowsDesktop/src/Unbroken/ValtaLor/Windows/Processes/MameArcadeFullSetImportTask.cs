namespace Unbroken.ValtaLor.Windows.Processes
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Search;

    /// <summary>
    /// An import of a MAME full set: the sets chosen from the MAME list, where their files are, the platform and
    /// emulator they go to, the media to fetch, the playlists to make; and what the import did (games, errors).
    /// The rom files stay where they are.
    /// </summary>
    public class MameArcadeFullSetImportTask : ImportTask
    {
        public MameArcadeFullSetImportTask()
            : base(ImportCopyMode.None, false, true, false, null, null, false, false, null)
        {
        }

        public List<MameFileResult> MameFiles { get; set; } = new List<MameFileResult>();

        public string RomFolderPath { get; set; }

        public string Platform { get; set; }

        public string EmulatorId { get; set; }

        /// <summary>Playlists by MAME publisher.</summary>
        public bool CreateMamePlaylists { get; set; }

        public bool CreateGenrePlaylists { get; set; }

        public bool CreatePlayerPlaylists { get; set; }

        /// <summary>A playlist of the sets that need a CHD (hard disk/CD image) besides the rom file.</summary>
        public bool CreateChdPlaylist { get; set; }

        /// <summary>A playlist of the vertically oriented games.</summary>
        public bool CreateOrientationPlaylists { get; set; }
    }
}
