namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Threading;
    using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;

    public class ProgressDialogViewModel : ViewModelBase {
        private bool productRecord;
        private bool _ComposerRecord;
        private bool specificationRecord;
        private double _IssuerRecord;
        private double managerRecord;
        private double _InvocationRecord;
        private string _ImporterRecord;
        private string _TemplateRecord;
        private Action<System.ComponentModel.CancelEventArgs> m_CodeRecord;
        private bool m_ItemRecord;
        private readonly string _DefinitionRecord;
        private Window _AttrRecord;

        public event Action<System.ComponentModel.CancelEventArgs> Closing
        {
            add
            {
                Action<System.ComponentModel.CancelEventArgs> objB2;
                Action<System.ComponentModel.CancelEventArgs> m_CodeViewRecord = m_CodeRecord;
                do
                {
                    objB2 = m_CodeViewRecord;
                    Action<System.ComponentModel.CancelEventArgs> objC2 = (Action<System.ComponentModel.CancelEventArgs>)Delegate.Combine(objB2, value);
                    m_CodeViewRecord = System.Threading.Interlocked.CompareExchange(ref m_CodeRecord, objC2, objB2);
                } while (m_CodeViewRecord != objB2);
            }
            remove
            {
                Action<System.ComponentModel.CancelEventArgs> objB3;
                Action<System.ComponentModel.CancelEventArgs> m_CodeViewRecord = m_CodeRecord;
                do
                {
                    objB3 = m_CodeViewRecord;
                    Action<System.ComponentModel.CancelEventArgs> objC3 = (Action<System.ComponentModel.CancelEventArgs>)Delegate.Remove(objB3, value);
                    m_CodeViewRecord = System.Threading.Interlocked.CompareExchange(ref m_CodeRecord, objC3, objB3);
                } while (m_CodeViewRecord != objB3);
            }
        }

        public string BottomText {
            get => _ImporterRecord;
            set {
                _ImporterRecord = value;
                NotifyOfPropertyChange(() => BottomText);
                NotifyOfPropertyChange(() => BottomVisibility);
            }
        }

        public Visibility BottomVisibility {
            get {
                if(!string.IsNullOrWhiteSpace(BottomText)) {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public bool CancelEnabled {
            get => productRecord;
            set {
                productRecord = value;
                NotifyOfPropertyChange(() => CancelEnabled);
            }
        }

        public string CancelLabel
        {
            get => Properties.Strings.LabelCancel;
        }

        public bool Cancelled
        {
            get => m_ItemRecord;
            set => m_ItemRecord = value;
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
            get => _ComposerRecord;
            set {
                _ComposerRecord = value;
                NotifyOfPropertyChange(() => IsIndeterminate);
            }
        }

        public double ProgressMax {
            get => managerRecord;
            set {
                managerRecord = value;
                NotifyOfPropertyChange(() => ProgressMax);
            }
        }

        public double ProgressMin
        {
            get => _IssuerRecord;
            set {
                _IssuerRecord = value;
                NotifyOfPropertyChange(() => ProgressMin);
            }
        }

        public double ProgressValue
        {
            get => _InvocationRecord;
            set {
                _InvocationRecord = value;
                NotifyOfPropertyChange(() => ProgressValue);
            }
        }

        public bool ShowCancel
        {
            get => specificationRecord;
            set {
                specificationRecord = value;
                NotifyOfPropertyChange(() => ShowCancel);
            }
        }

        public string TopText
        {
            get => _TemplateRecord;
            set {
                _TemplateRecord = value;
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
            get => _DefinitionRecord;
        }

        public Window Window
        {
            get => _AttrRecord;
            private set => _AttrRecord = value;
        }

        public ProgressDialogViewModel(string title, string text, bool onTop = true, bool canCancel = true) {
            _DefinitionRecord = title;
            IsIndeterminate = true;
            ShowCancel = true;
            CancelEnabled = canCancel;
            if(onTop) {
                TopText = text;
            } else {
                BottomText = text;
            }
        }

        public override void AttachView(object view, object context = null) {
            base.AttachView(view, context);
            if(this.Window == null) {
                if(view is Window windowView) {
                    this.Window = windowView;
                    this.Window.Closing += InitTransformerCustomer;
                    this.Window.Closed += ComputeTransformerCustomer;
                    if(view is ThemedWindow themedWindow) {
                        themedWindow.MinMaxVisibility = Visibility.Collapsed;
                    }
                }
            }
        }

        public void Cancel() {
            this.Cancelled = true;
            this.Close();
        }

        public void Close() {
            Threading.Invoke(WriteTransformerCustomer, DispatcherPriority.Input);
        }

        private void InitTransformerCustomer(object instance, CancelEventArgs vis) {
            try {
                this.m_CodeRecord?.Invoke(vis);
            } catch {}
        }

        private void ComputeTransformerCustomer(object s, EventArgs second) {
            this.Cancelled = true;
        }

        private void WriteTransformerCustomer() {
            try {
                var window = this.Window;
                if(window != null) {
                    window.Close();
                }
            } catch {}
        }
    }
}
