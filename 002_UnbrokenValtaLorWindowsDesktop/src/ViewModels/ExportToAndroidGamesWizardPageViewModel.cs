/*
 * Serves as the Android export wizard's page for choosing between exporting only the games passed
 * in and exporting the whole collection. AttachView finds the view's JustSelected and
 * WholeCollection buttons and hooks their clicks. OnDeactivated unhooks the buttons and forgets
 * them, and OnActivated hooks them up again. Each click stores the choice in SelectedGamesOnly and
 * jumps straight to the media page or the platforms page, so this page never uses Next. Later
 * pages read SelectedGamesOnly and SelectedGames from this same instance.
 */
using System.Windows;
using Unbroken.ValtaLor.Properties;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System;
using Unbroken.ValtaLor.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ExportToAndroidGamesWizardPageViewModel : WizardPageViewModelBase
    {
        private Button m_JustSelectedButton;
        private Button m_WholeCollectionButton;
        private bool m_SelectedGamesOnly;
        /// <summary>
        /// A copy taken in the constructor, so later changes to the caller's sequence don't reach
        /// it.
        /// </summary>
        private readonly IList<GameBase> m_SelectedGames;

        public string JustSelectedLabel
        {
            // Puts the count into the localized format string; for example, 3 selected games puts
            // 3 into its placeholder.
            get { return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.LabelExportJustTheSelectedGames, SelectedGames.Count); }
        }

        public string WholeCollectionLabel
        {
            get { return Strings.LabelExportMyWholeCollection; }
        }

        public string JustSelectedDescriptionLabel
        {
            get { return Strings.LabelAllSelectedGamesWillBeExported; }
        }

        public string WholeCollectionDescriptionLabel
        {
            get { return Strings.LabelYouSpecifyWhichPlatformsToExport; }
        }

        public bool SelectedGamesOnly
        {
            get { return m_SelectedGamesOnly; }
            private set { m_SelectedGamesOnly = value; }
        }

        public IList<GameBase> SelectedGames
        {
            get { return m_SelectedGames; }
        }

        public ExportToAndroidGamesWizardPageViewModel(IEnumerable<GameBase> selectedGames)
        {
            // The sequence is enumerated once here, and a null argument throws.
            m_SelectedGames = selectedGames.ToList();
            Title = Strings.LabelExportSelectedGames;
            // Navigation happens only through the two choice buttons, so Next starts disabled.
            NextButtonEnabled = false;
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            var element = view as FrameworkElement;
            if (element != null)
            {
                m_JustSelectedButton = element.FindName("JustSelected") as Button;
                m_WholeCollectionButton = element.FindName("WholeCollection") as Button;

                if (m_JustSelectedButton != null)
                {
                    // With no games selected, no handler is attached and the button is disabled
                    // instead. OnDeactivated relies on this when it detaches.
                    if (SelectedGames.Count > 0)
                    {
                        m_JustSelectedButton.Click += OnJustSelectedClick;
                    }
                    else
                    {
                        m_JustSelectedButton.IsEnabled = false;
                    }
                }

                if (m_WholeCollectionButton != null)
                {
                    m_WholeCollectionButton.Click += OnWholeCollectionClick;
                }
            }
        }

        public override bool Validate()
        {
            return true;
        }

        public override void OnActivated()
        {
            // shown again (Back): its view, attached once, gets its buttons' clicks back
            if (m_WholeCollectionButton == null && View != null)
                AttachView(View);
        }

        public override void OnDeactivated()
        {
            if (m_JustSelectedButton != null)
            {
                // IsEnabled tells whether AttachView subscribed the handler. A disabled button has
                // none to remove.
                if (m_JustSelectedButton.IsEnabled)
                {
                    m_JustSelectedButton.Click -= OnJustSelectedClick;
                }

                m_JustSelectedButton = null;
            }
            if (m_WholeCollectionButton != null)
            {
                m_WholeCollectionButton.Click -= OnWholeCollectionClick;
                // Null fields tell OnActivated that the buttons must be looked up and hooked
                // again.
                m_WholeCollectionButton = null;
            }
        }

        public override void OnCancelled()
        {
            
        }

        private void OnJustSelectedClick(object sender, EventArgs e)
        {
            SelectedGamesOnly = true;
            // Selected games need no platform choice, so the platforms page is skipped.
            WizardViewModel.GoToPageType(typeof(ExportToAndroidMediaWizardPageViewModel));
        }
        
        private void OnWholeCollectionClick(object sender, EventArgs e)
        {
            SelectedGamesOnly = false;
            // Exporting the whole collection goes through the platform choice first.
            WizardViewModel.GoToPageType(typeof (ExportToAndroidPlatformsWizardPageViewModel));            
        }
    }
}
