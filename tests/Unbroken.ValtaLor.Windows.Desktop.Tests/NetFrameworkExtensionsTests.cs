using System;
using System.Diagnostics;
using System.IO;
using Unbroken.ValtaLor.Windows;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class NetFrameworkExtensionsTests
    {
        [Fact]
        public void ArgumentListQuotesArgumentsForWindows()
        {
            var startInfo = new ProcessStartInfo("vlc.exe");

            startInfo.ArgumentList.Add("--dummy-quiet");
            startInfo.ArgumentList.Add(@"--config=C:\Program Files\vlc.cfg");
            startInfo.ArgumentList.Add("say \"hi\"");
            startInfo.ArgumentList.Add(@"C:\dir with space\");

            Assert.Equal(@"--dummy-quiet ""--config=C:\Program Files\vlc.cfg"" ""say \""hi\"""" ""C:\dir with space\\""", startInfo.Arguments);
        }

        [Fact]
        public void SplitWithTrimEntriesTrimsAndDropsBlankEntries()
        {
            var parts = " a ; ;b;".Split(';', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(new[] { "a", "b" }, parts);
        }

        [Fact]
        public void GetRelativePathGoesUpThenDown()
        {
            var root = Path.Combine(Path.GetTempPath(), "root");
            var relative = Path.GetRelativePath(Path.Combine(root, "a", "b"), Path.Combine(root, "c", "d.png"));

            Assert.Equal(Path.Combine("..", "..", "c", "d.png"), relative);
        }
    }
}
