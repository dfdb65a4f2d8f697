/*
 * Backs a progress dialog: it holds the texts, range and state a window binds to, and it closes
 * that window on request. Text and progress setters raise change notifications, and the setters
 * for the two text lines also refresh the visibility derived from them. AttachView must run first:
 * it keeps the view when it is a Window and hooks its closing events. Subscribers to Closing
 * receive the window's own CancelEventArgs. Cancelled becomes true through Cancel() or once the
 * window has closed.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Threading;
    using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;

    public class ProgressDialogViewModel : ViewModelBase {
        private bool cancelEnabled;
        private bool _IsIndeterminate;
        private bool showCancel;
        private double _ProgressMin;
        private double progressMax;
        private double _ProgressValue;
        private string _BottomText;
        private string _TopText;
        /// <summary>
        /// Backing delegate for Closing; it stays null until a handler is added, and
        /// OnWindowClosing invokes it with null-conditional access.
        /// </summary>
        private Action<System.ComponentModel.CancelEventArgs> m_Closing;
        /// <summary>
        /// Plain flag with no change notification; Cancel() and OnWindowClosed are the places in
        /// this class that set it to true.
        /// </summary>
        private bool m_Cancelled;
        private readonly string _Title;
        private Window _Window;

        /// <summary>
        /// Custom accessors that update m_Closing without a lock: each one reads the current
        /// delegate, builds the combined or reduced delegate, and swaps it in only if the field
        /// still holds what was read.
        /// </summary>
        public event Action<System.ComponentModel.CancelEventArgs> Closing
        {
            add
            {
                Action<System.ComponentModel.CancelEventArgs> objB2;
                Action<System.ComponentModel.CancelEventArgs> current = m_Closing;
                do
                {
                    objB2 = current;
                    Action<System.ComponentModel.CancelEventArgs> objC2 = (Action<System.ComponentModel.CancelEventArgs>)Delegate.Combine(objB2, value);
                    // If another thread changed m_Closing between the read and this swap,
                    // CompareExchange returns that newer value, the loop condition fails, and the
                    // loop retries with it, so neither change is lost.
                    current = System.Threading.Interlocked.CompareExchange(ref m_Closing, objC2, objB2);
                } while (current != objB2);
            }
            remove
            {
                Action<System.ComponentModel.CancelEventArgs> objB3;
                Action<System.ComponentModel.CancelEventArgs> current = m_Closing;
                do
                {
                    objB3 = current;
                    Action<System.ComponentModel.CancelEventArgs> objC3 = (Action<System.ComponentModel.CancelEventArgs>)Delegate.Remove(objB3, value);
                    current = System.Threading.Interlocked.CompareExchange(ref m_Closing, objC3, objB3);
                } while (current != objB3);
            }
        }

        public string BottomText {
            get => _BottomText;
            set {
                _BottomText = value;
                // BottomVisibility is computed from BottomText, so its notification must be raised
                // here or a bound view would keep the old visibility.
                NotifyOfPropertyChange(() => BottomText);
                NotifyOfPropertyChange(() => BottomVisibility);
            }
        }

        public Visibility BottomVisibility {
            get {
                // Whitespace counts as empty: null, "" and "   " all give Collapsed, while "
                // Copying " gives Visible.
                if(!string.IsNullOrWhiteSpace(BottomText)) {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public bool CancelEnabled {
            get => cancelEnabled;
            set {
                cancelEnabled = value;
                NotifyOfPropertyChange(() => CancelEnabled);
            }
        }

        public string CancelLabel
        {
            get => Properties.Strings.LabelCancel;
        }

        public bool Cancelled
        {
            get => m_Cancelled;
            set => m_Cancelled = value;
        }

        public Visibility CancelVisibility {
            get {
                if(this.ShowCancel) {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public bool IsIndeterminate {
            get => _IsIndeterminate;
            set {
                _IsIndeterminate = value;
                NotifyOfPropertyChange(() => IsIndeterminate);
            }
        }

        public double ProgressMax {
            get => progressMax;
            set {
                progressMax = value;
                NotifyOfPropertyChange(() => ProgressMax);
            }
        }

        public double ProgressMin
        {
            get => _ProgressMin;
            set {
                _ProgressMin = value;
                NotifyOfPropertyChange(() => ProgressMin);
            }
        }

        public double ProgressValue
        {
            get => _ProgressValue;
            set {
                _ProgressValue = value;
                NotifyOfPropertyChange(() => ProgressValue);
            }
        }

        public bool ShowCancel
        {
            get => showCancel;
            set {
                showCancel = value;
                NotifyOfPropertyChange(() => ShowCancel);
            }
        }

        public string TopText
        {
            get => _TopText;
            set {
                _TopText = value;
                NotifyOfPropertyChange(() => TopText);
                NotifyOfPropertyChange(() => TopVisibility);
            }
        }

        public Visibility TopVisibility {
            get {
                if(!string.IsNullOrWhiteSpace(TopText)) {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public string Title
        {
            get => _Title;
        }

        public Window Window
        {
            get => _Window;
            // Only AttachView sets this, and only while it is still null, so the first Window
            // attached stays bound for the model's lifetime.
            private set => _Window = value;
        }

        /// <summary>
        /// A new dialog always starts indeterminate and with the cancel button shown; canCancel
        /// only decides whether that button is enabled.
        /// </summary>
        public ProgressDialogViewModel(string title, string text, bool onTop = true, bool canCancel = true) {
            _Title = title;
            IsIndeterminate = true;
            ShowCancel = true;
            CancelEnabled = canCancel;
            // The single text goes to one line: with onTop true it becomes TopText and BottomText
            // stays null, so the bottom line collapses; with false it is the other way round.
            if(onTop) {
                TopText = text;
            } else {
                BottomText = text;
            }
        }

        public override void AttachView(object view, object context = null) {
            base.AttachView(view, context);
            // While Window is null, a view that is not a Window is ignored and a later call can
            // still attach one; after a Window is kept, later views are not hooked.
            if(this.Window == null) {
                if(view is Window windowView) {
                    this.Window = windowView;
                    this.Window.Closing += OnWindowClosing;
                    this.Window.Closed += OnWindowClosed;
                    if(view is ThemedWindow themedWindow) {
                        themedWindow.MinMaxVisibility = Visibility.Collapsed;
                    }
                }
            }
        }

        public void Cancel() {
            // The flag is set before closing so that handlers reacting to the close already see
            // Cancelled as true.
            this.Cancelled = true;
            this.Close();
        }

        public void Close() {
            // Closing is not done directly here: CloseWindow is handed to Threading.Invoke with
            // Input priority.
            Threading.Invoke(CloseWindow, DispatcherPriority.Input);
        }

        /// <summary>
        /// Forwards the window's own CancelEventArgs, so a subscriber that sets e.Cancel to true
        /// keeps the window open; an exception from a subscriber is swallowed and never reaches the
        /// window's closing code.
        /// </summary>
        private void OnWindowClosing(object sender, CancelEventArgs e) {
            try {
                this.m_Closing?.Invoke(e);
            } catch {}
        }

        private void OnWindowClosed(object sender, EventArgs e) {
            // Runs on every close, not only after Cancel(), so once the window has closed
            // Cancelled always reads true.
            this.Cancelled = true;
        }

        private void CloseWindow() {
            try {
                // Read once into a local; when no Window was ever attached this is null and the
                // call does nothing.
                var window = this.Window;
                if(window != null) {
                    window.Close();
                }
            } catch {}
        }
    }
}
