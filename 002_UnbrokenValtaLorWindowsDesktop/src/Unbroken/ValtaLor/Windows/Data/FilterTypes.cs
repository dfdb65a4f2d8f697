namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// The kinds of lists the sidebar shows (the value of SideBarViewModel.SelectedListTypeItem).
    /// </summary>
    public static class FilterTypes
    {
        public const string Platform = "Platform";
        public const string PlatformCategory = "PlatformCategory";
        public const string Playlists = "Playlists";
        public const string Complete = "Complete";
        public const string DateAdded = "DateAdded";
        public const string DateModified = "DateModified";
        public const string Developer = "Developer";
        public const string Favorite = "Favorite";
        public const string Genre = "Genre";
        public const string Installed = "Installed";
        public const string MameHighScoreSupport = "MameHighScoreSupport";
        public const string MaxPlayers = "MaxPlayers";
        public const string MissingMedia = "MissingMedia";
        public const string PlayMode = "PlayMode";
        public const string Portable = "Portable";
        public const string Publisher = "Publisher";
        public const string Rating = "Rating";
        public const string Region = "Region";
        public const string ReleaseDate = "ReleaseDate";
        public const string ReleaseType = "ReleaseType";
        public const string Series = "Series";
        public const string Source = "Source";
        public const string StarRating = "StarRating";
        public const string Status = "Status";
        public const string ValtaLorId = "ValtaLorId";
        public const string Version = "Version";
    }
}
