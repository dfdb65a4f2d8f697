using System;
using System.Drawing;
using System.Windows.Forms;

using Unbroken.ValtaLor.Search.EmuMovies;

using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms {
    /// <summary>
    /// Asks for the EmuMovies account: OK logs in with it and, when EmuMovies accepts it, keeps it in the settings (the
    /// password encrypted) and closes with OK.
    /// </summary>
    public class ConfigureEmuMoviesForm : Form {
        private const string RegisterUrl = "https://emumovies.com/";

        private readonly TextBox userIdTextBox;
        private readonly TextBox passwordTextBox;

        public ConfigureEmuMoviesForm() {
            Text = Strings.LabelConfigureEmuMovies;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            userIdTextBox = new TextBox { Width = Rendering.GetDpiRatioValue(240), Text = Root.DataManager?.Settings?.EmuMoviesUserId ?? string.Empty };
            passwordTextBox = new TextBox { Width = Rendering.GetDpiRatioValue(240), UseSystemPasswordChar = true };

            var registerLinkLabel = new LinkLabel { AutoSize = true, Text = Strings.LabelEmuMoviesRegister };
            registerLinkLabel.LinkClicked += (sender, e) => Root.OpenWebLink(RegisterUrl);

            var okButton = new Button { Text = Strings.LabelOk };
            okButton.Click += OkButton_Click;
            var cancelButton = new Button { Text = Strings.LabelCancel, DialogResult = DialogResult.Cancel };

            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2 };
            layout.Controls.Add(new Label { AutoSize = true, Text = Strings.LabelUsername, Anchor = AnchorStyles.Left }, 0, 0);
            layout.Controls.Add(userIdTextBox, 1, 0);
            layout.Controls.Add(new Label { AutoSize = true, Text = Strings.LabelPassword, Anchor = AnchorStyles.Left }, 0, 1);
            layout.Controls.Add(passwordTextBox, 1, 1);
            layout.Controls.Add(registerLinkLabel, 1, 2);
            layout.Controls.Add(buttons, 1, 3);

            Controls.Add(layout);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private void OkButton_Click(object sender, EventArgs e) {
            var userId = userIdTextBox.Text.Trim();
            var password = passwordTextBox.Text;

            bool loggedIn;
            using (new WaitCursor()) {
                loggedIn = !string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(password) && EmuMoviesWrapper.Login(userId, password, false);
            }

            if (!loggedIn) {
                MessageBoxHelper.ShowError(this, Strings.MessageEmuMoviesFailure);
                return;
            }

            var settings = Root.DataManager.Settings;
            settings.EmuMoviesUserId = userId;
            settings.EmuMoviesPassword = Rijndael.Encrypt(password, settings.Id, settings.Id);
            Root.DataManager.Save(false);

            MessageBoxHelper.ShowInfo(this, Strings.MessageEmuMoviesSuccess);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
