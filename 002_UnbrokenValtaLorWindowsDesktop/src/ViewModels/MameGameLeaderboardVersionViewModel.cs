/*
 * Holds one leaderboard version's caption, ROM file and support flag, fixed at construction and
 * exposed through getter-only properties, so an instance never changes after it is built.
 */
using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class MameGameLeaderboardVersionViewModel
    {
        // Fields
        private readonly string caption;
        private readonly string romFile;
        private readonly bool supported;

        // Constructor
        public MameGameLeaderboardVersionViewModel(string caption, string romFile, bool supported)
        {
            // Arguments are stored without checks, so a null caption or ROM file passes straight
            // through to the properties.
            this.caption = caption;
            this.romFile = romFile;
            this.supported = supported;
        }
        
        // Properties
        public string Caption => this.caption;
        
        public string RomFile => this.romFile;
        
        public bool Supported => this.supported;
    }
}
