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
                // a program run before the game is no version: it stays the game's when the game is expanded
                var mapper = new AdditionalApplication(usa.Id) { Name = "Pad mapper", ApplicationPath = @"Tools\mapper.exe", AutoRunBefore = true };
                usa.AdditionalApplications.Add(mapper);
                data.Games.TryAdd(usa.Id, usa);
                data.Games.TryAdd(japan.Id, japan);

                Combining.Combine(new List<Game> { usa, japan }, usa);

                Assert.Equal(new[] { usa.Id }, data.Games.Keys.ToArray());
                Assert.Equal(new[] { usa.ApplicationPath, japan.ApplicationPath }, usa.AdditionalApplications.Where(a => a != mapper).OrderBy(a => a.Priority).Select(a => a.ApplicationPath).ToArray());
                Assert.Equal("Play Japan Version", usa.AdditionalApplications[2].Name);
                Assert.Equal(5, usa.PlayCount);

                Assert.Equal(1, Combining.Expand(new List<Game> { usa }));

                var expanded = data.GetAllGames().Single(g => g.Id != usa.Id);
                Assert.Equal(japan.ApplicationPath, expanded.ApplicationPath);
                Assert.Equal("Japan", expanded.Region);
                Assert.Equal(new[] { mapper }, usa.AdditionalApplications.ToArray());
            }
            finally
            {
                Root.DataManager = previous;
            }
        }
    }
}
