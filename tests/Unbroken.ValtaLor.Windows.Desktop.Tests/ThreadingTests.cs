using System.Collections.Generic;
using Unbroken.ValtaLor.Windows;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class ThreadingTests
    {
        [Fact]
        public void ForEachRunsEveryItem()
        {
            var seen = new List<int>();

            Threading.ForEach(new[] { 1, 2, 3, 4 }, seen.Add);

            Assert.Equal(new[] { 1, 2, 3, 4 }, seen);
        }
    }
}
