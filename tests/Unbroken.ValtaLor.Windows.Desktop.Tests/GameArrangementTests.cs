using System;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class GameArrangementTests
    {
        private static readonly Game[] Games =
        {
            new Game { Title = "Bravo", ReleaseDate = new DateTime(1995, 1, 1), Developer = "zeta" },
            new Game { Title = "alpha", ReleaseDate = null, Developer = "Acme" },
            new Game { Title = "Charlie", SortTitle = "0 first", ReleaseDate = new DateTime(1990, 1, 1), Developer = "acme" },
        };

        [Fact]
        public void TitleOrderUsesSortTitleAndIgnoresCase()
        {
            Assert.Equal(new[] { "Charlie", "alpha", "Bravo" }, GameArrangement.Arrange(Games, "Title", false).Select(g => g.Title));
            Assert.Equal(new[] { "Bravo", "alpha", "Charlie" }, GameArrangement.Arrange(Games, "Title", true).Select(g => g.Title));
        }

        [Fact]
        public void GamesWithoutTheFieldComeLastInBothDirections()
        {
            Assert.Equal(new[] { "Charlie", "Bravo", "alpha" }, GameArrangement.Arrange(Games, "ReleaseDate", false).Select(g => g.Title));
            Assert.Equal(new[] { "Bravo", "Charlie", "alpha" }, GameArrangement.Arrange(Games, "ReleaseDate", true).Select(g => g.Title));
        }

        [Fact]
        public void EqualValuesGoByTitle()
        {
            Assert.Equal(new[] { "Charlie", "alpha", "Bravo" }, GameArrangement.Arrange(Games, "Developer", false).Select(g => g.Title));
        }
    }
}
