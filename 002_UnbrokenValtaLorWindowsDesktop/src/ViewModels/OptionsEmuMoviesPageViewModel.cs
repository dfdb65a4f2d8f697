/*
 * Edits and tests the EmuMovies user ID and password. The password is read from and written to the
 * view's PasswordBox, which AttachView finds by name; a stored password is shown as a fixed mask
 * rather than its real value. Save encrypts and stores a new password only when the mask was
 * replaced, and it clears both credentials when either is blank. It then forces EmuMoviesWrapper
 * to log in again. TestCredentials runs a login through Threading.PriorityQueue and puts the
 * outcome in TestResults.
 */
using Caliburn.Micro;
using System;
using System.Windows;
using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search.EmuMovies;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsEmuMoviesPageViewModel : OptionsPageViewModelBase
    {
        /// <summary>
        /// Set only by AttachView. Until then Password reads as empty, and its setter does nothing.
        /// </summary>
        private PasswordBox m_PasswordBox;

        private Boolean m_TestEnabled;
        private String m_TestResults;

        private String m_UserId;

        public String EmuMoviesLabel => Strings.LabelEmuMovies;
        public String EmuMoviesLink => Strings.LabelEmuMoviesRegister;
        public String EmuMoviesRegisterLabel => Strings.LabelEmuMoviesRegister;
        public String Explanation => Strings.LabelEmuMoviesOptionsPage;

        /// <summary>
        /// A WPF PasswordBox's Password is not a bindable dependency property, so this property
        /// reads and writes the control directly.
        /// </summary>
        public String Password
        {
            get { return m_PasswordBox?.Password ?? String.Empty; }
            set
            {
                if (m_PasswordBox != null)
                    m_PasswordBox.Password = value;
            }
        }
        public String PasswordLabel => Strings.LabelPassword;

        public Boolean TestEnabled
        {
            get { return this.m_TestEnabled; }
            set
            {
                this.m_TestEnabled = value;
                this.NotifyOfPropertyChange(() => this.TestEnabled);
            }
        }
        public String TestLabel => Strings.LabelTest;

        public String TestResults
        {
            get { return this.m_TestResults; }
            set
            {
                this.m_TestResults = value;
                this.NotifyOfPropertyChange(() => this.TestResults);
            }
        }

        public String UserId
        {
            get { return this.m_UserId; }
            set { this.m_UserId = value; }
        }
        public String UserIdLabel => Strings.LabelUserID;

        public OptionsEmuMoviesPageViewModel()
            : base(Strings.LabelEmuMovies)
        {
            // Starts enabled so the test button can be used before any test has run.
            this.TestEnabled = true;
            this.UserId = Root.DataManager.Settings.EmuMoviesUserId;
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            var dependencyObj = view as DependencyObject;
            if (dependencyObj != null)
            {
                // Controls are found by the names UserId and Password in the logical tree. Either
                // one can be missing, and a missing control simply gets no handler.
                var userIdTextBox = LogicalTreeHelper.FindLogicalNode(dependencyObj, "UserId") as TextBox;
                if (userIdTextBox != null)
                    userIdTextBox.TextChanged += this.OnAnyTextChanged;

                var passwordTextBox = LogicalTreeHelper.FindLogicalNode(dependencyObj, "Password") as PasswordBox;
                if (passwordTextBox != null)
                {
                    this.m_PasswordBox = passwordTextBox;
                    // The mask stands in for a stored password so the real value is never put into
                    // the box. Save and TestCredentials both compare against this exact string.
                    this.m_PasswordBox.Password = String.IsNullOrWhiteSpace(Root.DataManager.Settings.EmuMoviesPassword) ? String.Empty : "****************";
                    passwordTextBox.PasswordChanged += this.OnAnyPasswordChanged;
                }
            }
        }

        public override void Save()
        {
            // If the view was never attached, Password reads as empty, so this branch is skipped,
            // and the branch below is skipped too, which leaves the stored credentials untouched.
            if (!String.IsNullOrWhiteSpace(this.UserId) && !String.IsNullOrWhiteSpace(this.Password))
            {
                Root.DataManager.Settings.EmuMoviesUserId = this.UserId;
                // If the box still holds the mask, the password is unchanged and the stored
                // encrypted value is kept. Otherwise the new text is encrypted with Settings.Id
                // passed as both of the last two arguments.
                if (this.Password != "****************")
                {
                    Root.DataManager.Settings.EmuMoviesPassword = Rijndael.Encrypt(this.Password, Root.DataManager.Settings.Id, Root.DataManager.Settings.Id);
                }
            }
            else if (this.m_PasswordBox != null)
            {
                // Reached when either field is blank with the view attached: both stored values
                // are cleared together.
                Root.DataManager.Settings.EmuMoviesUserId = String.Empty;
                Root.DataManager.Settings.EmuMoviesPassword = String.Empty;
            }

            // Runs on every Save, even when nothing changed.
            EmuMoviesWrapper.ForceRelogin();
        }

        public void TestCredentials()
        {
            // The test button is disabled and the wait cursor shown until the finally block undoes
            // both. That happens whether the login returns true, returns false or throws.
            var waitCursor = new WaitCursor();
            this.TestEnabled = false;
            Threading.PriorityQueue(() => {
                try
                {
                    // While the mask is showing, the stored ciphertext is decrypted with the same
                    // Settings.Id arguments used by Save. A decryption failure ends in the catch
                    // block and reports failure.
                    var desiredPassword = (this.Password == "****************") ? Rijndael.Decrypt(Root.DataManager.Settings.EmuMoviesPassword, Root.DataManager.Settings.Id, Root.DataManager.Settings.Id) : this.Password;
                    this.TestResults = EmuMoviesWrapper.Login(this.UserId, desiredPassword, false) ?
                        Strings.MessageEmuMoviesSuccess : Strings.MessageEmuMoviesFailure;
                }
                catch
                {
                    this.TestResults = Strings.MessageEmuMoviesFailure;
                }
                finally
                {
                    waitCursor.Dispose();
                    this.TestEnabled = true;
                }
            });
        }

        void OnAnyTextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing in either field clears the last test outcome, so a stale success is not shown
            // against new credentials.
            this.TestResults = String.Empty;
        }

        void OnAnyPasswordChanged(object sender, RoutedEventArgs e)
        {
            this.TestResults = String.Empty;
        }
    }
}
