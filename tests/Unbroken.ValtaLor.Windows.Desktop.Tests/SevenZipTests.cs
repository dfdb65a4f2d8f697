using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class SevenZipTests
    {
        [Fact]
        public void CreateArchiveThenListAndExtractGivesBackTheFiles()
        {
            var work = Path.Combine(Path.GetTempPath(), "sevenzip-test-" + Guid.NewGuid().ToString("N"));
            var source = Path.Combine(work, "source");
            var target = Path.Combine(work, "target");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "first");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "second");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "a.txt"), "old");
            var archive = Path.Combine(work, "pack.zip");
            try
            {
                Assert.True(SevenZip.CreateArchive(archive, source, "*"));

                Assert.Equal(new[] { "a.txt", "sub/b.txt" }, SevenZip.GetFilePaths(archive).OrderBy(p => p));
                Assert.True(SevenZip.Extract(archive, target));
                Assert.Equal("first", File.ReadAllText(Path.Combine(target, "a.txt")));
                Assert.Equal("second", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }

        [Fact]
        public void ExtractOfAFileThatIsNoArchiveAnswersFalse()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "not an archive");
                Assert.False(SevenZip.Extract(file, file + ".out"));
            }
            finally
            {
                File.Delete(file);
                if (Directory.Exists(file + ".out"))
                {
                    Directory.Delete(file + ".out", true);
                }
            }
        }
    }
}
