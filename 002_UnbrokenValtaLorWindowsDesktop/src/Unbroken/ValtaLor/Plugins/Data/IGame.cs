namespace Unbroken.ValtaLor.Plugins.Data
{
    /// <summary>
    /// A game as plugins (and the code that works on any game) see it; Unbroken.ValtaLor.Windows.Data.Game implements it.
    /// </summary>
    public partial interface IGame
    {
        string Title { get; }

        string ApplicationPath { get; }

        string Version { get; }

        int? ValtaLorDbId { get; }

        float CommunityStarRating { get; set; }

        int CommunityStarRatingTotalVotes { get; set; }

        /// <summary>The video to show for the game (see Game.GetVideoPath).</summary>
        string GetVideoPath(bool allowThemeVideo);

        /// <summary>The game's additional applications.</summary>
        Unbroken.ValtaLor.Data.AdditionalApplicationBase[] GetAllAdditionalApplications();
    }
}
