/*
 * Serves as the page where the user picks which media kinds go into the Android export. It holds
 * one selectable row per kind, all checked at the start, and exposes each row's state as a bool.
 * SelectAll and SelectNone set every row at once. On each activation it reads the games page's
 * choice to decide where Back leads.
 */
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using System;
using System.Linq;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ExportToAndroidMediaWizardPageViewModel : WizardPageViewModelBase
    {
        private readonly ExportToAndroidGamesWizardPageViewModel m_GamesModel;
        /// <summary>
        /// Holds exactly one row per media type, built in the constructor. The Export getters
        /// depend on this.
        /// </summary>
        private readonly BindableCollection<ExportToAndroidMediaTypeViewModel> m_MediaTypes;

        public string TypesOfMediaLabel
        {
            get { return Strings.LabelTypesOfMedia; }
        }

        public string SelectAllLabel
        {
            get { return Strings.LabelSelectAll; }
        }

        public string SelectNoneLabel
        {
            get { return Strings.LabelSelectNone; }
        }
        
        public bool ExportBoxFront
        {
            // Single throws unless exactly one row has this type. The constructor adds each of the
            // six types once, so each lookup finds its row and reads its current check state.
            get { return m_MediaTypes.Single(m => m.MediaType == ExportToAndroidMediaType.BoxFront).IsSelected; }
        }

        public bool ExportClearLogo
        {
            get { return m_MediaTypes.Single(m => m.MediaType == ExportToAndroidMediaType.ClearLogo).IsSelected; }
        }

        public bool ExportBackground
        {
            get { return m_MediaTypes.Single(m => m.MediaType == ExportToAndroidMediaType.Background).IsSelected; }
        }

        public bool ExportGameTitleScreenshot
        {
            get { return m_MediaTypes.Single(m => m.MediaType == ExportToAndroidMediaType.GameTitleScreenshot).IsSelected; }
        }

        public bool ExportGameplayScreenshot
        {
            get { return m_MediaTypes.Single(m => m.MediaType == ExportToAndroidMediaType.GameplayScreenshot).IsSelected; }
        }

        public bool ExportGameplayVideo
        {
            get { return m_MediaTypes.Single(m => m.MediaType == ExportToAndroidMediaType.GameplayVideo).IsSelected; }
        }

        public BindableCollection<ExportToAndroidMediaTypeViewModel> MediaTypes
        {
            get { return m_MediaTypes; }
        }
        
        public ExportToAndroidMediaWizardPageViewModel(ExportToAndroidGamesWizardPageViewModel gamesModel)
        {
            m_GamesModel = gamesModel;
            Title = Strings.LabelMediaToInclude;
            // All six kinds start checked, so leaving this page untouched exports every media
            // kind.
            m_MediaTypes = new BindableCollection<ExportToAndroidMediaTypeViewModel>
            {
                new ExportToAndroidMediaTypeViewModel(ExportToAndroidMediaType.BoxFront, Strings.LabelBoxFrontImages, true),
                new ExportToAndroidMediaTypeViewModel(ExportToAndroidMediaType.ClearLogo, Strings.LabelClearLogoImages, true),
                new ExportToAndroidMediaTypeViewModel(ExportToAndroidMediaType.Background, Strings.LabelBackgroundImages, true),
                new ExportToAndroidMediaTypeViewModel(ExportToAndroidMediaType.GameTitleScreenshot, Strings.LabelGameTitleScreenshotImages, true),
                new ExportToAndroidMediaTypeViewModel(ExportToAndroidMediaType.GameplayScreenshot, Strings.LabelGameplayScreenshotImages, true),
                new ExportToAndroidMediaTypeViewModel(ExportToAndroidMediaType.GameplayVideo, Strings.LabelGameplayVideos, true)
            };
        }

        public override bool Validate()
        {
            return true;
        }

        public override void OnActivated()
        {
            // Back returns to the page that led here. Choosing just the selected games means the
            // games page; choosing the whole collection means the platforms page. This is
            // recomputed on every activation because the choice can change.
            BackType = (m_GamesModel.SelectedGamesOnly ? typeof(ExportToAndroidGamesWizardPageViewModel) : typeof(ExportToAndroidPlatformsWizardPageViewModel));
        }

        public override void OnDeactivated()
        {
            
        }

        public override void OnCancelled()
        {
            
        }

        public void SelectAll()
        {
            foreach (var mediaType in MediaTypes)
            {
                // Each row raises its own notification, and only when its value changes.
                mediaType.IsSelected = true;
            }
        }

        public void SelectNone()
        {
            foreach (var mediaType in MediaTypes)
            {
                mediaType.IsSelected = false;
            }
        }
    }
}
