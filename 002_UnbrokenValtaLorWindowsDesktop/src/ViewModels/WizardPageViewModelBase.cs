using System;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// A page of a <see cref="WizardViewModel"/>: its title, which buttons it shows and enables, whether Next finishes
    /// the wizard, which page Back goes to, and the hooks the wizard calls as the page is entered, left or cancelled.
    /// </summary>
    public abstract class WizardPageViewModelBase : ViewModelBase
    {
        private string _title;
        private bool _showBackButton = true;
        private bool _showNextButton = true;
        private bool _showCancelButton = true;
        private bool _backButtonEnabled = true;
        private bool _nextButtonEnabled = true;
        private string _nextButtonLabel;
        private bool _isFinish;
        private Type _backType;

        protected WizardPageViewModelBase()
        {
        }

        /// <summary>The wizard that shows this page (set by the wizard).</summary>
        public WizardViewModel WizardViewModel { get; internal set; }

        public string Title
        {
            get => _title;
            set { _title = value; NotifyOfPropertyChange(() => Title); }
        }

        public bool ShowBackButton
        {
            get => _showBackButton;
            set { _showBackButton = value; NotifyOfPropertyChange(() => ShowBackButton); }
        }

        public bool ShowNextButton
        {
            get => _showNextButton;
            set { _showNextButton = value; NotifyOfPropertyChange(() => ShowNextButton); }
        }

        public bool ShowCancelButton
        {
            get => _showCancelButton;
            set { _showCancelButton = value; NotifyOfPropertyChange(() => ShowCancelButton); }
        }

        public bool BackButtonEnabled
        {
            get => _backButtonEnabled;
            set { _backButtonEnabled = value; NotifyOfPropertyChange(() => BackButtonEnabled); }
        }

        public bool NextButtonEnabled
        {
            get => _nextButtonEnabled;
            set { _nextButtonEnabled = value; NotifyOfPropertyChange(() => NextButtonEnabled); }
        }

        /// <summary>The text of the Next button on this page; null for the wizard's own "Next" text.</summary>
        public string NextButtonLabel
        {
            get => _nextButtonLabel;
            set { _nextButtonLabel = value; NotifyOfPropertyChange(() => NextButtonLabel); }
        }

        /// <summary>True when Next on this page finishes the wizard.</summary>
        public bool IsFinish
        {
            get => _isFinish;
            set { _isFinish = value; NotifyOfPropertyChange(() => IsFinish); }
        }

        /// <summary>The type of the page that Back goes to from this page; null for the page shown before it.</summary>
        public Type BackType
        {
            get => _backType;
            set { _backType = value; NotifyOfPropertyChange(() => BackType); }
        }

        /// <summary>Called when the page becomes the wizard's active page.</summary>
        public virtual void OnActivated()
        {
        }

        /// <summary>Called when the wizard leaves the page.</summary>
        public virtual void OnDeactivated()
        {
        }

        /// <summary>Called when the wizard is cancelled while this page is shown.</summary>
        public virtual void OnCancelled()
        {
        }

        /// <summary>Checks the page's input before the wizard moves on or finishes; false keeps the page shown.</summary>
        public virtual bool Validate()
        {
            return true;
        }
    }
}
