namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An emulator set up by the user, and the platforms it runs.
    /// </summary>
    public class Emulator
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Title { get; set; }
        public string ApplicationPath { get; set; }
        public string CommandLine { get; set; }

        /// <summary>The AutoHotkey script run while a game plays in this emulator (for instance to close it with a key).</summary>
        public string AutoHotkeyScript { get; set; }
        public bool UsePauseScreen { get; set; }
        /// <summary>Whether this emulator's games may show the startup screen (no page of the emulator dialog sets it: the options and the game decide).</summary>
        public bool UseStartupScreen { get; set; } = true;
        public bool SuspendProcessOnPause { get; set; }
        public bool ForcefulPauseScreenActivation { get; set; }
        public bool SkipVersionCheck { get; set; }
        public List<EmulatorPlatform> Platforms { get; set; } = new List<EmulatorPlatform>();
    }

    /// <summary>A platform that an emulator runs, with its own command line; one emulator is the platform's default.</summary>
    public class EmulatorPlatform
    {
        public string Emulator { get; set; }
        public string Platform { get; set; }
        public string CommandLine { get; set; }
        public bool IsDefault { get; set; }
    }
}
