namespace Unbroken.ValtaLor.Search
{
    using System.Collections.Generic;
    using Unbroken.ValtaLor.Data;

    /// <summary>What the MAME list (Metadata\Mame.xml) says of one MAME set, and the game it belongs to when known.</summary>
    public class MameFileResult
    {
        /// <summary>The set's name (its file name without ".zip").</summary>
        public string FilePath { get; set; }

        public string FileNameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(FilePath ?? string.Empty);

        /// <summary>Whether the MAME list has the set.</summary>
        public bool Found { get; set; }

        public string Name { get; set; }

        public string CloneOf { get; set; }

        public List<MameFileResult> Clones { get; set; }

        public string Developer { get; set; }

        public string Publisher { get; set; }

        public string Genre { get; set; }

        public string PlayMode { get; set; }

        public string Region { get; set; }

        public string Series { get; set; }

        /// <summary>The driver source file.</summary>
        public string Source { get; set; }

        /// <summary>The emulation status ("good", "imperfect", "preliminary").</summary>
        public string Status { get; set; }

        public string Version { get; set; }

        public string Year { get; set; }

        public GameBase Game { get; set; }
    }
}
