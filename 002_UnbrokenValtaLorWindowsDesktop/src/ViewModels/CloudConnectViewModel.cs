/*
 * Drives the sign-in dialog for the online games database. It tracks the email and password input,
 * and it enables sign-in only when both are filled in and the controls are enabled. A successful
 * sign-in stores the returned token in the settings and saves them, then turns on cloud sync and
 * starts it if sync is already enabled or the user agrees. AttachView must run before the password
 * is usable, because the password exists only in the view's PasswordBox, which AttachView finds by
 * name and subscribes to. SignIn disables the controls for the request and re-enables them in a
 * finally block on every path.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Unbroken.ValtaLor;
    using Unbroken.ValtaLor.Cloud;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Logging;
    using Unbroken.ValtaLor.Plugins;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Desktop;
    using Unbroken.ValtaLor.Windows.Desktop.Commands;
    using Unbroken.ValtaLor.Windows.Desktop.DialogTheming;

    public class CloudConnectViewModel : ViewModelBase
    {
        /// <summary>
        /// Gates SignInEnabled and is cleared while a sign-in request is running.
        /// </summary>
        private bool _controlsEnabled;

        /// <summary>
        /// Held because the Password property of a WPF PasswordBox cannot be data-bound, so the
        /// password is read from and written to the control directly.
        /// </summary>
        private PasswordBox _passwordBox;

        private string _email;

        private Window _window;

        public string CancelLabel
        {
            get
            {
                return Strings.LabelCancel;
            }
        }

        public bool ControlsEnabled
        {
            get
            {
                return _controlsEnabled;
            }
            set
            {
                // The setter has no equality check and always notifies; it also refreshes
                // SignInEnabled, which depends on this flag.
                _controlsEnabled = value;
                base.NotifyOfPropertyChange<bool>(() => ControlsEnabled);
                base.NotifyOfPropertyChange<bool>(() => SignInEnabled);
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                // Only SignInEnabled is notified here, not Email itself.
                _email = value;
                base.NotifyOfPropertyChange<bool>(() => SignInEnabled);
            }
        }

        public string EmailLabel
        {
            get
            {
                return Strings.LabelEmailColon;
            }
        }

        public System.Windows.Input.ICommand ForgotPasswordCommand
        {
            get
            {
                return new ActionCommand(() => OpenPasswordReset());
            }
        }

        public string ForgotPasswordLabel
        {
            get
            {
                return Strings.LabelForgotYourPasswordQuestion;
            }
        }

        public string Message
        {
            get
            {
                return Strings.MessageConnectToValtaLorGamesDatabase;
            }
        }

        public string Password
        {
            get
            {
                // Null until AttachView finds the PasswordBox, which keeps SignInEnabled false
                // before a view is attached.
                return _passwordBox?.Password;
            }
            set
            {
                if (_passwordBox != null)
                {
                    _passwordBox.Password = value;
                }
                base.NotifyOfPropertyChange<bool>(() => SignInEnabled);
            }
        }

        public string PasswordLabel
        {
            get
            {
                return Strings.LabelPassword;
            }
        }

        public System.Windows.Input.ICommand RegisterCommand
        {
            get
            {
                return new ActionCommand(() => OpenRegistration());
            }
        }

        public string RegisterLabel
        {
            get
            {
                return Strings.LabelRegisterForAnAccount;
            }
        }

        public bool SignInEnabled
        {
            get
            {
                // Example: with the controls enabled, an Email of "a@b" and a password of only
                // spaces, the result is false; all three conditions must hold to get true.
                if (!_controlsEnabled || string.IsNullOrWhiteSpace(_email))
                {
                    return false;
                }
                return !string.IsNullOrWhiteSpace(Password);
            }
        }

        public string SignInLabel
        {
            get
            {
                return Strings.LabelSignIn;
            }
        }

        public string WindowTitle
        {
            get
            {
                return Strings.LabelConnectToTheValtaLorGamesDatabase;
            }
        }

        public CloudConnectViewModel()
            : base()
        {
            this.ControlsEnabled = true;
        }

        public override void AttachView(object view, object context = null)
        {
            // A second attached view is ignored, so the first window keeps the subscription and
            // the named-element lookups.
            if (_window != null)
            {
                return;
            }
            // Clears any overridden cursor that is still in effect when the dialog's view
            // attaches.
            Mouse.OverrideCursor = null;
            _window = view as Window;
            (_window?.FindName("EmailBox") as TextBox)?.Focus();
            _passwordBox = _window?.FindName("PasswordBox") as PasswordBox;
            if (_passwordBox != null)
            {
                // Lets the view model re-raise Password and SignInEnabled as the user types, since
                // the box has no binding to push changes.
                _passwordBox.PasswordChanged += new RoutedEventHandler(OnPasswordChanged);
            }
        }

        public void Close()
        {
            _window?.Close();
        }

        private void OpenPasswordReset()
        {
            // Opens an external web page through Root; the dialog's state does not change.
            Root.OpenWebLink("https://games-catalog.example/account/password/reset");
        }

        private void OpenRegistration()
        {
            Root.OpenWebLink("https://games-catalog.example/register");
        }

        public void SignIn()
        {
            PasswordBox element;
            TextBox textBox;
            // An empty email or password never calls the service; focus moves to the first empty
            // field instead, and the email is checked first.
            if (!string.IsNullOrWhiteSpace(Email))
            {
                if (!string.IsNullOrWhiteSpace(Password))
                {
                    try
                    {
                        // The wait cursor covers only the network call and setting the token; it
                        // is disposed before saving and before the sync prompt.
                        using (new WaitCursor())
                        {
                            ControlsEnabled = false;
                            string text = GamesDatabase.SignIn(_email, Password);
                            // A null token means the credentials were rejected; returning here
                            // still runs the finally block, which re-enables the controls.
                            if (text == null)
                            {
                                MessageBoxManager.ShowError(_window, Strings.ErrorInvalidCredentials);
                                (_window?.FindName("EmailBox") as TextBox)?.Focus();
                                return;
                            }
                            else
                            {
                                Root.DataManager.Settings.CloudAuthenticationToken = text;
                            }
                        }
                        // The token is saved before the sync decision, so it stays stored even if
                        // the prompt is declined or the sync throws.
                        Root.DataManager.Save(false);
                        Unbroken.Telemetry.AccountChanged(Root.DataManager.Settings.CloudAuthenticationToken);
                        // This short-circuits: if cloud sync is already enabled, no prompt appears
                        // and sync starts at once; otherwise the user is asked, with No as the
                        // default, and only Yes enables sync and starts it.
                        if (Root.DataManager.Settings.EnableGameCloudSync || MessageBoxManager.PromptYesNo(_window, Strings.MessageShouldValtaLorSyncStatsFirstTime, Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult.No) == Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult.Yes)
                        {
                            Root.DataManager.Settings.EnableGameCloudSync = true;
                            Root.DataManager.SyncCloudData(false, false);
                        }
                        // The window closes only on success; after an error it stays open for
                        // another try.
                        Close();
                    }
                    catch (Exception)
                    {
                        // Any exception from the sign-in call, the save, telemetry or sync ends up
                        // here, possibly after the token has already been stored.
                        MessageBoxManager.ShowError(_window, Strings.ErrorCouldNotConnectToValtaLorGamesDatabase);
                    }
                    finally
                    {
                        ControlsEnabled = true;
                        base.NotifyOfPropertyChange<bool>(() => SignInEnabled);
                    }
                }
                else
                {
                    element = _window?.FindName("PasswordBox") as PasswordBox;
                    if (element != null)
                    {
                        element.Focus();
                    }
                }
            }
            else
            {
                textBox = _window?.FindName("EmailBox") as TextBox;
                if (textBox != null)
                {
                    textBox.Focus();
                }
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Password is notified as a string property, and SignInEnabled follows because it
            // reads the same box.
            base.NotifyOfPropertyChange<string>(() => Password);
            base.NotifyOfPropertyChange<bool>(() => SignInEnabled);
        }
    }
}
