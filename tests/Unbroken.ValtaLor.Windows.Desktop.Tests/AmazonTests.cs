using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Unbroken.ValtaLor.Windows.Integrations.Amazon;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class AmazonTests
    {
        [Fact]
        public void InstalledGamesAreTheInstallDatabaseRowsMarkedInstalled()
        {
            var folder = Path.Combine(Path.GetTempPath(), "vl-amazon-" + Guid.NewGuid().ToString("N"));
            var sql = Path.Combine(folder, "Games", "Sql");
            Directory.CreateDirectory(sql);
            var original = AmazonGames.DataFolder;
            try
            {
                AmazonGames.DataFolder = folder;
                Assert.Empty(AmazonGames.GetInstalledGameIds());

                using (var connection = new SqliteConnection("Data Source=" + Path.Combine(sql, "GameInstallInfo.sqlite") + ";Pooling=False"))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText =
                            "CREATE TABLE DbSet (Id TEXT PRIMARY KEY, InstallDirectory TEXT, Installed INTEGER, ProductTitle TEXT);" +
                            "INSERT INTO DbSet VALUES ('amzn1.adg.product.1', 'C:\\Amazon Games\\Library\\Tomb Raider', 1, 'Tomb Raider');" +
                            "INSERT INTO DbSet VALUES ('amzn1.adg.product.2', 'C:\\Amazon Games\\Library\\Fallout 3', 0, 'Fallout 3');";
                        command.ExecuteNonQuery();
                    }
                }

                var installed = AmazonGames.GetInstalledGameIds();

                Assert.Equal("Tomb Raider", Assert.Single(installed, g => g.Key == "amzn1.adg.product.1").Value);
                Assert.False(installed.ContainsKey("amzn1.adg.product.2"));
            }
            finally
            {
                AmazonGames.DataFolder = original;
                Directory.Delete(folder, true);
            }
        }
    }
}
