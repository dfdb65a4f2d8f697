using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The order of the games in the content views for an "arrange by" field (MainViewModel.ArrangeBy or a
    /// playlist's SortBy). Games without a value for the field come last either way; ties go by title.
    /// </summary>
    internal static class GameArrangement
    {
        public static List<Game> Arrange(IEnumerable<Game> games, string arrangeBy, bool descending)
        {
            var list = games.Where(g => g != null).ToList();
            var key = GetKey(arrangeBy);
            if (key == null)
            {
                var byTitle = list.OrderBy(SortTitle, StringComparer.CurrentCultureIgnoreCase);
                return (descending ? list.OrderByDescending(SortTitle, StringComparer.CurrentCultureIgnoreCase) : byTitle).ToList();
            }

            var withValue = list.Where(g => key(g) != null);
            var ordered = descending
                ? withValue.OrderByDescending(key, KeyComparer.Instance)
                : withValue.OrderBy(key, KeyComparer.Instance);
            return ordered.ThenBy(SortTitle, StringComparer.CurrentCultureIgnoreCase)
                .Concat(list.Where(g => key(g) == null).OrderBy(SortTitle, StringComparer.CurrentCultureIgnoreCase))
                .ToList();
        }

        private static string SortTitle(Game game) => string.IsNullOrWhiteSpace(game.SortTitle) ? game.Title ?? string.Empty : game.SortTitle;

        private static string Text(string value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

        // Null for "Title", "Default", "Manual" and unknown names: the title order.
        private static Func<Game, IComparable> GetKey(string arrangeBy)
        {
            switch (arrangeBy)
            {
                case "DateAdded": return g => g.DateAdded;
                case "DateModified": return g => g.DateModified;
                case "Developer": return g => Text(g.Developer);
                case "Favorite": return g => g.Favorite ? 0 : 1;
                case "GameCompleted": return g => g.Completed ? 0 : 1;
                case "Installed": return g => g.Installed == true ? 0 : 1;
                case "Genre": return g => Text(g.GenresString);
                case "LastPlayed": return g => g.LastPlayedDate;
                case "ValtaLorId": return g => g.ValtaLorDbId;
                case "MaxPlayers": return g => g.MaxPlayers;
                case "MameHighScore": return g => g.HasMameHighScoreSupport ? 0 : 1;
                case "Platform": return g => Text(g.Platform);
                case "PlayCount": return g => g.PlayCount;
                case "PlayTime": return g => g.PlayTime;
                case "PlayMode": return g => Text(g.PlayMode);
                case "Portable": return g => g.Portable ? 0 : 1;
                case "Publisher": return g => Text(g.Publisher);
                case "Rating": return g => Text(g.Rating);
                case "Region": return g => Text(g.Region);
                case "ReleaseDate": return g => g.ReleaseDate;
                case "ReleaseDateYear": return g => g.ReleaseDate?.Year;
                case "ReleaseType": return g => Text(g.ReleaseType);
                case "Series": return g => Text(g.Series);
                case "Source": return g => Text(g.Source);
                case "StarRating": return g => g.CommunityOrLocalStarRating > 0.01 ? g.CommunityOrLocalStarRating : (IComparable)null;
                case "Status": return g => Text(g.Status);
                case "Version": return g => Text(g.Version);
                default: return null;
            }
        }

        private sealed class KeyComparer : IComparer<IComparable>
        {
            public static readonly KeyComparer Instance = new KeyComparer();

            public int Compare(IComparable x, IComparable y)
            {
                if (x is string a && y is string b)
                {
                    return StringComparer.CurrentCultureIgnoreCase.Compare(a, b);
                }

                return x.CompareTo(y);
            }
        }
    }
}
