/*
 * Backs an options page of on/off switches that control which details are shown for a platform.
 * The constructor copies each ShowPlatform* flag from Root.DataManager.Settings into a private
 * field. The view binds to the bool properties and their paired label strings, and Save copies
 * every field back to the same setting. Until Save runs, the settings object is not touched, so
 * edits made on the page and then abandoned leave the stored flags as they were. Adding a switch
 * means changing the field, the property, the label, the constructor and Save together.
 */
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Derives from OptionsPageViewModelBase, whose constructor takes the page title and whose Save
    /// this class overrides to write the switches back.
    /// </summary>
    public class OptionsPlatformFilterDetailsPageViewModel : OptionsPageViewModelBase
    {
        /// <summary>
        /// One backing field per switch, 23 in all. Each is filled in the constructor from its
        /// matching setting, is changed only through its property while the page is open, and is
        /// read back in Save.
        /// </summary>
        private bool _showBanner;
        private bool _showCpu;
        private bool _showDefaultEmulator;
        private bool _showDeveloper;
        private bool _showDevice;
        private bool _showDisplay;
        private bool _showFanart;
        private bool _showGamesCompleted;
        private bool _showGraphics;
        private bool _showLastPlayedDate;
        private bool _showLastPlayedGame;
        private bool _showManufacturer;
        private bool _showMaxControllers;
        private bool _showMedia;
        private bool _showMemory;
        private bool _showMostPlayedGame;
        private bool _showNotes;
        private bool _showPlayCount;
        private bool _showPlayTime;
        private bool _showReleaseDate;
        private bool _showSound;
        private bool _showTotalGames;
        private bool _showVideo;

        /// <summary>
        /// Like every switch below, the setter only stores the value and raises no change
        /// notification. The constructor sets all values before the object can be bound to a view,
        /// so the initial state does not need one.
        /// </summary>
        public bool ShowBanner
        {
            get { return _showBanner; }
            set { _showBanner = value; }
        }
        /// <summary>
        /// The image and video switches (banner, device, fanart, video) take labels phrased as
        /// "show ..." from Strings.Label*. The data switches below mostly take plain field-name
        /// labels from Strings.Field*.
        /// </summary>
        public string ShowBannerLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelShowBannerImagesInPlatformDetails; } }


        public bool ShowCpu
        {
            get { return _showCpu; }
            set { _showCpu = value; }
        }
        public string CpuLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldCpu; } }


        public bool ShowDefaultEmulator
        {
            get { return _showDefaultEmulator; }
            set { _showDefaultEmulator = value; }
        }
        /// <summary>
        /// This is the one data switch whose label comes from a Label* string rather than a Field*
        /// string.
        /// </summary>
        public string DefaultEmulatorLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelDefaultEmulatorBasic; } }


        public bool ShowDeveloper
        {
            get { return _showDeveloper; }
            set { _showDeveloper = value; }
        }
        public string DeveloperLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldDeveloper; } }


        public bool ShowDevice
        {
            get { return _showDevice; }
            set { _showDevice = value; }
        }
        public string ShowDeviceLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelShowDeviceImages; } }


        public bool ShowDisplay
        {
            get { return _showDisplay; }
            set { _showDisplay = value; }
        }
        public string DisplayLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldDisplay; } }


        public bool ShowFanart
        {
            get { return _showFanart; }
            set { _showFanart = value; }
        }
        public string ShowFanartLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelShowFanartImages; } }

        public bool ShowGamesCompleted
        {
            get { return _showGamesCompleted; }
            set { _showGamesCompleted = value; }
        }
        public string GamesCompletedLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldGamesCompleted; } }

        public bool ShowGraphics
        {
            get { return _showGraphics; }
            set { _showGraphics = value; }
        }
        public string GraphicsLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldGraphics; } }

        public bool ShowLastPlayedDate
        {
            get { return _showLastPlayedDate; }
            set { _showLastPlayedDate = value; }
        }
        public string LastPlayedDateLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldLastPlayedDate; } }


        public bool ShowLastPlayedGame
        {
            get { return _showLastPlayedGame; }
            set { _showLastPlayedGame = value; }
        }
        public string LastPlayedGameLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldLastPlayedGame; } }


        public bool ShowManufacturer
        {
            get { return _showManufacturer; }
            set { _showManufacturer = value; }
        }
        public string ManufacturerLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldManufacturer; } }


        public bool ShowMaxControllers
        {
            get { return _showMaxControllers; }
            set { _showMaxControllers = value; }
        }
        public string MaxControllersLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldMaxControllers; } }

        public bool ShowMedia
        {
            get { return _showMedia; }
            set { _showMedia = value; }
        }
        public string MediaLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldMedia; } }


        public bool ShowMemory
        {
            get { return _showMemory; }
            set { _showMemory = value; }
        }
        public string MemoryLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldMemory; } }


        public bool ShowMostPlayedGame
        {
            get { return _showMostPlayedGame; }
            set { _showMostPlayedGame = value; }
        }
        public string MostPlayedGameLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldMostPlayedGame; } }


        public bool ShowNotes
        {
            get { return _showNotes; }
            set { _showNotes = value; }
        }
        public string NotesLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldNotes; } }


        public bool ShowPlayCount
        {
            get { return _showPlayCount; }
            set { _showPlayCount = value; }
        }
        public string PlayCountLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldPlayCount; } }


        public bool ShowPlayTime
        {
            get { return _showPlayTime; }
            set { _showPlayTime = value; }
        }
        public string PlayTimeLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldPlayTime; } }


        public bool ShowReleaseDate
        {
            get { return _showReleaseDate; }
            set { _showReleaseDate = value; }
        }
        public string ReleaseDateLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldReleaseDate; } }

        /// <summary>
        /// Not tied to any switch: ShowLabel is a single shared caption, taken from
        /// Strings.LabelShowBare, that the view can show alongside all of them.
        /// </summary>
        public string ShowLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelShowBare; } }


        public bool ShowSound
        {
            get { return _showSound; }
            set { _showSound = value; }
        }
        public string SoundLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldSound; } }


        public bool ShowTotalGames
        {
            get { return _showTotalGames; }
            set { _showTotalGames = value; }
        }
        public string TotalGamesLabel { get { return Unbroken.ValtaLor.Properties.Strings.FieldTotalGames; } }


        public bool ShowVideo
        {
            get { return _showVideo; }
            set { _showVideo = value; }
        }
        public string ShowVideoLabel { get { return Unbroken.ValtaLor.Properties.Strings.LabelShowVideos; } }

        /// <summary>
        /// Passes the localized page title to the base, then loads the current value of each
        /// setting into its property, so the page opens showing what is stored.
        /// </summary>
        public OptionsPlatformFilterDetailsPageViewModel()
            : base(Unbroken.ValtaLor.Properties.Strings.LabelPlatformDetails)
        {
            // Each assignment reads one independent flag, so their order carries no meaning; what
            // matters is that every property is paired with the setting of the same topic.
            ShowBanner = Root.DataManager.Settings.ShowPlatformBanner;
            ShowCpu = Root.DataManager.Settings.ShowPlatformCpu;
            ShowDefaultEmulator = Root.DataManager.Settings.ShowPlatformDefaultEmulator;
            ShowDeveloper = Root.DataManager.Settings.ShowPlatformDeveloper;
            ShowDevice = Root.DataManager.Settings.ShowPlatformDevice;
            ShowDisplay = Root.DataManager.Settings.ShowPlatformDisplay;
            ShowFanart = Root.DataManager.Settings.ShowPlatformFanart;
            ShowGamesCompleted = Root.DataManager.Settings.ShowPlatformGamesCompleted;
            ShowGraphics = Root.DataManager.Settings.ShowPlatformGraphics;
            ShowLastPlayedDate = Root.DataManager.Settings.ShowPlatformLastPlayedDate;
            ShowLastPlayedGame = Root.DataManager.Settings.ShowPlatformLastPlayedGame;
            ShowManufacturer = Root.DataManager.Settings.ShowPlatformManufacturer;
            ShowMaxControllers = Root.DataManager.Settings.ShowPlatformMaxControllers;
            ShowMedia = Root.DataManager.Settings.ShowPlatformMedia;
            ShowMemory = Root.DataManager.Settings.ShowPlatformMemory;
            ShowMostPlayedGame = Root.DataManager.Settings.ShowPlatformMostPlayedGame;
            ShowNotes = Root.DataManager.Settings.ShowPlatformNotes;
            ShowPlayCount = Root.DataManager.Settings.ShowPlatformPlayCount;
            // Property ShowPlayTime maps to the setting spelled ShowPlatformPlaytime. The pairing
            // comes from this assignment, not from the names, so a rename must keep this line and
            // its twin in Save in step.
            ShowPlayTime = Root.DataManager.Settings.ShowPlatformPlaytime;
            ShowReleaseDate = Root.DataManager.Settings.ShowPlatformReleaseDate;
            ShowSound = Root.DataManager.Settings.ShowPlatformSound;
            ShowTotalGames = Root.DataManager.Settings.ShowPlatformTotalGames;
            ShowVideo = Root.DataManager.Settings.ShowPlatformVideo;
        }

        /// <summary>
        /// Writes every switch back to its setting, using the same pairings as the constructor,
        /// line for line. A switch left out here would still appear on the page, but changes to it
        /// would be dropped on save.
        /// </summary>
        public override void Save()
        {
            Root.DataManager.Settings.ShowPlatformBanner = ShowBanner;
            Root.DataManager.Settings.ShowPlatformCpu = ShowCpu;
            Root.DataManager.Settings.ShowPlatformDefaultEmulator = ShowDefaultEmulator;
            Root.DataManager.Settings.ShowPlatformDeveloper = ShowDeveloper;
            Root.DataManager.Settings.ShowPlatformDevice = ShowDevice;
            Root.DataManager.Settings.ShowPlatformDisplay = ShowDisplay;
            Root.DataManager.Settings.ShowPlatformFanart = ShowFanart;
            Root.DataManager.Settings.ShowPlatformGamesCompleted = ShowGamesCompleted;
            Root.DataManager.Settings.ShowPlatformGraphics = ShowGraphics;
            Root.DataManager.Settings.ShowPlatformLastPlayedDate = ShowLastPlayedDate;
            Root.DataManager.Settings.ShowPlatformLastPlayedGame = ShowLastPlayedGame;
            Root.DataManager.Settings.ShowPlatformManufacturer = ShowManufacturer;
            Root.DataManager.Settings.ShowPlatformMaxControllers = ShowMaxControllers;
            Root.DataManager.Settings.ShowPlatformMedia = ShowMedia;
            Root.DataManager.Settings.ShowPlatformMemory = ShowMemory;
            Root.DataManager.Settings.ShowPlatformMostPlayedGame = ShowMostPlayedGame;
            Root.DataManager.Settings.ShowPlatformNotes = ShowNotes;
            Root.DataManager.Settings.ShowPlatformPlayCount = ShowPlayCount;
            Root.DataManager.Settings.ShowPlatformPlaytime = ShowPlayTime;
            Root.DataManager.Settings.ShowPlatformReleaseDate = ShowReleaseDate;
            Root.DataManager.Settings.ShowPlatformSound = ShowSound;
            Root.DataManager.Settings.ShowPlatformTotalGames = ShowTotalGames;
            Root.DataManager.Settings.ShowPlatformVideo = ShowVideo;
        }
    }
}
