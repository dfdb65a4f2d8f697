/*
 * Lets the user set seven display flags. The constructor copies each from
 * Root.DataManager.Settings, and Save writes each back. Deferred scrolling is the one flag held
 * inverted on the page and inverted again on save. The properties raise no change notifications,
 * so the view only reads the values set before it binds.
 */
using System;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsFeaturesPageViewModel : OptionsPageViewModelBase
    {
        bool m_ColorizeDividers;
        bool m_ColorizeScrollbar;
        bool m_ColorizeGameSelections;
        bool m_ColorizeGameDetailsPopup;
        bool m_ColorizeBackgroundFade;
        bool m_UseRandomColorTheme;
        /// <summary>
        /// Holds the inverse of the stored UseDeferredScrolling setting, not the setting itself.
        /// </summary>
        bool m_UseDeferredScrolling;

        public Boolean ColorizeDividers
        {
            get { return this.m_ColorizeDividers; }
            set { this.m_ColorizeDividers = value; }
        }
        public String ColorizeDividersLabel => Strings.LabelColorizeGameDividers;

        public Boolean ColorizeScrollbar
        {
            get { return this.m_ColorizeScrollbar; }
            set { this.m_ColorizeScrollbar = value; }
        }
        public String ColorizeScrollbarLabel => Strings.LabelColorizeScrollbar;

        public Boolean ColorizeGameSelections
        {
            get { return this.m_ColorizeGameSelections; }
            set { this.m_ColorizeGameSelections = value; }
        }
        public String ColorizeGameSelectionsLabel => Strings.LabelColorizeGameSelections;

        public Boolean ColorizeGameDetailsPopup
        {
            get { return this.m_ColorizeGameDetailsPopup; }
            set { this.m_ColorizeGameDetailsPopup = value; }
        }
        public String ColorizeGameDetailsPopupLabel => Strings.LabelColorizeGamesDetailsPopup;

        public Boolean ColorizeBackgroundFade
        {
            get { return this.m_ColorizeBackgroundFade; }
            set { this.m_ColorizeBackgroundFade = value; }
        }
        public String ColorizeBackgroundFadeLabel => Strings.LabelColorizeBackgroundFade;

        public Boolean UseRandomColorTheme
        {
            get { return this.m_UseRandomColorTheme; }
            set { this.m_UseRandomColorTheme = value; }
        }
        public String UseRandomColorThemeLabel => Strings.LabelRandomColorThemeOnStart;

        public Boolean UseDeferredScrolling
        {
            get { return this.m_UseDeferredScrolling; }
            set { this.m_UseDeferredScrolling = value; }
        }
        public String UseDeferredScrollingLabel => Strings.LabelUseDeferredScrolling;

        /// <summary>
        /// Every flag is loaded here, and the one negation keeps the page value opposite to the
        /// stored setting.
        /// </summary>
        public OptionsFeaturesPageViewModel()
            : base(Strings.LabelFeatures)
        {
            this.ColorizeDividers = Root.DataManager.Settings.ColorizeGameDividers;
            this.ColorizeScrollbar = Root.DataManager.Settings.ColorizeScrollBar;
            this.ColorizeGameSelections = Root.DataManager.Settings.ColorizeGameSelections;
            this.ColorizeGameDetailsPopup = Root.DataManager.Settings.ColorizeGameDetailsPopup;
            this.ColorizeBackgroundFade = Root.DataManager.Settings.ColorizeBackgroundFade;
            this.UseRandomColorTheme = Root.DataManager.Settings.UseRandomColorThemeOnStartup;
            // For example, a stored true gives a page value of false. Save negates it back, so an
            // unchanged page leaves the stored value as it was.
            this.UseDeferredScrolling = !Root.DataManager.Settings.UseDeferredScrolling;
        }

        /// <summary>
        /// Every flag is written back on each save, changed or not.
        /// </summary>
        public override void Save()
        {
            Root.DataManager.Settings.ColorizeGameDividers = this.ColorizeDividers;
            Root.DataManager.Settings.ColorizeScrollBar = this.ColorizeScrollbar;
            Root.DataManager.Settings.ColorizeGameSelections = this.ColorizeGameSelections;
            Root.DataManager.Settings.ColorizeGameDetailsPopup = this.ColorizeGameDetailsPopup;
            Root.DataManager.Settings.ColorizeBackgroundFade = this.ColorizeBackgroundFade;
            Root.DataManager.Settings.UseRandomColorThemeOnStartup = this.UseRandomColorTheme;
            // Reverses the constructor's negation: a page value of true is stored as false.
            Root.DataManager.Settings.UseDeferredScrolling = !this.UseDeferredScrolling;
        }
    }
}
