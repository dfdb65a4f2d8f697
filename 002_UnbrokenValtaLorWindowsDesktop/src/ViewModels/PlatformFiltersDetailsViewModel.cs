namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Unbroken.ValtaLor.Plugins.Data;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The details pane when the sidebar selects no game but a platform, a platform category, a playlist or another
    /// filter (a developer, a genre...): its name and notes, and the games it holds.
    /// </summary>
    public class PlatformFiltersDetailsViewModel : GameDetailsViewModel
    {
        public PlatformFiltersDetailsViewModel(Platform platform, Brush backgroundBrush = null, IEnumerable<Game> games = null)
            : this(platform, platform?.Name, platform?.Notes, FilterTypes.Platform, games, backgroundBrush)
        {
        }

        public PlatformFiltersDetailsViewModel(PlatformCategory platformCategory, Brush backgroundBrush = null, IEnumerable<Game> games = null)
            : this(platformCategory, platformCategory?.Name, platformCategory?.Notes, FilterTypes.PlatformCategory, games, backgroundBrush)
        {
        }

        public PlatformFiltersDetailsViewModel(Playlist playlist, Brush backgroundBrush = null, IEnumerable<Game> games = null)
            : this(playlist, playlist?.Name, playlist?.Notes, FilterTypes.Playlists, games, backgroundBrush)
        {
        }

        /// <summary>The details of another sidebar filter: its type (<see cref="FilterTypes"/>) and value.</summary>
        public PlatformFiltersDetailsViewModel(string filterType, string value, IEnumerable<Game> games, Brush backgroundBrush = null)
            : this(null, value, null, filterType, games, backgroundBrush)
        {
        }

        private PlatformFiltersDetailsViewModel(IPlatform platform, string name, string notes, string filterType, IEnumerable<Game> games, Brush backgroundBrush)
            : base(null, backgroundBrush, null)
        {
            Platform = platform;
            FilterType = filterType;
            Games = games?.ToList() ?? new List<Game>();
            Title = name ?? string.Empty;
            PlatformReleaseDate = null;
            if (!string.IsNullOrWhiteSpace(notes))
            {
                Notes = notes;
                NotesVisibility = Visibility.Visible;
            }

            BackgroundBrush = backgroundBrush;
        }

        /// <summary>The platform, platform category or playlist shown; null for another filter.</summary>
        public IPlatform Platform { get; }

        public string FilterType { get; }

        /// <summary>The games the filter selects in the list.</summary>
        public List<Game> Games { get; }
    }
}
