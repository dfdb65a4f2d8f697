using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Badges;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

public class GameLaunchingTests
{
    [Fact]
    public void PlayingAGameStartsItsEmulatorWithTheCommandLineAndRecordsThePlayTime()
    {
        var folder = Path.Combine(Path.GetTempPath(), "launch-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            // A stand-in emulator of the test's own: writes its arguments to a file, plays for a second
            var emulatorPath = Path.Combine(folder, "emulator.sh");
            var argsPath = Path.Combine(folder, "args.txt");
            File.WriteAllText(emulatorPath, "#!/bin/sh\necho \"$@\" > '" + argsPath + "'\nsleep 1\n");
            Process.Start("chmod", "+x \"" + emulatorPath + "\"").WaitForExit();

            var emulator = new Emulator { Title = "Recorder", ApplicationPath = emulatorPath, CommandLine = "-fullscreen" };
            emulator.Platforms.Add(new EmulatorPlatform { Platform = "Nintendo Entertainment System", CommandLine = "-nes" });
            Root.DataManager.Emulators.TryAdd(emulator.Id, emulator);
            var game = new Game { Title = "Test Game", Platform = "Nintendo Entertainment System", ApplicationPath = Path.Combine(folder, "rom one.nes"), EmulatorId = emulator.Id };

            var error = game.Play(false, true, false, false, Root.DataManager);
            Assert.Null(error);
            GameTimeTracker.Start(game);
            Assert.True(GameBase.LaunchingProcess.WaitForExit(10000));
            Thread.Sleep(500);

            Assert.Equal("-fullscreen -nes " + Path.Combine(folder, "rom one.nes"), File.ReadAllText(argsPath).Trim());
            Assert.InRange(game.PlayTime, 1, 5);
            Assert.NotNull(game.PlayEmulator(Root.DataManager, null, game.ApplicationPath, "no such emulator", null, null));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void BadgesFollowTheGamesData()
    {
        var game = new Game { Title = "Badged", ApplicationPath = "steam://rungameid/220" };
        Assert.True(new UnplayedBadge().AppliesTo(game));
        Assert.True(new SteamBadge().AppliesTo(game));
        Assert.False(new FavoriteBadge().GetAppliesToGame(game));
        game.Favorite = true;
        game.PlayCount = 1;
        Assert.True(new FavoriteBadge().GetAppliesToGame(game));
        Assert.False(new UnplayedBadge().AppliesTo(game));
        game.AdditionalApplications.Add(new AdditionalApplication { Disc = 1 });
        Assert.False(new MultipleDiscsBadge().AppliesTo(game));
        game.AdditionalApplications.Add(new AdditionalApplication { Disc = 2 });
        Assert.True(new MultipleDiscsBadge().AppliesTo(game));
    }
}
