namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using CefSharp;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows.Data;

    public class OptionsOriginPageViewModel : OptionsPageViewModelBase
    {
        private bool _originLaunchValue;
        private bool _buttonEnabled;

        public bool ButtonEnabled
        {
            get => this._buttonEnabled;
            set
            {
                this._buttonEnabled = value;
                this.NotifyOfPropertyChange(() => this.ButtonEnabled);
            }
        }

        public string LaunchWithOriginLabel => Strings.LabelLaunchWithOrigin;

        public string LogoutLabel => Strings.LabelLogoutOrigin;

        public bool OriginLaunchValue
        {
            get => this._originLaunchValue;
            set => this._originLaunchValue = value;
        }

        public OptionsOriginPageViewModel(string title)
            : base(title)
        {
            this.OriginLaunchValue = Root.DataManager.Settings.OriginLaunchWithClient;
            this.ButtonEnabled = Integrations.Origin.OriginAccount.HasToken;
        }

        public override void Save()
        {
            Root.DataManager.Settings.OriginLaunchWithClient = this.OriginLaunchValue;
        }

        public void Logout()
        {
            Integrations.Origin.OriginAccount.Logout();
            using (var cookieManager = Cef.GetGlobalCookieManager())
            {
                CookieDestroyer.DeleteDomainCookies(cookieManager, ".origin.com");
                CookieDestroyer.DeleteDomainCookies(cookieManager, "signin.ea.com");
                CookieDestroyer.DeleteDomainCookies(cookieManager, "accounts.ea.com");
                CookieDestroyer.DeleteDomainCookies(cookieManager, ".ea.com");
                this.ButtonEnabled = false;
                MessageBoxManager.ShowInfo(Strings.LabelLogoutOriginSuccess);
            }
        }
    }
}
