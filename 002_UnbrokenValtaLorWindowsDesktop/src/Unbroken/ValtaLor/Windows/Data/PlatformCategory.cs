namespace Unbroken.ValtaLor.Windows.Data
{
    using System.Linq;

    /// <summary>
    /// A category that groups platforms and playlists in the sidebar (for instance "Arcade").
    /// </summary>
    public class PlatformCategory : Unbroken.ValtaLor.Plugins.Data.IPlatform
    {
        public PlatformCategory()
        {
        }

        public PlatformCategory(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public string NestedName { get; set; }
        public string ImageType { get; set; }
        public string VideoPath { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// The platform whose name this category has, or else the first platform found under it or under its parents.
        /// </summary>
        public Platform GetActualPlatformFromThisOrParents()
        {
            var data = Root.DataManager;
            if (data == null)
            {
                return null;
            }

            if (data.Platforms.TryGetValue(Name ?? string.Empty, out var same))
            {
                return same as Platform;
            }

            var category = Name;
            while (category != null)
            {
                var child = data.Parents.Values.FirstOrDefault(p => p.ParentPlatformCategoryName == category && p.PlatformName != null);
                if (child != null && data.Platforms.TryGetValue(child.PlatformName, out var platform))
                {
                    return platform as Platform;
                }

                category = data.Parents.Values.FirstOrDefault(p => p.PlatformCategoryName == category)?.ParentPlatformCategoryName;
            }

            return null;
        }

        public string GetPlatformVideoPath(bool relative, bool ignoreSetPath) => PlatformMedia.GetVideoPath(Name, VideoPath, relative, ignoreSetPath);

        public string GetNewPlatformVideoPath(string extension) => PlatformMedia.GetNewVideoPath(Name, extension);
    }
}
