/*
 * Lets an options page choose between VLC and Windows Media Player playback, stored as one engine
 * name string in Root.DataManager.Settings.
 */
using Unbroken.ValtaLor.Properties;


namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsVideoPageViewModel : OptionsPageViewModelBase
    {
        #region UseVlc

        private bool _useVlc;
        
        public bool UseVlc
        {
            get { return _useVlc; }
            set { _useVlc = value; }
        }
        
        public string UseVlcLabel
        {
            get { return Strings.LabelUseVlc; }
        }

        #endregion
        #region UseWmp

        private bool _useWmp;

        public bool UseWmp
        {
            get { return _useWmp; }
            set { _useWmp = value; }
        }

        public string UseWmpLabel
        {
            get { return Strings.LabelUseWmp; }
        }
        #endregion

        public OptionsVideoPageViewModel()
            : base(Strings.LabelVideoPlayback)
        {
            // The match on "VLC" is exact and case-sensitive. Any other value, null included,
            // selects Windows Media Player, so exactly one flag starts true.
            UseVlc = Root.DataManager.Settings.VideoPlaybackEngine == "VLC";
            UseWmp = Root.DataManager.Settings.VideoPlaybackEngine != "VLC";
        }

        public override void Save()
        {
            // UseVlc alone decides the stored string, and UseVlc false writes "Windows Media
            // Player".
            Root.DataManager.Settings.VideoPlaybackEngine = UseVlc ? "VLC" : "Windows Media Player";
        }
    }
}
