using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Badges;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

public class GameLaunchingTests : IDisposable
{
    private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "launch-test-" + Guid.NewGuid().ToString("N"));
    private readonly string m_PreviousRoot = NamingHelper.RootFolder;

    public GameLaunchingTests()
    {
        Directory.CreateDirectory(m_Folder);
    }

    public void Dispose()
    {
        NamingHelper.RootFolder = m_PreviousRoot;
        Directory.Delete(m_Folder, true);
    }

    // A stand-in program of the test's own: writes its arguments to a file, one a line, then runs the rest of the script
    private string MakeRecorder(string name, string argsFile, string then = "sleep 1")
    {
        var path = Path.Combine(m_Folder, name);
        File.WriteAllText(path, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + Path.Combine(m_Folder, argsFile) + "'\n" + then + "\n");
        Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        return path;
    }

    private string[] ReadArgs(string argsFile) => File.ReadAllLines(Path.Combine(m_Folder, argsFile));

    private Game MakeEmulatorGame(string autoHotkeyScript = null)
    {
        var emulator = new Emulator { Title = "Recorder", ApplicationPath = MakeRecorder("emulator.sh", "args.txt"), CommandLine = "-fullscreen", AutoHotkeyScript = autoHotkeyScript };
        emulator.Platforms.Add(new EmulatorPlatform { Platform = "Nintendo Entertainment System", CommandLine = "-nes" });
        Root.DataManager.Emulators.TryAdd(emulator.Id, emulator);
        return new Game { Title = "Test Game", Platform = "Nintendo Entertainment System", ApplicationPath = Path.Combine(m_Folder, "rom one.nes"), EmulatorId = emulator.Id };
    }

    [Fact]
    public void PlayingAGameStartsItsEmulatorWithTheCommandLineAndRecordsThePlayTime()
    {
        var game = MakeEmulatorGame();

        var error = game.Play(false, true, false, false, Root.DataManager);
        Assert.Null(error);
        GameTimeTracker.Start(game);
        Assert.True(GameBase.LaunchingProcess.WaitForExit(10000));
        Thread.Sleep(500);

        Assert.Equal(new[] { "-nes", Path.Combine(m_Folder, "rom one.nes") }, ReadArgs("args.txt"));
        Assert.InRange(game.PlayTime, 1, 5);
        Assert.NotNull(game.PlayEmulator(Root.DataManager, null, game.ApplicationPath, "no such emulator", null, null));
    }

    [Fact]
    public void TheGamesOrTheApplicationsOwnCommandLineReplacesThePlatformsAndTheEmulatorsDefault()
    {
        var game = MakeEmulatorGame();
        var emulator = Root.DataManager.Emulators[game.EmulatorId];
        var rom = "\"" + game.ApplicationPath + "\"";
        Assert.Equal("-fullscreen " + rom, GameLaunching.GetEmulatorCommandLine(game, emulator, "Sega Genesis", game.ApplicationPath));
        emulator.CommandLine = "-rompath %romlocation%";
        Assert.Equal("-rompath \"" + m_Folder + "\" " + rom, GameLaunching.GetEmulatorCommandLine(game, emulator, "Arcade", game.ApplicationPath));
        game.CommandLine = "-L \"cores\\mesen_libretro.dll\"";
        Assert.Equal(game.CommandLine + " " + rom, GameLaunching.GetEmulatorCommandLine(game, emulator, game.Platform, game.ApplicationPath));

        // A second disc played in the emulator starts with the command line of its own
        var disc = new AdditionalApplication { Name = "Disc 2", ApplicationPath = Path.Combine(m_Folder, "disc two.cue"), UseEmulator = true, EmulatorId = emulator.Id, CommandLine = "-disc2" };
        game.AdditionalApplications.Add(disc);
        Assert.Null(disc.Launch(false, true, false, false, game));
        Assert.True(GameBase.LaunchingProcess.WaitForExit(10000));
        Assert.Equal(new[] { "-disc2", disc.ApplicationPath }, ReadArgs("args.txt"));
    }

    [Fact]
    public void LaunchEventsAreRaisedOnceEachWithTheEmulator()
    {
        var game = MakeEmulatorGame();
        var raised = new List<string>();
        EventHandler launching = (s, e) => { lock (raised) raised.Add("launching " + ((Game)s).Title + " " + ((GameLaunchEventArgs)e).Emulator?.Title); };
        EventHandler exited = (s, e) => { lock (raised) raised.Add("exited " + ((Game)s).Title + " " + ((GameLaunchEventArgs)e).Emulator?.Title); };
        Game.GameLaunching += launching;
        Game.GameExited += exited;
        try
        {
            Assert.Null(game.Play(false, true, false, false, Root.DataManager));
            lock (raised)
                Assert.Equal(new[] { "launching Test Game Recorder" }, raised);
            Assert.True(GameBase.LaunchingProcess.WaitForExit(10000));
            Thread.Sleep(500);
            lock (raised)
                Assert.Equal(new[] { "launching Test Game Recorder", "exited Test Game Recorder" }, raised);
        }
        finally
        {
            Game.GameLaunching -= launching;
            Game.GameExited -= exited;
        }
    }

    [Fact]
    public void ShortcutsLinksAndDocumentsAreOpenedThroughTheShell()
    {
        foreach (var file in new[] { "Game.lnk", "Site.url", "Manual.pdf" })
        {
            var startInfo = GameLaunching.GetApplicationStartInfo(Path.Combine(m_Folder, file), null);
            Assert.True(startInfo.UseShellExecute, file);
            Assert.Equal(m_Folder, startInfo.WorkingDirectory);
        }
        Assert.False(GameLaunching.GetApplicationStartInfo(Path.Combine(m_Folder, "Game.exe"), "-windowed").UseShellExecute);
    }

    [Fact]
    public void DosBoxGetsTheMountsTheProgramAndTheCommandOptions()
    {
        var dosBox = MakeRecorder("dosbox.sh", "dosbox-args.txt", ":");
        var program = Path.Combine(m_Folder, "dos game", "GAME.EXE");
        var disc = Path.Combine(m_Folder, "disc one.cue");
        var game = new Game { Title = "DOS Game", ApplicationPath = program, UseDosBox = true, CustomDosBoxVersionPath = dosBox, DosBoxConfigurationPath = Path.Combine(m_Folder, "game.conf") };
        game.Mounts.Add(new Mount(game.Id, "File", disc, 'D', "CD-ROM/ISO", "ISO"));
        game.Mounts.Add(new Mount(game.Id, "Folder", Path.Combine(m_Folder, "floppy a"), 'A', "Floppy", "Floppy"));

        Assert.Null(game.Play(false, true, true, true, Root.DataManager));
        Assert.True(GameBase.LaunchingProcess.WaitForExit(10000));

        Assert.Equal(new[]
        {
            "-conf", Path.Combine(m_Folder, "game.conf"), "-noconsole",
            "-c", "@echo off", "-c", "pause",
            "-c", "imgmount D \"" + disc + "\" -t iso", "-c", "mount A \"" + Path.Combine(m_Folder, "floppy a") + "\" -t floppy",
            "-c", "mount c \"" + Path.Combine(m_Folder, "dos game") + "\"", "-c", "c:", "-c", "GAME.EXE",
            "-c", "pause", "-c", "exit",
        }, ReadArgs("dosbox-args.txt"));

        Assert.Null(game.Play(true, false, false, false, Root.DataManager));
        Assert.True(GameBase.LaunchingProcess.WaitForExit(10000));
        Assert.DoesNotContain("@echo off", ReadArgs("dosbox-args.txt"));
        Assert.DoesNotContain("pause", ReadArgs("dosbox-args.txt"));
        Assert.DoesNotContain("exit", ReadArgs("dosbox-args.txt"));
    }

    [Fact]
    public void TheEmulatorsAutoHotkeyScriptRunsWhileTheGameRuns()
    {
        NamingHelper.RootFolder = m_Folder;
        var autoHotkeyFolder = Path.Combine(m_Folder, "ThirdParty", "AutoHotkey");
        Directory.CreateDirectory(autoHotkeyFolder);
        // AutoHotkey of the test's own: records its arguments and its process id, then stays until it is ended
        File.Move(MakeRecorder("AutoHotkey.exe", "ahk-args.txt", "echo $$ > '" + Path.Combine(m_Folder, "ahk.pid") + "'\nexec sleep 30"), Path.Combine(autoHotkeyFolder, "AutoHotkey.exe"));
        var game = MakeEmulatorGame("$Esc::Process, Close, {{{StartupEXE}}}");

        Assert.Null(game.Play(false, true, false, false, Root.DataManager));
        var pidFile = Path.Combine(m_Folder, "ahk.pid");
        for (var i = 0; i < 100 && !File.Exists(pidFile); i++)
            Thread.Sleep(50);
        Thread.Sleep(100);
        var script = Assert.Single(ReadArgs("ahk-args.txt"));
        Assert.Equal("$Esc::Process, Close, emulator.sh", File.ReadAllText(script));
        var autoHotkey = Process.GetProcessById(int.Parse(File.ReadAllText(pidFile).Trim()));
        Assert.False(autoHotkey.HasExited);

        Assert.True(GameBase.LaunchingProcess.WaitForExit(10000));
        Assert.True(autoHotkey.WaitForExit(5000));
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
