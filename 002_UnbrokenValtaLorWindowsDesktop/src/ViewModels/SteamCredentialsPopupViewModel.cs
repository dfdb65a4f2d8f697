/*
 * Backs a dialog that edits the Steam custom URL and Web API key kept in settings. The constructor
 * loads the stored values, turning null into empty. AttachView keeps the first window it is given
 * and hides the min/max buttons on themed windows. Save writes both values back and sets
 * DialogResult to true on that window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class SteamCredentialsPopupViewModel : ViewModelBase
    {
        /// <summary>
        /// The window given to AttachView the first time; Save needs it, so Save must not run
        /// before a Window is attached.
        /// </summary>
        private Window view;
        private string apiKey;
        private string profileName;

        public string ApiKey { get { return apiKey; } set { apiKey = value; } }
        public string ApiKeyLabel { get { return Properties.Strings.LabelApiKey; } }
        public string ApiKeyLink { get { return "http://steamcommunity.com/dev/apikey"; } }        
        public string ApiKeyMessage { get { return Properties.Strings.MessageYouCanGetYourApiKeyFromLinkBelow; } }
        /// <summary>
        /// Each read builds a new command that opens the API key page.
        /// </summary>
        public ICommand ApiLinkCommand { get { return new ActionCommand(OpenApiLink); } }
        public string CancelLabel { get { return Properties.Strings.LabelCancel; } }
        public string FindCustomUrlMessage { get { return Properties.Strings.MessageFindSteamCustomUrl; } }
        public string OkLabel { get { return Properties.Strings.LabelOk; } }
        public string Title { get { return Properties.Strings.LabelEnterSteamCredentials; } }
        public string ProfileName { get { return profileName; } set { profileName = value; } }
        public string ProfileNameLabel { get { return Properties.Strings.LabelCustomUrlColon; } }        

        public SteamCredentialsPopupViewModel()
        {
            this.ProfileName = Root.DataManager.Settings.SteamUserName ?? String.Empty;
            this.ApiKey = Root.DataManager.Settings.SteamApiKey ?? String.Empty;
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            // Only the first attach is handled; later calls just go through the base class.
            if (this.view == null)
            {
                // Clears any overridden cursor, such as a wait cursor, so it does not stay over
                // the dialog.
                Mouse.OverrideCursor = null;

                var window = view as ThemedWindow;
                if (window != null)
                {
                    window.MinMaxVisibility = Visibility.Hidden;
                }
                this.view = view as Window;
            }
        }

        public void Save()
        {
            // Null values are stored as empty strings, matching how the constructor reads them.
            Root.DataManager.Settings.SteamUserName = this.ProfileName ?? String.Empty;
            Root.DataManager.Settings.SteamApiKey = this.ApiKey ?? String.Empty;
            // In WPF, setting DialogResult closes a window opened with ShowDialog.
            this.view.DialogResult = true;
        }

        private void OpenApiLink()
        {
            Root.OpenWebLink(this.ApiKeyLink);
        }
    }
}
