using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Processes;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class MissingMediaProcessorTests
    {
        [Fact]
        public void ChecksEachGameOnceUnlessAllAreAskedForAgain()
        {
            var data = new DataManager(Path.Combine(Path.GetTempPath(), "vl-missing-" + Guid.NewGuid().ToString("N")));
            var previous = Root.DataManager;
            Root.DataManager = data;
            try
            {
                var game = new Game { Title = "Doom", Platform = "Test Platform " + Guid.NewGuid().ToString("N") };
                data.Games.TryAdd(game.Id, game);
                var processor = new MissingMediaProcessor();
                string reported = null;

                Assert.Equal(1, processor.Process(false, (done, total, title) => reported = $"{done}/{total} {title}", null));
                Assert.Equal("0/1 Doom", reported);
                Assert.Equal(0, processor.Process(false, null, null));
                Assert.Equal(0, processor.Process(true, null, () => true));
                Assert.Equal(1, processor.Process(true, null, null));
            }
            finally
            {
                Root.DataManager = previous;
            }
        }
    }
}
