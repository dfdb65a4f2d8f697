namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using Unbroken.ValtaLor.Windows.Data;
    using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
    using Unbroken.ValtaLor.Windows.Desktop.Commands;

    public class RetroArchNetplayViewModel : ViewModelBase {
        private readonly Game m_ReaderRecord;
        private readonly Emulator m_SystemRecord;
        private Window wrapperRecord;
        private System.Windows.Controls.TextBox registryRecord;
        private System.Windows.Controls.TextBox m_ConsumerRecord;
        private string _TokenizerRecord;
        private string comparatorRecord;
        private IEnumerable<RetroArchNetplayLobbyGameFields> exporterRecord;
        private RetroArchNetplayLobbyGameFields contextRecord;

        public RetroArchNetplayViewModel(Game game, Emulator emulator) {
            m_ReaderRecord = game;
            m_SystemRecord = emulator;
            this.Nickname = Root.DataManager.Settings.RetroArchNetplayLastNickname;
            this.HostAddress = Root.DataManager.Settings.RetroArchNetplayLastServer;
        }

        public WebLinkCommand WebLinkCommand
        {
            get => new WebLinkCommand();
        }

        public string WindowTitle {
            get {
                string title;

                if(this.m_ReaderRecord != null) {
                    title = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelRetroArchNetplayWithGame, m_ReaderRecord.Title);
                } else {
                    title = Properties.Strings.LabelRetroArchNetplayNoEllipsis;
                }

                return title;
            }
        }

        public string RetroArchNetplayDescriptionLabel
        {
            get => Properties.Strings.LabelRetroArchNetplayDescription;
        }

        public string RetroArchNetplayPleaseReadFaqLabel
        {
            get => Properties.Strings.LabelRetroArchNetplayPleaseReadFaq;
        }
        
        public string LobbyBrowserLabel
        {
            get => Properties.Strings.LabelLobbyBrowser;
        }
        
        public string NicknameLabel
        {
            get => Properties.Strings.LabelNickname;
        }

        public string NicknameColonLabel
        {
            get => Properties.Strings.LabelYourNickname;
        }

        public string GameLabel
        {
            get => Properties.Strings.LabelGame;
        }

        public string CoreLabel
        {
            get => Properties.Strings.LabelCore;
        }

        public string RetroArchVersionLabel
        {
            get => Properties.Strings.LabelRetroArch;
        }

        public string OsLabel
        {
            get => Properties.Strings.LabelOs;
        }

        public string PublicLabel
        {
            get => Properties.Strings.LabelPublic;
        }

        public string CreatedLabel
        {
            get => Properties.Strings.LabelCreated;
        }

        public string JoinGameLabel
        {
            get => Properties.Strings.LabelJoinGame;
        }

        public string SpectateGameLabel
        {
            get => Properties.Strings.LabelSpectateGame;
        }

        public string JoinGameManualLabel
        {
            get => Properties.Strings.LabelJoinGameManual;
        }

        public string HostAddressLabel
        {
            get => Properties.Strings.LabelHostAddressColon;
        }

        public string HostGameLabel
        {
            get => Properties.Strings.LabelHostGame;
        }

        public string StartHostGameLabel
        {
            get => Properties.Strings.LabelStartHostGame;
        }

        public string RefreshLabel
        {
            get => Properties.Strings.LabelRefresh;
        }

        public string ManuallyJoinGameRightClickLabel
        {
            get => Properties.Strings.MessageManuallyJoinGameRightClick;
        }

        public string HostGameRightClickLabel
        {
            get => Properties.Strings.MessageHostGameRightClick;
        }

        public Visibility NoGameControlsMessageVisibility {
            get {
                if(this.m_ReaderRecord != null) {
                    return Visibility.Collapsed;
                } else {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility GameControlsVisibility {
            get {
                if (this.m_ReaderRecord == null) {
                    return Visibility.Collapsed;
                } else {
                    return Visibility.Visible;
                }
            }
        }

        public string Nickname {
            get => this._TokenizerRecord;
            set {
                if(value == this._TokenizerRecord) {
                    return;
                }
                
                this._TokenizerRecord = value;
                this.NotifyOfPropertyChange(() => this.Nickname);
            }
        }

        public string HostAddress {
            get => this.comparatorRecord;
            set {
                if(value == this.comparatorRecord) {
                    return;
                }
                
                this.comparatorRecord = value;
                this.NotifyOfPropertyChange(() => this.HostAddress);
            }
        }

        public IEnumerable<RetroArchNetplayLobbyGameFields> LobbyGames {
            get => exporterRecord;
            set {
                this.exporterRecord = value;
                this.NotifyOfPropertyChange(() => this.LobbyGames);
            }
        }
        
        public RetroArchNetplayLobbyGameFields SelectedLobbyGame {
            get => contextRecord;
            set {
                this.contextRecord = value;
                this.NotifyOfPropertyChange(() => this.SelectedLobbyGame);
            }
        }

        public override void AttachView(object view, object context = null) {
            base.AttachView(view, context);

            if(this.wrapperRecord == null) {
                this.wrapperRecord = view as Window;

                if(this.wrapperRecord != null) {
                    if(view is ThemedWindow themedWindow) {
                        themedWindow.MinMaxVisibility = Visibility.Collapsed;
                    }

                    this.registryRecord = this.wrapperRecord.FindName("NicknameTextBox") as System.Windows.Controls.TextBox;
                    this.m_ConsumerRecord = this.wrapperRecord.FindName("HostAddressTextBox") as System.Windows.Controls.TextBox;

                    var lobbyGrid = this.wrapperRecord.FindName("LobbyGrid") as System.Windows.Controls.DataGrid;
                    if(lobbyGrid != null) {
                        lobbyGrid.MouseDoubleClick += LobbyGrid_MouseDoubleClick;
                    }
                }

                this.RefreshLobby();
            }
        }
        
        public void JoinLobbyGame() {
            using (new WaitCursor()) {
                Threading.Invoke(JoinLobbyGameInternal, DispatcherPriority.Input);
            }
        }

        public void SpectateGame() {
            using (new WaitCursor()) {
                Threading.Invoke(SpectateGameInternal, DispatcherPriority.Input);
            }
        }

        public void JoinManualGame() {
            using (new WaitCursor()) {
                Threading.Invoke(JoinManualGameInternal, DispatcherPriority.Input);
            }
        }

        public void StartHostGame() {
            using (new WaitCursor()) {
                Threading.Invoke(StartHostGameInternal, DispatcherPriority.Input);
            }
        }
        
        public void RefreshLobby() {
            Threading.PriorityQueue(this.LoadLobbyGames);
        }

        private void LobbyGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.JoinLobbyGame();
        }

        private void JoinLobbyGameInternal() {
            if (this.Nickname == null || this.Nickname.Trim().Length == 0) {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorNicknameRequired);
                this.registryRecord?.Focus();
                this.registryRecord?.SelectAll();
            } else if (this.Nickname.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorSpacesNotAllowed);
                this.registryRecord?.Focus();
                this.registryRecord?.SelectAll();
            } else {
                Root.DataManager.Settings.RetroArchNetplayLastNickname = this.Nickname;
                Root.DataManager.Save(false);

                if (SelectedLobbyGame is RetroArchNetplayLobbyGameFields selectedLobbyGameFields) {
                    RetroArchNetplay.JoinOrSpectateLobbyGame(this.Nickname, selectedLobbyGameFields, false, LaunchJoinedLobbyGame, ShowJoinLobbyGameError);
                } else {
                    MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorSelectGameToJoin);
                }
            }
        }

        private void LaunchJoinedLobbyGame(Game game, AdditionalApplication additionalApplication, Emulator emulator, string extraArguments) {
            this.wrapperRecord?.Close();
            App.MainViewModel.PlayGame(game, additionalApplication, emulator, extraArguments);
        }

        private void ShowJoinLobbyGameError(string error) {
            MessageBoxManager.ShowError(wrapperRecord, error);
        }

        private void SpectateGameInternal() {
            if (this.Nickname == null || this.Nickname.Trim() == "") {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorNicknameRequired);
                this.registryRecord?.Focus();
                this.registryRecord?.SelectAll();
            } else if (this.Nickname.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorSpacesNotAllowed);
                this.registryRecord?.Focus();
                this.registryRecord?.SelectAll();
            } else {
                Root.DataManager.Settings.RetroArchNetplayLastNickname = this.Nickname.Trim();
                Root.DataManager.Save(false);

                if (SelectedLobbyGame is RetroArchNetplayLobbyGameFields selectedLobbyGameFields) {
                    RetroArchNetplay.JoinOrSpectateLobbyGame(this.Nickname, selectedLobbyGameFields, true, LaunchSpectatedGame, ShowSpectateGameError);
                } else {
                    MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorSelectGameToSpectate);
                }
            }
        }

        private void LaunchSpectatedGame(Game game, AdditionalApplication additionalApplication, Emulator emulator, string extraArguments) {
            this.wrapperRecord?.Close();
            App.MainViewModel.PlayGame(game, additionalApplication, emulator, extraArguments);
        }

        private void ShowSpectateGameError(string error) {
            MessageBoxManager.ShowError(this.wrapperRecord, error);
        }

        private void JoinManualGameInternal() {
            // Check nickname
            if (this.Nickname == null || this.Nickname.Trim().Length == 0) {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorNicknameRequired);
                this.registryRecord?.Focus();
                this.registryRecord?.SelectAll();
            } else if (this.Nickname.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorSpacesNotAllowed);
                this.registryRecord?.Focus();
                this.registryRecord?.SelectAll();
            // Check host address
            } else if (this.HostAddress == null || this.HostAddress.Trim().Length == 0) {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorHostAddressRequired);
                this.m_ConsumerRecord?.Focus();
                this.m_ConsumerRecord?.SelectAll();
            } else if (this.HostAddress.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorSpacesNotAllowed);
                this.m_ConsumerRecord?.Focus();
                this.m_ConsumerRecord?.SelectAll();
            // Connect
            } else {
                Root.DataManager.Settings.RetroArchNetplayLastNickname = this.Nickname.Trim();
                Root.DataManager.Settings.RetroArchNetplayLastServer = this.HostAddress.Trim();
                Root.DataManager.Save(false);
                RetroArchNetplay.JoinManual(this.Nickname.Trim(), this.HostAddress.Trim(), m_ReaderRecord, m_SystemRecord, LaunchManualGame, ShowJoinManualGameError);
            }
        }
        
        private void LaunchManualGame(Game game, Emulator emulator, string extraArguments) {
            this.wrapperRecord?.Close();
            App.MainViewModel.PlayGame(game, null, emulator, extraArguments);
        }

        private void ShowJoinManualGameError(string error) {
            MessageBoxManager.ShowError(this.wrapperRecord, error);
        }

        private void StartHostGameInternal() {
            // Check nickname
            if (this.Nickname == null || this.Nickname.Trim().Length == 0) {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorNicknameRequired);
                this.registryRecord?.Focus();
                this.registryRecord?.SelectAll();
            } else if (this.Nickname.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.wrapperRecord, Properties.Strings.ErrorSpacesNotAllowed);
                this.registryRecord?.Focus();
                this.registryRecord?.SelectAll();
            // Host
            } else {
                Root.DataManager.Settings.RetroArchNetplayLastNickname = this.Nickname.Trim();
                Root.DataManager.Save(false);
                RetroArchNetplay.Host(this.Nickname?.Trim(), m_ReaderRecord, m_SystemRecord, LaunchHostedGame, ShowHostGameError);
            }
        }

        private void LaunchHostedGame(Game game, Emulator emulator, string extraArguments) {
            this.wrapperRecord?.Close();
            App.MainViewModel.PlayGame(game, null, emulator, extraArguments);
        }

        private void ShowHostGameError(string error) {
            MessageBoxManager.ShowError(this.wrapperRecord, error);
        }

        private void LoadLobbyGames() {
            using (new WaitCursor()) {
                RetroArchNetplayLobbyGame[] lobbyGames;

                try {
                    lobbyGames = RetroArchNetplay.GetCurrentLobbyGames();
                } catch (System.Exception err) {
                    MessageBoxManager.ShowError(this.wrapperRecord, String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.ErrorCouldNotRetrieveRetroArchLobbyGames, err.Message));
                    return;
                }

                this.LobbyGames = lobbyGames.Select(g => g.fields);
            }
        }
    }
}
