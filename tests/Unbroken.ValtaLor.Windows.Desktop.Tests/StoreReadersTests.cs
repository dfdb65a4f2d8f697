using System;
using System.IO;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames;
using Unbroken.ValtaLor.Windows.Integrations.Gog;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    /// <summary>The readers of the games that the stores' launchers installed, on launcher files the tests write.</summary>
    public class StoreReadersTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "vl-stores-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        private string Write(string relativePath, string text)
        {
            var path = Path.Combine(m_Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void SteamInstalledGamesAreTheManifestsOfEveryLibraryFolder()
        {
            var steam = Path.Combine(m_Folder, "Steam");
            var library = Path.Combine(m_Folder, "Second Library");
            Write(Path.Combine("Steam", "steamapps", "libraryfolders.vdf"),
                "\"libraryfolders\"\n{\n\t\"0\"\n\t{\n\t\t\"path\"\t\t\"" + steam.Replace("\\", "\\\\") + "\"\n\t}\n\t\"1\"\n\t{\n\t\t\"path\"\t\t\"" + library.Replace("\\", "\\\\") + "\"\n\t}\n}\n");
            Write(Path.Combine("Steam", "steamapps", "appmanifest_220.acf"), "\"AppState\"\n{\n\t\"appid\"\t\t\"220\"\n\t\"name\"\t\t\"Half-Life 2\"\n\t\"StateFlags\"\t\t\"4\"\n}\n");
            // Installed, an update downloading (UpdateStarted, FullyInstalled, UpdateRequired)
            Write(Path.Combine("Second Library", "steamapps", "appmanifest_70.acf"), "\"AppState\"\n{\n\t\"appid\"\t\t\"70\"\n\t\"name\"\t\t\"Half-Life\"\n\t\"StateFlags\"\t\t\"1030\"\n}\n");
            // Still downloading its first install (UpdateStarted, UpdateRequired)
            Write(Path.Combine("Steam", "steamapps", "appmanifest_240.acf"), "\"AppState\"\n{\n\t\"appid\"\t\t\"240\"\n\t\"name\"\t\t\"Counter-Strike: Source\"\n\t\"StateFlags\"\t\t\"1026\"\n}\n");
            Write(Path.Combine("Steam", "steamapps", "notes.txt"), "\"appid\"\t\t\"999\"");

            var installed = Steam.GetInstalledAppIds(steam);

            Assert.Equal(2, installed.Count);
            Assert.Equal("Half-Life 2", installed["220"]);
            Assert.Equal("Half-Life", installed["70"]);
        }

        [Fact]
        public void GogGamesAreFoundByTheirInfoFiles()
        {
            Write(Path.Combine("Games", "goggame-1207658924.info"), "{ \"gameId\": \"1207658924\", \"name\": \"Unreal Gold\" }");
            Write(Path.Combine("Games", "Witcher", "goggame-renamed.info"), "{ \"gameId\": \"1207664643\", \"name\": \"The Witcher\" }");
            var games = Path.Combine(m_Folder, "Games");

            var all = Gog.GetGogGamesFromDirectory(games, false);
            var top = Gog.GetGogGamesFromDirectory(games, true);

            Assert.Equal(Path.Combine(games, "Witcher"), all["1207664643"]);
            Assert.Equal(games, Assert.Single(top).Value);
            Assert.True(Gog.IsGameInstalled(new Game { GogAppId = "1207658924", ApplicationPath = Path.Combine(games, "unreal.exe") }));
            Assert.False(Gog.IsGameInstalled(new Game { GogAppId = "1207664643", ApplicationPath = Path.Combine(games, "unreal.exe") }));
        }

        [Fact]
        public void EpicInstalledGamesAreTheLauncherManifests()
        {
            Write(Path.Combine("Manifests", "A1.item"), "{\n\t\"DisplayName\": \"Control \\\"Ultimate\\\"\",\n\t\"AppName\": \"Calluna\"\n}");
            Write(Path.Combine("Manifests", "B2.item"), "{\n\t\"AppName\": \"Fortnite\"\n}");
            Write(Path.Combine("Manifests", "broken.item"), "{ \"DisplayName\": \"No id\" }");
            // The launcher writes the manifest when the download starts, and one for each installed DLC of a game
            Write(Path.Combine("Manifests", "C3.item"), "{\n\t\"bIsIncompleteInstall\": true,\n\t\"AppName\": \"Sugar\",\n\t\"MainGameAppName\": \"Sugar\"\n}");
            Write(Path.Combine("Manifests", "D4.item"), "{\n\t\"bIsIncompleteInstall\": false,\n\t\"AppName\": \"CallunaExpansion1\",\n\t\"MainGameAppName\": \"Calluna\"\n}");

            var installed = Epic.GetInstalledGames(Path.Combine(m_Folder, "Manifests"));

            Assert.Equal(2, installed.Count);
            Assert.Equal("Control \"Ultimate\"", installed["Calluna"]);
            Assert.Equal("Fortnite", installed["Fortnite"]);
        }
    }
}
