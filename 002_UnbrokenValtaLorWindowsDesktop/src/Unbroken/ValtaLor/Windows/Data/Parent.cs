namespace Unbroken.ValtaLor.Windows.Data
{
    using System;

    /// <summary>
    /// One link of the sidebar tree: a platform, playlist or category placed under a parent platform, playlist or category.
    /// </summary>
    public class Parent
    {
        public Parent()
        {
        }

        public Parent(string platformName, string playlistId, string platformCategoryName, string parentPlatformName, string parentPlaylistId, string parentPlatformCategoryName)
        {
            PlatformName = platformName;
            PlaylistId = playlistId;
            PlatformCategoryName = platformCategoryName;
            ParentPlatformName = parentPlatformName;
            ParentPlaylistId = parentPlaylistId;
            ParentPlatformCategoryName = parentPlatformCategoryName;
        }

        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string PlatformName { get; set; }
        public string PlaylistId { get; set; }
        public string PlatformCategoryName { get; set; }
        public string ParentPlatformName { get; set; }
        public string ParentPlaylistId { get; set; }
        public string ParentPlatformCategoryName { get; set; }
    }
}
