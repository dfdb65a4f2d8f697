using System.Collections.Generic;
using System.Linq;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// The values that DOSBox accepts for the settings of its .conf file (key: the value written to the file, value: the text shown).
    /// </summary>
    public static class DosBox
    {
        private static Dictionary<string, string> Same(params string[] values) => values.ToDictionary(v => v, v => v);

        public static Dictionary<string, string> MachineTypes { get; } = new Dictionary<string, string>
        {
            { "hercules", "Hercules" }, { "cga", "CGA" }, { "tandy", "Tandy" }, { "pcjr", "PCjr" }, { "ega", "EGA" },
            { "vgaonly", "VGA only" }, { "svga_s3", "SVGA (S3 Trio)" }, { "svga_et3000", "SVGA (Tseng ET3000)" },
            { "svga_et4000", "SVGA (Tseng ET4000)" }, { "svga_paradise", "SVGA (Paradise PVGA1A)" }, { "vesa_nolfb", "VESA (no linear frame buffer)" },
            { "vesa_oldvbe", "VESA (VBE 1.2)" }
        };

        public static Dictionary<string, string> MemorySizes { get; } = Same("1", "2", "4", "8", "16", "32", "63");
        public static Dictionary<string, string> CpuCores { get; } = new Dictionary<string, string> { { "auto", "Auto" }, { "dynamic", "Dynamic" }, { "normal", "Normal" }, { "simple", "Simple" } };
        public static Dictionary<string, string> CpuCycles { get; } = new Dictionary<string, string> { { "auto", "Auto" }, { "max", "Max" }, { "3000", "3000" }, { "10000", "10000" }, { "20000", "20000" }, { "50000", "50000" } };
        public static Dictionary<string, string> CpuCycleChanges { get; } = Same("10", "20", "50", "100", "500", "1000", "2000", "5000");
        public static Dictionary<string, string> OutputMethods { get; } = new Dictionary<string, string> { { "surface", "Surface" }, { "overlay", "Overlay" }, { "opengl", "OpenGL" }, { "openglnb", "OpenGL (no bilinear)" }, { "ddraw", "DirectDraw" } };
        public static Dictionary<string, string> ScalerMethods { get; } = Same("none", "normal2x", "normal3x", "advmame2x", "advmame3x", "advinterp2x", "advinterp3x", "hq2x", "hq3x", "2xsai", "super2xsai", "supereagle", "tv2x", "tv3x", "rgb2x", "rgb3x", "scan2x", "scan3x");
        public static Dictionary<string, string> FullscreenResolutions { get; } = new Dictionary<string, string> { { "original", "Original" }, { "desktop", "Desktop" }, { "640x480", "640x480" }, { "800x600", "800x600" }, { "1024x768", "1024x768" }, { "1280x1024", "1280x1024" }, { "1920x1080", "1920x1080" } };
        public static Dictionary<string, string> WindowedResolutions { get; } = new Dictionary<string, string> { { "original", "Original" }, { "640x480", "640x480" }, { "800x600", "800x600" }, { "1024x768", "1024x768" }, { "1280x1024", "1280x1024" } };
        public static Dictionary<string, string> KeyboardLayouts { get; } = new Dictionary<string, string> { { "auto", "Auto" }, { "none", "None (US)" }, { "uk", "United Kingdom" }, { "gr", "German" }, { "fr", "French" }, { "it", "Italian" }, { "sp", "Spanish" }, { "sv", "Swedish" }, { "nl", "Dutch" } };
        public static Dictionary<string, string> JoystickTypes { get; } = new Dictionary<string, string> { { "auto", "Auto" }, { "2axis", "2 axes" }, { "4axis", "4 axes" }, { "4axis_2", "4 axes (second stick)" }, { "fcs", "Thrustmaster FCS" }, { "ch", "CH Flightstick" }, { "none", "None" } };
        public static Dictionary<string, string> SampleRates { get; } = Same("44100", "48000", "32000", "22050", "16000", "11025", "8000", "49716");
        public static Dictionary<string, string> BlockSizes { get; } = Same("1024", "2048", "4096", "8192", "512", "256");
        public static Dictionary<string, string> Prebuffers { get; } = Same("10", "20", "30", "40", "50", "100");
        public static Dictionary<string, string> MidiDevices { get; } = new Dictionary<string, string> { { "default", "Default" }, { "win32", "Windows MIDI" }, { "alsa", "ALSA" }, { "oss", "OSS" }, { "coreaudio", "Core Audio" }, { "mt32", "Roland MT-32" }, { "none", "None" } };
        public static Dictionary<string, string> Mpu401Types { get; } = new Dictionary<string, string> { { "intelligent", "Intelligent" }, { "uart", "UART" }, { "none", "None" } };
        public static Dictionary<string, string> SoundBlasterTypes { get; } = new Dictionary<string, string> { { "sb1", "Sound Blaster 1.0" }, { "sb2", "Sound Blaster 2.0" }, { "sbpro1", "Sound Blaster Pro" }, { "sbpro2", "Sound Blaster Pro 2" }, { "sb16", "Sound Blaster 16" }, { "gb", "Game Blaster" }, { "none", "None" } };
        public static Dictionary<string, string> IoAddresses { get; } = Same("220", "240", "260", "280", "2a0", "2c0", "2e0", "300");
        public static Dictionary<string, string> Irqs { get; } = Same("7", "5", "3", "9", "10", "11", "12");
        public static Dictionary<string, string> Dmas { get; } = Same("1", "5", "0", "3", "6", "7");
        public static Dictionary<string, string> HighDmas { get; } = Same("5", "1", "0", "3", "6", "7");
        public static Dictionary<string, string> OplModes { get; } = new Dictionary<string, string> { { "auto", "Auto" }, { "cms", "CMS" }, { "opl2", "OPL2" }, { "dualopl2", "Dual OPL2" }, { "opl3", "OPL3" }, { "none", "None" } };
        public static Dictionary<string, string> OplProviders { get; } = new Dictionary<string, string> { { "default", "Default" }, { "compat", "Compatible" }, { "fast", "Fast" } };
        public static Dictionary<string, string> OplSampleRates { get; } = Same("44100", "49716", "48000", "32000", "22050", "16000", "11025", "8000");
        public static Dictionary<string, string> GravisSampleRates { get; } = Same("44100", "48000", "32000", "22050", "16000", "11025", "8000", "49716");
        public static Dictionary<string, string> GravisIoAddresses { get; } = Same("240", "220", "260", "280", "2a0", "2c0", "2e0", "300");
        public static Dictionary<string, string> GravisIrqs { get; } = Same("5", "3", "7", "9", "10", "11", "12");
        public static Dictionary<string, string> GravisDmas { get; } = Same("3", "0", "1", "5", "6", "7");
        public static Dictionary<string, string> PcSpeakerSampleRates { get; } = Same("44100", "48000", "32000", "22050", "16000", "11025", "8000", "49716");
        public static Dictionary<string, string> TandySampleRates { get; } = Same("44100", "48000", "32000", "22050", "16000", "11025", "8000", "49716");
        public static Dictionary<string, string> ActivePriorities { get; } = new Dictionary<string, string> { { "higher", "Higher" }, { "normal", "Normal" }, { "lower", "Lower" } };
        public static Dictionary<string, string> InactivePriorities { get; } = new Dictionary<string, string> { { "higher", "Higher" }, { "normal", "Normal" }, { "lower", "Lower" }, { "pause", "Pause" } };
    }
}
