using System;
using System.Drawing;
using System.Windows.Forms;
using Unbroken.ValtaLor.Search.EmuMovies;
using Unbroken.ValtaLor.Windows.Data;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms
{
    /// <summary>
    /// Asks for the EmuMovies account (user id and password) and keeps it in the settings, the password encrypted
    /// as the EmuMovies options page does; OK with an empty field clears the account.
    /// </summary>
    public class ConfigureEmuMoviesForm : Form
    {
        private const string PasswordMask = "****************";

        private readonly TextBox userIdTextBox;
        private readonly TextBox passwordTextBox;

        public ConfigureEmuMoviesForm()
        {
            Text = Strings.LabelConfigureEmuMovies;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(Rendering.GetDpiRatioValue(380), Rendering.GetDpiRatioValue(190));

            var margin = Rendering.GetDpiRatioValue(12);
            var rowHeight = Rendering.GetDpiRatioValue(28);
            var fieldLeft = Rendering.GetDpiRatioValue(110);
            var fieldWidth = ClientSize.Width - fieldLeft - margin;

            var explanationLabel = new Label
            {
                Text = Strings.LabelEmuMoviesOptionsPage,
                Location = new Point(margin, margin),
                AutoSize = true,
            };
            var userIdLabel = new Label { Text = Strings.LabelUserID, Location = new Point(margin, margin + rowHeight + 3), AutoSize = true };
            userIdTextBox = new TextBox
            {
                Location = new Point(fieldLeft, margin + rowHeight),
                Width = fieldWidth,
                Text = Root.DataManager.Settings.EmuMoviesUserId ?? string.Empty,
            };
            var passwordLabel = new Label { Text = Strings.LabelPassword, Location = new Point(margin, margin + 2 * rowHeight + 3), AutoSize = true };
            passwordTextBox = new TextBox
            {
                Location = new Point(fieldLeft, margin + 2 * rowHeight),
                Width = fieldWidth,
                UseSystemPasswordChar = true,
                Text = string.IsNullOrWhiteSpace(Root.DataManager.Settings.EmuMoviesPassword) ? string.Empty : PasswordMask,
            };
            var registerLinkLabel = new LinkLabel
            {
                Text = Strings.LabelEmuMoviesRegister,
                Location = new Point(fieldLeft, margin + 3 * rowHeight),
                AutoSize = true,
            };
            registerLinkLabel.LinkClicked += (sender, e) => Root.OpenWebLink("http://emumovies.com/");

            var okButton = new Button
            {
                Text = Strings.LabelOk,
                Size = new Size(Rendering.GetDpiRatioValue(90), Rendering.GetDpiRatioValue(28)),
            };
            okButton.Location = new Point(ClientSize.Width - 2 * okButton.Width - 2 * margin, ClientSize.Height - okButton.Height - margin);
            okButton.Click += OkButton_Click;
            var cancelButton = new Button
            {
                Text = Strings.LabelCancel,
                DialogResult = DialogResult.Cancel,
                Size = okButton.Size,
                Location = new Point(ClientSize.Width - okButton.Width - margin, okButton.Top),
            };

            Controls.AddRange(new Control[] { explanationLabel, userIdLabel, userIdTextBox, passwordLabel, passwordTextBox, registerLinkLabel, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            var settings = Root.DataManager.Settings;
            var userId = userIdTextBox.Text.Trim();
            var password = passwordTextBox.Text;
            if (!string.IsNullOrWhiteSpace(userId) && !string.IsNullOrWhiteSpace(password))
            {
                settings.EmuMoviesUserId = userId;
                if (password != PasswordMask)
                {
                    settings.EmuMoviesPassword = Rijndael.Encrypt(password, settings.Id, settings.Id);
                }
            }
            else
            {
                settings.EmuMoviesUserId = string.Empty;
                settings.EmuMoviesPassword = string.Empty;
            }

            EmuMoviesWrapper.ForceRelogin();
            Root.DataManager.Save(DataFile.Settings);
            DialogResult = DialogResult.OK;
        }
    }
}
