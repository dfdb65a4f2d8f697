using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations;
using Unbroken.ValtaLor.Windows.Integrations.MAME;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// Emulator controllers (those of plugin assemblies first, then the program's own for RetroArch and MAME) and the
    /// prompts that launching shows.
    /// </summary>
    public static partial class Root
    {
        private static readonly EmulatorPlugin[] s_BuiltInEmulatorPlugins = { new RetroArchEmulatorPlugin(), new MameEmulatorPlugin() };

        public static Desktop.ApplicationSpecific ApplicationSpecific { get; } = new Desktop.ApplicationSpecific();

        public static IEnumerable<EmulatorPlugin> EmulatorPlugins => s_Plugins.Value.OfType<EmulatorPlugin>().Concat(s_BuiltInEmulatorPlugins);

        /// <summary>
        /// The controller for an emulator known by name (its title or its program's file name): the first whose emulator name
        /// the name holds and that runs the platform; null when none knows it.
        /// </summary>
        public static EmulatorPlugin GetBestEmulatorController(string emulatorName, string platform = null)
        {
            if (string.IsNullOrWhiteSpace(emulatorName))
                return null;
            return EmulatorPlugins.FirstOrDefault(p => !string.IsNullOrEmpty(p.EmulatorName)
                && emulatorName.IndexOf(p.EmulatorName, StringComparison.OrdinalIgnoreCase) >= 0
                && (platform == null || p.SupportsPlatform(platform)));
        }

        public static EmulatorPlugin GetBestEmulatorController(Emulator emulator, string platform = null)
        {
            if (emulator == null)
                return null;
            return GetBestEmulatorController(emulator.Title, platform)
                ?? GetBestEmulatorController(Path.GetFileNameWithoutExtension(emulator.ApplicationPath ?? string.Empty), platform);
        }
    }
}
