/*
 * Backs the RetroArch netplay dialog, which joins or spectates a lobby game, joins a host by
 * address, or hosts a game. The constructor fills the nickname and host address from the last
 * values saved in settings, and AttachView binds the window, finds its text boxes and lobby grid,
 * and starts the first lobby fetch. Each of the four public actions runs its Internal method
 * through Threading.Invoke under a WaitCursor. That method checks the nickname, and for a manual
 * join the host address as well, then saves settings and calls RetroArchNetplay with a success
 * callback and an error callback. A success callback closes the dialog and starts play through
 * App.MainViewModel.PlayGame.
 */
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
        /// <summary>
        /// May be null: the constructor stores it as given, and WindowTitle and both visibility
        /// properties pick the game-free variant when it is null.
        /// </summary>
        private readonly Game m_Game;
        private readonly Emulator m_Emulator;
        private Window m_Window;
        /// <summary>
        /// Filled by AttachView through FindName and null when the window has no control of that
        /// name, which is why every Focus and SelectAll call on these fields uses ?.
        /// </summary>
        private System.Windows.Controls.TextBox m_NicknameTextBox;
        private System.Windows.Controls.TextBox m_HostAddressTextBox;
        private string m_Nickname;
        private string m_HostAddress;
        /// <summary>
        /// Holds a deferred projection over the array fetched by LoadLobbyGames, so it is evaluated
        /// again each time a binding enumerates it.
        /// </summary>
        private IEnumerable<RetroArchNetplayLobbyGameFields> m_LobbyGames;
        private RetroArchNetplayLobbyGameFields m_SelectedLobbyGame;

        public RetroArchNetplayViewModel(Game game, Emulator emulator) {
            m_Game = game;
            m_Emulator = emulator;
            // The constructor assigns through the properties, so the saved values raise change
            // notifications just as typed values do.
            this.Nickname = Root.DataManager.Settings.RetroArchNetplayLastNickname;
            this.HostAddress = Root.DataManager.Settings.RetroArchNetplayLastServer;
        }

        public WebLinkCommand WebLinkCommand
        {
            // The getter builds a new command object each time it is read; no instance is cached.
            get => new WebLinkCommand();
        }

        public string WindowTitle {
            get {
                string title;

                if(this.m_Game != null) {
                    // With a game the title is the formatted string filled with the game's title;
                    // without one a fixed label is used.
                    title = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelRetroArchNetplayWithGame, m_Game.Title);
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

        /// <summary>
        /// This property and GameControlsVisibility are exact opposites: when m_Game is null the
        /// message shows and the game controls collapse, and when it is set they swap.
        /// </summary>
        public Visibility NoGameControlsMessageVisibility {
            get {
                if(this.m_Game != null) {
                    return Visibility.Collapsed;
                } else {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility GameControlsVisibility {
            get {
                if (this.m_Game == null) {
                    return Visibility.Collapsed;
                } else {
                    return Visibility.Visible;
                }
            }
        }

        public string Nickname {
            get => this.m_Nickname;
            set {
                // Assigning the same string again returns early, so no notification is raised for
                // a change that did not happen.
                if(value == this.m_Nickname) {
                    return;
                }
                
                this.m_Nickname = value;
                this.NotifyOfPropertyChange(() => this.Nickname);
            }
        }

        public string HostAddress {
            get => this.m_HostAddress;
            set {
                if(value == this.m_HostAddress) {
                    return;
                }
                
                this.m_HostAddress = value;
                this.NotifyOfPropertyChange(() => this.HostAddress);
            }
        }

        public IEnumerable<RetroArchNetplayLobbyGameFields> LobbyGames {
            get => m_LobbyGames;
            set {
                this.m_LobbyGames = value;
                this.NotifyOfPropertyChange(() => this.LobbyGames);
            }
        }
        
        public RetroArchNetplayLobbyGameFields SelectedLobbyGame {
            get => m_SelectedLobbyGame;
            set {
                this.m_SelectedLobbyGame = value;
                this.NotifyOfPropertyChange(() => this.SelectedLobbyGame);
            }
        }

        public override void AttachView(object view, object context = null) {
            base.AttachView(view, context);

            // Work happens only while m_Window is null; if the view is not a Window the field
            // stays null and RefreshLobby still runs, so a later call can attach a Window and
            // refresh again.
            if(this.m_Window == null) {
                this.m_Window = view as Window;

                if(this.m_Window != null) {
                    if(view is ThemedWindow themedWindow) {
                        themedWindow.MinMaxVisibility = Visibility.Collapsed;
                    }

                    this.m_NicknameTextBox = this.m_Window.FindName("NicknameTextBox") as System.Windows.Controls.TextBox;
                    this.m_HostAddressTextBox = this.m_Window.FindName("HostAddressTextBox") as System.Windows.Controls.TextBox;

                    // If the grid is found, a double-click on it joins the selected lobby game
                    // just as the join action does.
                    var lobbyGrid = this.m_Window.FindName("LobbyGrid") as System.Windows.Controls.DataGrid;
                    if(lobbyGrid != null) {
                        lobbyGrid.MouseDoubleClick += LobbyGrid_MouseDoubleClick;
                    }
                }

                this.RefreshLobby();
            }
        }
        
        public void JoinLobbyGame() {
            // The wait cursor covers only the Threading.Invoke call made inside the using block.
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
            // Unlike the four actions, the lobby fetch is handed to Threading.PriorityQueue;
            // LoadLobbyGames supplies its own wait cursor.
            Threading.PriorityQueue(this.LoadLobbyGames);
        }

        private void LobbyGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.JoinLobbyGame();
        }

        private void JoinLobbyGameInternal() {
            // The checks run in order and only the first failure is reported. For example, null or
            // "   " gives the required error, and " a b " trims to "a b", which still holds a
            // space and gives the spaces error, while " ab " passes.
            if (this.Nickname == null || this.Nickname.Trim().Length == 0) {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorNicknameRequired);
                this.m_NicknameTextBox?.Focus();
                this.m_NicknameTextBox?.SelectAll();
            } else if (this.Nickname.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorSpacesNotAllowed);
                this.m_NicknameTextBox?.Focus();
                this.m_NicknameTextBox?.SelectAll();
            } else {
                // Settings are saved before any game is selected, so the nickname is kept even
                // when the next check fails because nothing is selected.
                Root.DataManager.Settings.RetroArchNetplayLastNickname = this.Nickname;
                Root.DataManager.Save(false);

                // The type pattern rejects a null selection, which leads to the select-a-game
                // error.
                if (SelectedLobbyGame is RetroArchNetplayLobbyGameFields selectedLobbyGameFields) {
                    // The third argument is false here and true in SpectateGameInternal, and
                    // otherwise both calls pass the same kind of arguments; the two callbacks
                    // report success or an error message.
                    RetroArchNetplay.JoinOrSpectateLobbyGame(this.Nickname, selectedLobbyGameFields, false, LaunchJoinedLobbyGame, ShowJoinLobbyGameError);
                } else {
                    MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorSelectGameToJoin);
                }
            }
        }

        private void LaunchJoinedLobbyGame(Game game, AdditionalApplication additionalApplication, Emulator emulator, string extraArguments) {
            // The dialog closes before play starts, and ?. skips the close when no Window was
            // attached.
            this.m_Window?.Close();
            App.MainViewModel.PlayGame(game, additionalApplication, emulator, extraArguments);
        }

        private void ShowJoinLobbyGameError(string error) {
            MessageBoxManager.ShowError(m_Window, error);
        }

        private void SpectateGameInternal() {
            // Same checks as the join path: an empty trimmed nickname, then a space left inside it
            // after trimming.
            if (this.Nickname == null || this.Nickname.Trim() == "") {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorNicknameRequired);
                this.m_NicknameTextBox?.Focus();
                this.m_NicknameTextBox?.SelectAll();
            } else if (this.Nickname.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorSpacesNotAllowed);
                this.m_NicknameTextBox?.Focus();
                this.m_NicknameTextBox?.SelectAll();
            } else {
                // The nickname is trimmed before it is stored in settings here.
                Root.DataManager.Settings.RetroArchNetplayLastNickname = this.Nickname.Trim();
                Root.DataManager.Save(false);

                if (SelectedLobbyGame is RetroArchNetplayLobbyGameFields selectedLobbyGameFields) {
                    RetroArchNetplay.JoinOrSpectateLobbyGame(this.Nickname, selectedLobbyGameFields, true, LaunchSpectatedGame, ShowSpectateGameError);
                } else {
                    MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorSelectGameToSpectate);
                }
            }
        }

        private void LaunchSpectatedGame(Game game, AdditionalApplication additionalApplication, Emulator emulator, string extraArguments) {
            this.m_Window?.Close();
            App.MainViewModel.PlayGame(game, additionalApplication, emulator, extraArguments);
        }

        private void ShowSpectateGameError(string error) {
            MessageBoxManager.ShowError(this.m_Window, error);
        }

        private void JoinManualGameInternal() {
            // Check nickname
            if (this.Nickname == null || this.Nickname.Trim().Length == 0) {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorNicknameRequired);
                this.m_NicknameTextBox?.Focus();
                this.m_NicknameTextBox?.SelectAll();
            } else if (this.Nickname.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorSpacesNotAllowed);
                this.m_NicknameTextBox?.Focus();
                this.m_NicknameTextBox?.SelectAll();
            // Check host address
            } else if (this.HostAddress == null || this.HostAddress.Trim().Length == 0) {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorHostAddressRequired);
                this.m_HostAddressTextBox?.Focus();
                this.m_HostAddressTextBox?.SelectAll();
            } else if (this.HostAddress.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorSpacesNotAllowed);
                this.m_HostAddressTextBox?.Focus();
                this.m_HostAddressTextBox?.SelectAll();
            // Connect
            } else {
                Root.DataManager.Settings.RetroArchNetplayLastNickname = this.Nickname.Trim();
                Root.DataManager.Settings.RetroArchNetplayLastServer = this.HostAddress.Trim();
                Root.DataManager.Save(false);
                // Both values are passed trimmed, together with the dialog's own game and
                // emulator, which may be null.
                RetroArchNetplay.JoinManual(this.Nickname.Trim(), this.HostAddress.Trim(), m_Game, m_Emulator, LaunchManualGame, ShowJoinManualGameError);
            }
        }
        
        private void LaunchManualGame(Game game, Emulator emulator, string extraArguments) {
            this.m_Window?.Close();
            // Manual and hosted callbacks carry no additional application, so null is passed to
            // PlayGame.
            App.MainViewModel.PlayGame(game, null, emulator, extraArguments);
        }

        private void ShowJoinManualGameError(string error) {
            MessageBoxManager.ShowError(this.m_Window, error);
        }

        private void StartHostGameInternal() {
            // Check nickname
            if (this.Nickname == null || this.Nickname.Trim().Length == 0) {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorNicknameRequired);
                this.m_NicknameTextBox?.Focus();
                this.m_NicknameTextBox?.SelectAll();
            } else if (this.Nickname.Trim().Contains(" ")) {
                MessageBoxManager.ShowError(this.m_Window, Properties.Strings.ErrorSpacesNotAllowed);
                this.m_NicknameTextBox?.Focus();
                this.m_NicknameTextBox?.SelectAll();
            // Host
            } else {
                Root.DataManager.Settings.RetroArchNetplayLastNickname = this.Nickname.Trim();
                Root.DataManager.Save(false);
                // Hosting needs no host address or lobby selection, only a valid nickname, which
                // is trimmed before it is passed.
                RetroArchNetplay.Host(this.Nickname?.Trim(), m_Game, m_Emulator, LaunchHostedGame, ShowHostGameError);
            }
        }

        private void LaunchHostedGame(Game game, Emulator emulator, string extraArguments) {
            this.m_Window?.Close();
            App.MainViewModel.PlayGame(game, null, emulator, extraArguments);
        }

        private void ShowHostGameError(string error) {
            MessageBoxManager.ShowError(this.m_Window, error);
        }

        private void LoadLobbyGames() {
            using (new WaitCursor()) {
                RetroArchNetplayLobbyGame[] lobbyGames;

                try {
                    // Any exception from the fetch is shown with its message and the method
                    // returns, so LobbyGames keeps whatever list it held before.
                    lobbyGames = RetroArchNetplay.GetCurrentLobbyGames();
                } catch (System.Exception err) {
                    MessageBoxManager.ShowError(this.m_Window, String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.ErrorCouldNotRetrieveRetroArchLobbyGames, err.Message));
                    return;
                }

                // Only each entry's fields object is exposed to the view.
                this.LobbyGames = lobbyGames.Select(g => g.fields);
            }
        }
    }
}
