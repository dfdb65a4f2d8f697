using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class StartupAppsTests : IDisposable
    {
        private readonly string m_Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vl-startup-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(m_Folder, true);

        // A program of the test's own: writes its arguments to a file, one a line
        private string MakeRecorder(string name)
        {
            var path = Path.Combine(m_Folder, name);
            File.WriteAllText(path, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + path + ".args'\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        private void Add(string path, string commandLine, bool startWithValtaLor) =>
            Root.DataManager.StartupAppSettings.TryAdd(new KeyValuePair<string, string>(path, commandLine),
                new StartupAppSettings { ApplicationPath = path, CommandLine = commandLine, StartWithValtaLor = startWithValtaLor, StartWithBigBox = true });

        [Fact]
        public void AppsSetToStartWithValtaLorStartWithTheirCommandLine()
        {
            Root.DataManager = new DataManager(m_Folder);
            var withValtaLor = MakeRecorder("tool.exe");
            var bigBoxOnly = MakeRecorder("bigbox tool.exe");
            Add(withValtaLor, "--minimized \"two words\"", true);
            Add(bigBoxOnly, null, false);

            StartupAppSettings.StartAll();
            for (var i = 0; i < 100 && !File.Exists(withValtaLor + ".args"); i++)
                Thread.Sleep(50);
            Thread.Sleep(200);

            Assert.Equal(new[] { "--minimized", "two words" }, File.ReadAllLines(withValtaLor + ".args"));
            Assert.False(File.Exists(bigBoxOnly + ".args"));
        }
    }
}
