namespace Unbroken.ValtaLor.Search
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Data;

    /// <summary>
    /// What the games database knows of one MAME rom file (its &lt;MameFile&gt; record, found by the file's name
    /// without extension), with the game it belongs to when the caller has one.
    /// </summary>
    public class MameFileResult
    {
        /// <summary>Whether the database has a record of the file.</summary>
        public bool Found { get; set; }

        /// <summary>The path as given (a full path, or the bare rom name of a full set).</summary>
        public string FilePath { get; set; }

        public string FileNameWithoutExtension { get; set; }

        public GameBase Game { get; set; }

        public string Name { get; set; }

        public string CloneOf { get; set; }

        /// <summary>The clones of this (parent) rom in the database, when asked for.</summary>
        public List<MameFileResult> Clones { get; set; }

        public string Developer { get; set; }

        public string Publisher { get; set; }

        public string Year { get; set; }

        public string Genre { get; set; }

        public string PlayMode { get; set; }

        public string Series { get; set; }

        public string Status { get; set; }

        public string Source { get; set; }

        public string Version { get; set; }

        public string Region { get; set; }

        /// <summary>Whether the set needs a CHD (disk image) besides its rom file.</summary>
        public bool RequiresChd { get; set; }

        /// <summary>Whether the game's screen stands upright (rotated 90 or 270 degrees).</summary>
        public bool IsVertical { get; set; }
    }
}
