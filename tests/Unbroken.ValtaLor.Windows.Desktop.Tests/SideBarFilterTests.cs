using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    // the sidebar's filter rules: playlist filters (field + comparison + value) and the sidebar's value lists
    public class SideBarFilterTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "vl-sidebar-" + Guid.NewGuid().ToString("N"));

        public SideBarFilterTests()
        {
            NamingHelper.RootFolder = m_Root;
            Directory.CreateDirectory(m_Root);
            Root.DataManager = new DataManager(m_Root);
        }

        public void Dispose()
        {
            Root.DataManager = null;
            Directory.Delete(m_Root, true);
        }

        private static PlaylistFilter Filter(Field field, FieldComparisonType comparison, string value) =>
            new PlaylistFilter { FieldKey = field.Key, ComparisonTypeKey = comparison.Key, Value = value };

        [Fact]
        public void PlaylistFiltersPickTheGamesTheirRuleDescribes()
        {
            var rated = new Game { Title = "A", Genres = { "Action", "Shooter" }, StarRatingFloat = 4f, ReleaseDate = new DateTime(1994, 6, 1), Completed = true };
            var unrated = new Game { Title = "B", Genres = { "Puzzle" }, DateAdded = DateTime.Now.AddDays(-40) };

            Assert.True(Filter(Fields.Genre, FieldComparisonTypes.EqualTo, "shooter").Matches(rated));
            Assert.False(Filter(Fields.Genre, FieldComparisonTypes.EqualTo, "Shooter").Matches(unrated));
            Assert.True(Filter(Fields.StarRating, FieldComparisonTypes.IsBetweenNumeric, "3.75 AND 4.25").Matches(rated));
            Assert.True(Filter(Fields.StarRating, FieldComparisonTypes.IsEmpty, "").Matches(unrated));
            Assert.False(Filter(Fields.StarRating, FieldComparisonTypes.GreaterThan, "4.25").Matches(rated));
            Assert.True(Filter(Fields.ReleaseDate, FieldComparisonTypes.IsBetweenDates, "1/1/1994 AND 12/31/1994").Matches(rated));
            Assert.False(Filter(Fields.DateAdded, FieldComparisonTypes.RecentDays, "30").Matches(unrated));
            Assert.True(Filter(Fields.Complete, FieldComparisonTypes.IsTrue, Strings.LabelUnused).Matches(rated));
            Assert.True(Filter(Fields.Complete, FieldComparisonTypes.IsFalse, Strings.LabelUnused).Matches(unrated));
        }

        [Fact]
        public void SideBarValuesComeFromTheVisibleGamesWithCounts()
        {
            var data = Root.DataManager;
            foreach (var game in new[]
                     {
                         new Game { Title = "A", Genres = { "Action" }, Platform = "Arcade" },
                         new Game { Title = "B", Genres = { "Action", "Puzzle" }, Platform = "Arcade" },
                         new Game { Title = "C", Platform = "Arcade" },
                         new Game { Title = "D", Genres = { "Puzzle" }, Platform = "Arcade", Hide = true },
                     })
            {
                data.Games.TryAdd(game.Id, game);
            }

            var nodes = NodeList.GetSortedNodes(NodesManager.GetFilterValuesWithCounts(FilterTypes.Genre, false, true, false, false, false, false, false));

            Assert.Equal(new[] { "All", "Action", "Puzzle", "Exists", "None" },
                nodes.Select(n => n.BackendValue));
            Assert.Equal(3, NodeList.GetByValue(nodes, data.Settings.SidebarAllText).Count);
            Assert.Equal(2, NodeList.GetByValue(nodes, "Action").Count);
            Assert.Equal(1, NodeList.GetByValue(nodes, "Puzzle").Count);
            Assert.Equal(1, NodeList.GetByValue(nodes, data.Settings.SidebarNoneText).Count);
        }

        [Fact]
        public void PlaylistAndCategoryCountsAreTheGamesTheyShow()
        {
            var data = Root.DataManager;
            var hidden = new Game { Title = "D", Platform = "Game Boy", Hide = true };
            var action = new Game { Title = "C", Platform = "Game Boy", Genres = { "Action" } };
            foreach (var game in new[] { new Game { Title = "A", Platform = "SNES", Genres = { "Action" } }, new Game { Title = "B", Platform = "SNES" }, action, hidden })
            {
                data.Games.TryAdd(game.Id, game);
            }

            var mine = new Playlist("Mine");
            mine.AddGame(action);
            mine.AddGame(hidden);
            var best = new Playlist("Best");
            var filter = best.AddNewPlaylistFilter();
            filter.FieldKey = Fields.Genre.Key;
            filter.ComparisonTypeKey = FieldComparisonTypes.EqualTo.Key;
            filter.Value = "Action";
            var fromMine = new Playlist("From Mine");
            var named = fromMine.AddNewPlaylistFilter();
            named.FieldKey = Fields.Playlist.Key;
            named.ComparisonTypeKey = FieldComparisonTypes.EqualTo.Key;
            named.Value = "Mine";
            data.Playlists.TryAdd(mine.PlaylistId, mine);
            data.Playlists.TryAdd(best.PlaylistId, best);
            data.Playlists.TryAdd(fromMine.PlaylistId, fromMine);
            data.PlatformCategories.TryAdd("Nintendo", new PlatformCategory("Nintendo"));
            foreach (var parent in new[] { new Parent("SNES", null, null, null, null, "Nintendo"), new Parent("Game Boy", null, null, null, null, "Nintendo"), new Parent(null, mine.PlaylistId, null, null, null, "Nintendo") })
            {
                data.Parents.TryAdd(parent.Id, parent);
            }

            // the category shows the games of its platforms (A, B, C), a playlist the visible games it holds or its filters pick
            var categories = NodesManager.GetFilterValuesWithCounts(FilterTypes.PlatformCategory, false, true, false, false, false, false, false).ToList();
            Assert.Equal(3, NodeList.GetByValue(categories, "Nintendo").Count);
            Assert.Equal(1, NodeList.GetByValue(categories, "Mine").Count);
            var playlists = NodesManager.GetFilterValuesWithCounts(FilterTypes.Playlists, false, true, false, false, false, false, false).ToList();
            Assert.Equal(2, NodeList.GetByValue(playlists, "Best").Count);
            Assert.Equal(1, NodeList.GetByValue(playlists, "Mine").Count);
            Assert.Equal(1, NodeList.GetByValue(playlists, "From Mine").Count);
        }

        [Fact]
        public void NestedEntriesAreSortedAtEveryLevel()
        {
            var root = new NodeList.Node(FilterTypes.PlatformCategory, "Retro");
            var nintendo = new NodeList.Node(FilterTypes.PlatformCategory, "Nintendo");
            root.Add(nintendo);
            nintendo.Add(new NodeList.Node(FilterTypes.Platform, "SNES"));
            nintendo.Add(new NodeList.Node(FilterTypes.Platform, "Game Boy"));

            NodeList.GetSortedNodes(new[] { root });

            Assert.Equal(new[] { "Game Boy", "SNES" }, nintendo.Nodes.Select(n => n.Value));
        }

        [Fact]
        public void AdvancedSearchLooksInTheFieldsItsHelpNames()
        {
            var game = new Game { Title = "Echo", Rating = "T", ReleaseDate = new DateTime(1994, 6, 1), Favorite = true };

            Assert.False(Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound("rating:E", game, true));
            Assert.True(Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound("year:1994", game, true));
            Assert.True(Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound("favorite:" + Strings.ValueYes, game, true));
            Assert.False(Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound("completed:" + Strings.ValueYes, game, true));
            Assert.False(Unbroken.ValtaLor.Data.DataManagerBase.SearchValueFound("Echo Wars:", game, true));
        }
    }
}
