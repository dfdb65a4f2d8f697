namespace Unbroken.ValtaLor.Plugins
{
    /// <summary>
    /// A dependency (BIOS) file that an emulator needs: where it goes under the emulator's folder and the MD5 hashes of the
    /// good copies (any one will do; none listed means any file of that name).
    /// </summary>
    public class EmulatorBiosFile
    {
        public string Description { get; set; }
        /// <summary>The file's path relative to the emulator's folder, e.g. system\scph5501.bin.</summary>
        public string RelativePath { get; set; }
        public string[] Md5Hashes { get; set; } = new string[0];
        public bool Required { get; set; }
        /// <summary>The group of files of which one is enough, or null.</summary>
        public EmulatorBiosFileGroup ApplicableGroup { get; set; }

        public string FileName => System.IO.Path.GetFileName((RelativePath ?? string.Empty).Replace('\\', '/'));
    }

    /// <summary>Files of which one is enough (e.g. one BIOS per region).</summary>
    public class EmulatorBiosFileGroup
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public bool IsGroupRequired { get; set; }
    }
}
