using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Search;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class RomFileTests
    {
        [Fact]
        public void VersionsOfAGameAreOrderedByTheUsersRegionsAndNamedByTheirTags()
        {
            var files = new List<RomFile>
            {
                new RomFile("Sonic (Japan)", @"Games\Genesis\Sonic (Japan).md", "Sega Genesis", null),
                new RomFile("Sonic (Europe)", @"Games\Genesis\Sonic (Europe).md", "Sega Genesis", null),
                new RomFile("Sonic (USA) [b1]", @"Games\Genesis\Sonic (USA) [b1].md", "Sega Genesis", null),
                new RomFile("Sonic (USA)", @"Games\Genesis\Sonic (USA).md", "Sega Genesis", null),
            };

            var ordered = RomFile.PrioritizeFiles(files, new List<string> { "USA", "Europe" });

            Assert.Equal(new[] { "Sonic (USA)", "Sonic (USA) [b1]", "Sonic (Europe)", "Sonic (Japan)" }, ordered.Select(f => f.Name));
            Assert.Equal("(USA) (Rev 1)", RomFile.GetRomVersion(@"Games\Genesis\Sonic (USA) (Rev 1).md", false));
            Assert.Equal("Play (Europe) Version", ordered[2].GetAdditionalAppName(false));
        }
    }
}
