namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using CefSharp;
    using Unbroken.ValtaLor.Properties;
    using Unbroken.ValtaLor.Windows.Data;

    public class OptionsEpicGamesPageViewModel : OptionsPageViewModelBase
    {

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

        public string LogoutLabel => Strings.LabelLogoutEpicGames;

        public OptionsEpicGamesPageViewModel()
            : base(Strings.ValueEpicGames)
        {
            this.ButtonEnabled = !string.IsNullOrWhiteSpace(Root.DataManager.Settings.EpicToken);
        }

        public void ClearCookies()
        {
            using (var cookieManager = Cef.GetGlobalCookieManager())
            {
                CookieDestroyer.DeleteDomainCookies(cookieManager, ".epicgames.com");
                CookieDestroyer.DeleteDomainCookies(cookieManager, ".unrealengine.com");
                Root.DataManager.Settings.EpicToken = null;
                this.ButtonEnabled = false;
            }
        }

        public override void Save()
        {
        }
    }
}
