using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class CommunityStarRatingTests
    {
        [Fact]
        public void CommunityRatingsCountOnlyWhenOptionsConsiderThemAndEnoughVoted()
        {
            Root.DataManager = new DataManager(Path.Combine(Path.GetTempPath(), "vl-tests-" + Guid.NewGuid().ToString("N")));
            var games = new[]
            {
                new Game { Title = "Few votes", CommunityStarRating = 5f, CommunityStarRatingTotalVotes = 4 },
                new Game { Title = "Many votes", CommunityStarRating = 3f, CommunityStarRatingTotalVotes = 5 },
                new Game { Title = "Own rating", StarRatingFloat = 4f, CommunityStarRating = 1f, CommunityStarRatingTotalVotes = 90 },
            };

            Assert.Equal(new[] { "Own rating", "Many votes", "Few votes" }, GameArrangement.Arrange(games, "StarRating", true).Select(g => g.Title));

            Root.DataManager.Settings.ConsiderCommunityStarRatings = false;
            Assert.Equal(new[] { 0f, 0f, 4f }, games.Select(g => g.CommunityOrLocalStarRating));
        }
    }
}
