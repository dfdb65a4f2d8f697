using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class CombiningTests
    {
        [Fact]
        public void CombinedVersionsBecomeAdditionalApplicationsAndExpandBackIntoGames()
        {
            var data = new DataManager(Path.Combine(Path.GetTempPath(), "vl-combine-" + Guid.NewGuid().ToString("N")));
            var previous = Root.DataManager;
            Root.DataManager = data;
            try
            {
                var usa = new Game { Title = "Sonic", Platform = "Sega Genesis", ApplicationPath = @"Games\Sonic (USA).md", Region = "USA", PlayCount = 2 };
                var japan = new Game { Title = "Sonic", Platform = "Sega Genesis", ApplicationPath = @"Games\Sonic (Japan).md", Region = "Japan", PlayCount = 3 };
                data.Games.TryAdd(usa.Id, usa);
                data.Games.TryAdd(japan.Id, japan);

                Combining.Combine(new List<Game> { usa, japan }, usa);

                Assert.Equal(new[] { usa.Id }, data.Games.Keys.ToArray());
                Assert.Equal(new[] { usa.ApplicationPath, japan.ApplicationPath }, usa.AdditionalApplications.OrderBy(a => a.Priority).Select(a => a.ApplicationPath).ToArray());
                Assert.Equal("Play Japan Version", usa.AdditionalApplications[1].Name);
                Assert.Equal(5, usa.PlayCount);

                Assert.Equal(1, Combining.Expand(new List<Game> { usa }));

                var expanded = data.GetAllGames().Single(g => g.Id != usa.Id);
                Assert.Equal(japan.ApplicationPath, expanded.ApplicationPath);
                Assert.Equal("Japan", expanded.Region);
                Assert.Empty(usa.AdditionalApplications);
            }
            finally
            {
                Root.DataManager = previous;
            }
        }
    }
}
