/*
 * Drives a busy overlay made of a progress bar, top and bottom status text, a cancel button and an
 * error link, and mirrors the same progress onto the taskbar through App.MainViewModel. Callers
 * begin an operation with Show, ShowIndeterminate or ShowProgress, which reset the cancel and
 * error-link state. They then update it with the ReportProgress and ReportIndeterminate overloads,
 * which leave that state alone, and end it with Hide. Cancel only sets flags, so running work must
 * poll Cancelled itself. Margins and bar height are derived from whether top text is present, so
 * the text setters also raise notifications for those computed properties.
 */
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shell;
using System.Collections.Concurrent;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class WorkingViewModel : ViewModelBase
    {
        public string CancelLabel => Strings.LabelCancel;

        /// <summary>
        /// Only Cancel sets this, and only the three Show methods clear it. Hide and the Report
        /// methods leave it as is, so a cancelled run still reads as cancelled until the next Show.
        /// </summary>
        public bool Cancelled { get; private set; }

        private double _Maximum;

        private double _Value;

        private bool _Indeterminate;

        private string _TopText;

        private string _BottomText;

        /// <summary>
        /// This holds whichever bag was last passed to AddError. Nothing here creates one, so it
        /// stays null until AddError first runs.
        /// </summary>
        private ConcurrentBag<string> _Errors;

        private bool _CancelEnabled;

        private bool _PaddingEnabled;

        public ConcurrentBag<string> Errors
        {
            get => _Errors;
            private set => _Errors = value;
        }

        private Visibility _ErrorLinkVisibility;

        private string _ErrorLinkText;

        public Visibility ErrorLinkVisibility
        {
            get => _ErrorLinkVisibility;
            set
            {
                if (value == _ErrorLinkVisibility) return;
                _ErrorLinkVisibility = value;
                NotifyOfPropertyChange(() => ErrorLinkVisibility);
            }
        }

        public string ErrorLinkText
        {
            get => _ErrorLinkText;
            set
            {
                if (value == _ErrorLinkText) return;
                _ErrorLinkText = value;
                NotifyOfPropertyChange(() => ErrorLinkText);
            }
        }

        private Cursor m_Cursor;

        public Cursor Cursor
        {
            get => m_Cursor;

            set
            {
                if (m_Cursor == value)
                    return;

                m_Cursor = value;
                NotifyOfPropertyChange(() => Cursor);
            }
        }

        public bool CancelEnabled
        {
            get => _CancelEnabled;

            set
            {
                if (_CancelEnabled == value) return;
                _CancelEnabled = value;
                NotifyOfPropertyChange(() => CancelEnabled);
            }
        }

        public double Maximum
        {
            get => _Maximum;

            set
            {
                // Changes under 0.01 are ignored entirely: with 50 stored, setting 50.005 keeps 50
                // and raises no notification.
                if (Math.Abs(_Maximum - value) < 0.01) return;
                _Maximum = value;
                NotifyOfPropertyChange(() => Maximum);
            }
        }

        public double Value
        {
            get => _Value;

            set
            {
                // This uses the same 0.01 tolerance as Maximum, so very small progress steps are
                // swallowed until they add up to at least 0.01 against the stored value.
                if (Math.Abs(_Value - value) < 0.01) return;
                _Value = value;
                NotifyOfPropertyChange(() => Value);
            }
        }

        public bool Indeterminate
        {
            get => _Indeterminate;

            set
            {
                if (_Indeterminate == value) return;
                _Indeterminate = value;
                NotifyOfPropertyChange(() => Indeterminate);
            }
        }

        public string TopText
        {
            get => _TopText;

            set
            {
                if (_TopText == value) return;
                _TopText = value;
                NotifyOfPropertyChange(() => TopText);
                // Visibility, cancel margin, bar margin and bar height are all computed from the
                // top text, so each is notified so that bound views re-read it.
                NotifyOfPropertyChange(() => TopTextVisibility);
                NotifyOfPropertyChange(() => CancelMargin);
                NotifyOfPropertyChange(() => ProgressBarMargin);
                NotifyOfPropertyChange(() => ProgressBarHeight);
            }
        }

        public string BottomText
        {
            get => _BottomText;

            set
            {
                if (_BottomText == value) return;
                _BottomText = value;
                NotifyOfPropertyChange(() => BottomText);
                NotifyOfPropertyChange(() => BottomTextVisibility);
                NotifyOfPropertyChange(() => CancelMargin);
                NotifyOfPropertyChange(() => ProgressBarMargin);
                NotifyOfPropertyChange(() => ProgressBarHeight);
            }
        }

        public bool PaddingEnabled
        {
            get => _PaddingEnabled;

            set
            {
                if (_PaddingEnabled == value) return;
                _PaddingEnabled = value;
                NotifyOfPropertyChange(() => PaddingEnabled);
                // Both padding values are computed from this flag, so they are notified alongside
                // it.
                NotifyOfPropertyChange(() => TopInnerPadding);
                NotifyOfPropertyChange(() => TopOuterPadding);
            }
        }

        public Visibility TopTextVisibility => string.IsNullOrWhiteSpace(_TopText) ? Visibility.Collapsed : Visibility.Visible;

        public Visibility BottomTextVisibility => string.IsNullOrWhiteSpace(_BottomText) ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Whitespace-only text counts as absent. With no top text the cancel button loses its top
        /// margin, the bar's top margin drops from 11 to 1, and its height goes from 55 to 45.
        /// </summary>
        public Thickness CancelMargin => string.IsNullOrWhiteSpace(_TopText) ? new Thickness(10.0, 0, 10.0, 10) : new Thickness(10.0, 10.0, 10.0, 10.0);

        public Thickness ProgressBarMargin => string.IsNullOrWhiteSpace(_TopText) ? new Thickness(10.0, 1.0, 0, 11.0) : new Thickness(10.0, 11.0, 0, 11.0);

        public Thickness TopInnerPadding => PaddingEnabled ? new Thickness(0, 10.0, 0, 0) : new Thickness(0);

        public Thickness TopOuterPadding => PaddingEnabled ? new Thickness(0, 5.0, 0, 0) : new Thickness(0);

        public int ProgressBarHeight => string.IsNullOrWhiteSpace(_TopText) ? 45 : 55;

        /// <summary>
        /// This only records the request. The button is disabled so it cannot be pressed twice, a
        /// wait cursor is shown, and Cancelled is set for the worker to notice. Nothing is hidden
        /// or stopped here.
        /// </summary>
        public void Cancel()
        {
            CancelEnabled = false;
            Cursor = Cursors.Wait;
            Cancelled = true;
        }

        /// <summary>
        /// Only the bottom line changes. Bar values, top text and taskbar keep their last state,
        /// and the overlay is made visible again.
        /// </summary>
        public void ReportProgress(string newBottomText)
        {
            BottomText = newBottomText;
            App.MainViewModel.WorkingVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Passing no top or bottom text clears the existing text. The taskbar shows the top text,
        /// or the bottom text when the top is blank. Its fraction is value divided by maximum, so
        /// 30 of 120 gives 0.25, and a maximum of exactly zero is reported as 1.0 (full) instead of
        /// dividing by zero. Cancelled, the cursor and the error link are not reset, so a pending
        /// cancel survives this call.
        /// </summary>
        public void ReportProgress(double newValue, double newMaximum = 100, string newTopText = null, string newBottomText = null)
        {
            Indeterminate = false;
            Maximum = newMaximum;
            Value = newValue;
            TopText = newTopText;
            BottomText = newBottomText;
            App.MainViewModel.WorkingVisibility = Visibility.Visible;
            App.MainViewModel.TaskbarDescription = string.IsNullOrWhiteSpace(newTopText) ? newBottomText : newTopText;
            App.MainViewModel.TaskbarProgress = newMaximum == 0.0 ? 1.0 : newValue / newMaximum;
            App.MainViewModel.TaskbarState = TaskbarItemProgressState.Normal;
        }

        /// <summary>
        /// The taskbar progress is zeroed and switched to indeterminate, using the same text
        /// fallback as the determinate overload.
        /// </summary>
        public void ReportIndeterminate(string newTopText, string newBottomText = null)
        {
            Indeterminate = true;
            TopText = newTopText;
            BottomText = newBottomText;
            App.MainViewModel.WorkingVisibility = Visibility.Visible;
            App.MainViewModel.TaskbarDescription = !string.IsNullOrWhiteSpace(newTopText) ? newTopText : newBottomText;
            App.MainViewModel.TaskbarProgress = 0.0;
            App.MainViewModel.TaskbarState = TaskbarItemProgressState.Indeterminate;
        }

        /// <summary>
        /// This resets per-operation state but leaves bar values, texts and the taskbar as the
        /// previous operation left them, until a Report call replaces them.
        /// </summary>
        public void Show()
        {
            ErrorLinkVisibility = Visibility.Collapsed;
            ErrorLinkText = null;
            Cursor = Cursors.Arrow;
            CancelEnabled = true;
            Cancelled = false;
            App.MainViewModel.WorkingVisibility = Visibility.Visible;
        }

        /// <summary>
        /// This combines the Show reset with ReportIndeterminate's updates in one call.
        /// </summary>
        public void ShowIndeterminate(string newTopText, string newBottomText = null)
        {
            ErrorLinkVisibility = Visibility.Collapsed;
            ErrorLinkText = null;
            Cursor = Cursors.Arrow;
            CancelEnabled = true;
            Cancelled = false;
            Indeterminate = true;
            TopText = newTopText;
            BottomText = newBottomText;
            App.MainViewModel.WorkingVisibility = Visibility.Visible;
            App.MainViewModel.TaskbarDescription = string.IsNullOrWhiteSpace(newTopText) ? newBottomText : newTopText;
            App.MainViewModel.TaskbarProgress = 0.0;
            App.MainViewModel.TaskbarState = TaskbarItemProgressState.Indeterminate;
        }

        /// <summary>
        /// This combines the Show reset with ReportProgress's updates, including the zero-maximum
        /// rule.
        /// </summary>
        public void ShowProgress(double newValue, double newMaximum, string newTopText, string newBottomText = null)
        {
            ErrorLinkVisibility = Visibility.Collapsed;
            ErrorLinkText = null;
            Cursor = Cursors.Arrow;
            CancelEnabled = true;
            Cancelled = false;
            Indeterminate = false;
            Maximum = newMaximum;
            Value = newValue;
            TopText = newTopText;
            BottomText = newBottomText;
            App.MainViewModel.WorkingVisibility = Visibility.Visible;
            App.MainViewModel.TaskbarDescription = !string.IsNullOrWhiteSpace(newTopText) ? newTopText : newBottomText;
            App.MainViewModel.TaskbarProgress = newMaximum == 0.0 ? 1.0 : newValue / newMaximum;
            App.MainViewModel.TaskbarState = TaskbarItemProgressState.Normal;
        }

        /// <summary>
        /// The cursor and cancel button are restored for the next run, and the taskbar is cleared
        /// to no progress. Cancelled, the texts, the values and the Errors bag are kept.
        /// </summary>
        public void Hide()
        {
            App.MainViewModel.WorkingVisibility = Visibility.Collapsed;
            Cursor = Cursors.Arrow;
            CancelEnabled = true;
            ErrorLinkVisibility = Visibility.Collapsed;
            ErrorLinkText = null;
            App.MainViewModel.TaskbarDescription = "";
            App.MainViewModel.TaskbarProgress = 0.0;
            App.MainViewModel.TaskbarState = TaskbarItemProgressState.None;
        }

        /// <summary>
        /// The caller owns the bag, and every call makes it the new Errors, so passing another bag
        /// switches what the link lists. A blank error is not added but still refreshes the link: a
        /// null error with a 3-item bag shows the link with count 3, and an empty bag hides it.
        /// </summary>
        public void AddError(ConcurrentBag<string> errors, string error)
        {
            if (!string.IsNullOrWhiteSpace(error))
                errors.Add(error);

            Errors = errors;
            ErrorLinkVisibility = errors.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            ErrorLinkText = string.Format(CultureInfo.CurrentCulture, Strings.LabelErrors, errors.Count);
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            // The view must be a FrameworkElement or this cast throws. If it has no Hyperlink
            // named ErrorLink, no handler is attached and the link does nothing.
            if (((FrameworkElement)View).FindName("ErrorLink") is not Hyperlink errorLink)
                return;

            errorLink.Click += ErrorLink_Click;
        }

        /// <summary>
        /// The dialog is modal and gets a snapshot array of the errors. The using declaration
        /// disposes the form once ShowDialog returns.
        /// </summary>
        private void ErrorLink_Click(object sender, RoutedEventArgs e)
        {
            using ErrorsForm errorsForm = new(Unbroken.ValtaLor.Properties.Strings.ErrorTheFollowingErrorsOccurredThusFar, Errors.ToArray());
            errorsForm.ShowDialog();
        }
    }
}
