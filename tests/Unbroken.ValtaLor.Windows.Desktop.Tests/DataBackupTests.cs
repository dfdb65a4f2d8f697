using System;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class DataBackupTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "vl-tests-" + Guid.NewGuid().ToString("N"));

        public DataBackupTests()
        {
            NamingHelper.RootFolder = m_Root;
            Root.DataManager = new DataManager(m_Root);
            Root.DataManager.Games.TryAdd("1", new Game { Id = "1", Title = "Kept", Platform = "NES" });
            Root.DataManager.Save(false);
        }

        public void Dispose()
        {
            Directory.Delete(m_Root, true);
        }

        private static string[] TitlesOnDisk(string root) => new DataManager(root).Games.Values.Select(g => g.Title).OrderBy(t => t).ToArray();

        [Fact]
        public void RestoreWritesTheBackupsLibraryAndALaterSaveDoesNotWriteTheOldOneBack()
        {
            var backup = Path.Combine(m_Root, "Backups", "Mine" + DataBackup.Extension);
            Assert.True(DataBackup.Backup(backup, null));
            Root.DataManager.Games.TryAdd("2", new Game { Id = "2", Title = "Added later", Platform = "NES" });
            Root.DataManager.Save(false);

            Assert.True(DataBackup.Restore(backup, null));
            Assert.Equal(new[] { "Kept" }, TitlesOnDisk(m_Root));
            Root.DataManager.Save(false); // the closing save
            Assert.Equal(new[] { "Kept" }, TitlesOnDisk(m_Root));

            // the library it replaced is kept as a backup too
            var before = Directory.GetFiles(Path.Combine(m_Root, "Backups"), "Data before restore *" + DataBackup.Extension).Single();
            Assert.True(DataBackup.IsBackup(before));
        }

        [Fact]
        public void AFileThatIsNotABackupIsRefusedAndTheLibraryStays()
        {
            var notes = Path.Combine(m_Root, "notes" + DataBackup.Extension);
            File.WriteAllText(notes, "not an archive");

            Assert.False(DataBackup.Restore(notes, null));
            Assert.Equal(new[] { "Kept" }, TitlesOnDisk(m_Root));
        }
    }
}
