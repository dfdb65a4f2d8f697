/*
 * Lets an options page toggle whether images always open fullscreen, loading the flag from
 * Root.DataManager.Settings in the constructor and writing it back in Save.
 */
using Unbroken.ValtaLor.Properties;


namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsViewingViewModel : OptionsPageViewModelBase
    {
        #region ViewImagesFullscreen

        private bool _viewImagesFullscreen;
        
        public bool ViewImagesFullscreen
        {
            get { return _viewImagesFullscreen; }
            // Change notification is raised on each set, including the initial load in the
            // constructor, so bound controls show the stored value.
            set
            {
                _viewImagesFullscreen = value;
                NotifyOfPropertyChange(() => ViewImagesFullscreen);
            }
        }

        public string ViewImagesFullscreenLabel
        {
            get { return Strings.LabelAlwaysGoFullscreenViewingImages; }
        }
        #endregion

        public OptionsViewingViewModel()
            : base(Strings.LabelViewing)
        {
            ViewImagesFullscreen = Root.DataManager.Settings.AlwaysShowImagesFullscreen;
        }

        public override void Save()
        {
            Root.DataManager.Settings.AlwaysShowImagesFullscreen = ViewImagesFullscreen;
        }
    }
}
