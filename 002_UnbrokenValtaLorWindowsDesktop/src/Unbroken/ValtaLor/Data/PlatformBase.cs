namespace Unbroken.ValtaLor.Data
{
    using System.Xml.Serialization;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The stored record of a platform: what is written to Data/Platforms.xml.
    /// </summary>
    [XmlInclude(typeof(Platform))]
    public class PlatformBase
    {
        public string Name { get; set; }
        public string ScrapeAs { get; set; }
        public string Category { get; set; }
        public string Folder { get; set; }
        public string VideoPath { get; set; }
        public string ImageType { get; set; }
        public string SortTitle { get; set; }
        public string Notes { get; set; }
        public bool IsEmulated { get; set; } = true;

        public string GetPlatformVideoPath(bool relative, bool ignoreSetPath) => PlatformMedia.GetVideoPath(Name, VideoPath, relative, ignoreSetPath);

        public string GetNewPlatformVideoPath(string extension) => PlatformMedia.GetNewVideoPath(Name, extension);
    }
}
