using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// A dialog that leads through a list of pages: Next validates the page and moves on (or finishes and closes the
    /// dialog with true when the page is a finish page), Back goes to the page's BackType or the page shown before,
    /// Cancel tells the page and closes the dialog with false.
    /// </summary>
    public class WizardViewModel : ViewModelBase
    {
        private readonly List<WizardPageViewModelBase> _pages;
        private readonly Stack<WizardPageViewModelBase> _history = new Stack<WizardPageViewModelBase>();

        // the page being entered, and whether it is entered going back: a page that skips itself
        // (NextPage from its OnActivated) is not remembered, and going back passes over it
        private WizardPageViewModelBase _activating;
        private bool _goingBack;
        private readonly PageViews _pageViews = new PageViews();
        private WizardPageViewModelBase _activePageViewModel;
        private bool _nextEnabled = true;
        private bool _backEnabled;
        private bool _cancelEnabled = true;
        private bool _closing;
        private bool _started;

        public WizardViewModel(string title, ImageSource icon, ResizeMode resizeMode, IEnumerable<WizardPageViewModelBase> pages)
        {
            Title = title;
            Icon = icon;
            ResizeMode = resizeMode;
            _pages = (pages ?? Enumerable.Empty<WizardPageViewModelBase>()).Where(p => p != null).ToList();
            foreach (var page in _pages)
            {
                page.WizardViewModel = this;
                page.PropertyChanged += OnPagePropertyChanged;
            }

            _activePageViewModel = _pages.FirstOrDefault();
            UpdateButtons();
        }

        /// <summary>The same with a list of pages (callers may write the list as a target-typed <c>new() { ... }</c>).</summary>
        public WizardViewModel(string title, ImageSource icon, ResizeMode resizeMode, List<WizardPageViewModelBase> pages)
            : this(title, icon, resizeMode, (IEnumerable<WizardPageViewModelBase>)pages)
        {
        }

        public string Title { get; }

        public ImageSource Icon { get; }

        public ResizeMode ResizeMode { get; }

        /// <summary>The window that shows the wizard (owner of its message boxes).</summary>
        public Window Window { get; private set; }

        public IReadOnlyList<WizardPageViewModelBase> Pages => _pages;

        public WizardPageViewModelBase ActivePageViewModel => _activePageViewModel;

        /// <summary>The view of the active page, shown in the wizard's content area.</summary>
        public UIElement ActivePageView => _activePageViewModel == null ? null : _pageViews.Get(_activePageViewModel);

        public string PageTitle => _activePageViewModel?.Title;

        public bool NextEnabled
        {
            get => _nextEnabled;
            set { _nextEnabled = value; NotifyOfPropertyChange(() => NextEnabled); }
        }

        public bool BackEnabled
        {
            get => _backEnabled;
            set { _backEnabled = value; NotifyOfPropertyChange(() => BackEnabled); }
        }

        public bool CancelEnabled
        {
            get => _cancelEnabled;
            set { _cancelEnabled = value; NotifyOfPropertyChange(() => CancelEnabled); }
        }

        public Visibility BackVisibility => _activePageViewModel?.ShowBackButton == false ? Visibility.Collapsed : Visibility.Visible;

        public Visibility NextVisibility => _activePageViewModel?.ShowNextButton == false ? Visibility.Collapsed : Visibility.Visible;

        public Visibility CancelVisibility => _activePageViewModel?.ShowCancelButton == false ? Visibility.Collapsed : Visibility.Visible;

        public string NextLabel => _activePageViewModel?.NextButtonLabel
                                   ?? (_activePageViewModel?.IsFinish == true ? Strings.LabelFinish : "Next");

        public string BackLabel => Strings.LabelBack;

        public string CancelLabel => Strings.LabelCancel;

        /// <summary>The first page of the given type, or null when the wizard has none.</summary>
        public T GetPage<T>() where T : WizardPageViewModelBase
        {
            return _pages.OfType<T>().FirstOrDefault();
        }

        /// <summary>Validates the active page, then finishes the wizard or shows the next page.</summary>
        public void Next()
        {
            CommitFocusedText();
            var page = _activePageViewModel;
            if (page == null || !page.Validate())
            {
                return;
            }

            if (page.IsFinish)
            {
                Finish();
                return;
            }

            NextPage();
        }

        /// <summary>Shows the page after the active one (finishes when there is none).</summary>
        public void NextPage()
        {
            if (_goingBack && _activating != null && _activating == _activePageViewModel)
            {
                PreviousPage();
                return;
            }

            var index = _activePageViewModel == null ? -1 : _pages.IndexOf(_activePageViewModel);
            if (index + 1 >= _pages.Count)
            {
                Finish();
                return;
            }

            Activate(_pages[index + 1], true);
        }

        public void Back()
        {
            PreviousPage();
        }

        /// <summary>Goes back: to the page of the active page's BackType, else to the page shown before it.</summary>
        public void PreviousPage()
        {
            var page = _activePageViewModel;
            if (page == null)
            {
                return;
            }

            WizardPageViewModelBase target = null;
            if (page.BackType != null)
            {
                target = _pages.FirstOrDefault(p => page.BackType.IsInstanceOfType(p));
                if (target != null)
                {
                    // forget the pages visited after the target
                    while (_history.Count > 0 && _history.Peek() != target)
                    {
                        _history.Pop();
                    }

                    if (_history.Count > 0)
                    {
                        _history.Pop();
                    }
                }
            }

            if (target == null && _history.Count > 0)
            {
                target = _history.Pop();
            }

            if (target == null)
            {
                var index = _pages.IndexOf(page);
                if (index <= 0)
                {
                    return;
                }

                target = _pages[index - 1];
            }

            Activate(target, false);
        }

        /// <summary>Shows the first page of the given type.</summary>
        public void GoToPageType(Type pageType)
        {
            var target = _pages.FirstOrDefault(p => pageType != null && pageType.IsInstanceOfType(p));
            if (target != null)
            {
                Activate(target, true);
            }
        }

        /// <summary>Cancels the wizard: the active page is told, the dialog closes with false.</summary>
        public void Cancel()
        {
            _activePageViewModel?.OnCancelled();
            Close(false);
        }

        /// <summary>Called by the view when its window is closing (e.g. by its close box): counts as Cancel.</summary>
        public void OnWindowClosing()
        {
            if (_closing)
            {
                return;
            }

            _closing = true;
            _activePageViewModel?.OnCancelled();
            _activePageViewModel?.OnDeactivated();
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            Window = view as Window ?? (view is DependencyObject d ? Window.GetWindow(d) : null);
            if (!_started)
            {
                // the first page is entered once the wizard is shown
                _started = true;
                _activePageViewModel?.OnActivated();
            }
        }

        // Enter presses Next while a box still has the focus: what was typed in it reaches the page before the page is checked
        private static void CommitFocusedText()
        {
            if (Keyboard.FocusedElement is TextBox box)
            {
                box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                (box.TemplatedParent as ComboBox)?.GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
            }
        }

        private void Finish()
        {
            _activePageViewModel?.OnDeactivated();
            Close(true);
        }

        private void Close(bool result)
        {
            _closing = true;
            var window = Window;
            if (window == null)
            {
                return;
            }

            try
            {
                window.DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                // not shown as a dialog
                window.Close();
            }
        }

        private void Activate(WizardPageViewModelBase page, bool remember)
        {
            var previous = _activePageViewModel;
            if (previous == page)
            {
                return;
            }

            if (previous != null)
            {
                previous.OnDeactivated();
                if (remember && previous != _activating)
                {
                    _history.Push(previous);
                }
            }

            _activePageViewModel = page;
            UpdateButtons();
            NotifyOfPropertyChange(() => ActivePageViewModel);
            NotifyOfPropertyChange(() => ActivePageView);
            var activating = _activating;
            var goingBack = _goingBack;
            _activating = page;
            _goingBack = !remember;
            page.OnActivated();
            _activating = activating;
            _goingBack = goingBack;
        }

        private void UpdateButtons()
        {
            var page = _activePageViewModel;
            NextEnabled = page?.NextButtonEnabled ?? false;
            BackEnabled = page != null && page.BackButtonEnabled && (page.BackType != null || _history.Count > 0 || _pages.IndexOf(page) > 0);
            NotifyOfPropertyChange(() => PageTitle);
            NotifyOfPropertyChange(() => NextLabel);
            NotifyOfPropertyChange(() => BackVisibility);
            NotifyOfPropertyChange(() => NextVisibility);
            NotifyOfPropertyChange(() => CancelVisibility);
        }

        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == _activePageViewModel)
            {
                UpdateButtons();
            }
        }
    }
}
