/*
 * Edits the RetroAchievements username and API key for the settings dialog. LoadValues copies both
 * from manager.Settings into the text boxes. SaveValues writes them back, and only when the
 * username has changed does it either queue a progress update or reset progress. The Test button
 * runs a credential check on a separate thread. That thread reads the boxes and writes its results
 * only through Invoke, then re-enables the button when it finishes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.FormsControls
{
    public class ConfigureRetroAchievementsControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Label testResultsLabel;
        private System.Windows.Forms.Button testButton;
        private Label apiKeyLabel;
        private Label usernameLabel;
        private TextBox apiKeyTextBox;
        private TextBox usernameTextBox;
        private Label instructionsLabel;
        private LinkLabel registerLinkLabel;
        private LinkLabel apiKeyLinkLabel;
        private Label apiKeyInstructionsLabel;

        /// <summary>
        /// InitializeComponent must run first because it creates the labels; the lines after it
        /// replace the designer's fixed English text with the Strings resources.
        /// </summary>
        public ConfigureRetroAchievementsControl()
        {
            InitializeComponent();

            instructionsLabel.Text = Strings.LabelRetroAchievementsInstructions;
            usernameLabel.Text = Strings.LabelUsername;
            apiKeyLabel.Text = Strings.LabelApiKey;
            testButton.Text = Strings.LabelTest;
            registerLinkLabel.Text = Strings.LabelClickHereToRegister;
            apiKeyLinkLabel.Text = Strings.LabelClickHereToRetrieveYourApiKey;
            apiKeyInstructionsLabel.Text = Strings.LabelRetroAchievementsApiKeyInstructions;
        }

        /// <summary>
        /// The username comparison must happen before the assignment below overwrites the stored
        /// value. A change to the API key alone is saved but triggers nothing further.
        /// </summary>
        public void SaveValues(DataManager manager)
        {
            bool usernameChanged = !String.Equals(manager.Settings.RetroAchievementsUsername, usernameTextBox.Text);

            manager.Settings.RetroAchievementsUsername = usernameTextBox.Text;
            manager.Settings.RetroAchievementsApiKey = apiKeyTextBox.Text;

            if (!usernameChanged)
                return;

            // With both values non-blank, a full progress update is queued; otherwise progress is
            // reset. The reset goes through Root.DataManager rather than the manager passed in.
            if (!String.IsNullOrWhiteSpace(manager.Settings.RetroAchievementsUsername) && !String.IsNullOrWhiteSpace(manager.Settings.RetroAchievementsApiKey))
                Threading.Queue(RetroAchievementsApi.UpdateAllGameProgress);
            else
                Root.DataManager.ResetRetroAchievementsProgress();
        }

        public void LoadValues(DataManager manager)
        {
            usernameTextBox.Text = manager.Settings.RetroAchievementsUsername;
            apiKeyTextBox.Text = manager.Settings.RetroAchievementsApiKey;
        }

        /// <summary>
        /// Disabling the button stops a second test from starting while one is running;
        /// RunCredentialsTest re-enables it in its finally block.
        /// </summary>
        private void testButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            testResultsLabel.Text = Strings.LabelWorking;
            testButton.Enabled = false;

            // The check runs on its own thread so the UI stays responsive during the network call.
            new Thread(RunCredentialsTest).Start();
        }

        private void registerLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Root.OpenWebLink("http://retroachievements.org/createaccount.php");
        }

        private void apiKeyLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Root.OpenWebLink("http://retroachievements.org/controlpanel.php");
        }

        private void apiKeyTextBox_Leave(object sender, EventArgs e)
        {
            // Apostrophes are removed and the ends trimmed whenever focus leaves the box, so "
            // ab'c " becomes "abc" before SaveValues or the test reads it.
            apiKeyTextBox.Text = apiKeyTextBox.Text.Replace("'", string.Empty).Trim();
        }

        private void usernameTextBox_Leave(object sender, EventArgs e)
        {
            usernameTextBox.Text = usernameTextBox.Text.Replace("'", string.Empty).Trim();
        }

        /// <summary>
        /// The designer container is disposed only on an explicit Dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (null != components))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureRetroAchievementsControl));
            this.testResultsLabel = new System.Windows.Forms.Label();
            this.testButton = new System.Windows.Forms.Button();
            this.apiKeyLabel = new System.Windows.Forms.Label();
            this.usernameLabel = new System.Windows.Forms.Label();
            this.apiKeyTextBox = new System.Windows.Forms.TextBox();
            this.usernameTextBox = new System.Windows.Forms.TextBox();
            this.instructionsLabel = new System.Windows.Forms.Label();
            this.registerLinkLabel = new System.Windows.Forms.LinkLabel();
            this.apiKeyLinkLabel = new System.Windows.Forms.LinkLabel();
            this.apiKeyInstructionsLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // testResultsLabel
            // 
            this.testResultsLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.testResultsLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.testResultsLabel.Location = new System.Drawing.Point(96, 303);
            this.testResultsLabel.Name = "testResultsLabel";
            this.testResultsLabel.Size = new System.Drawing.Size(326, 46);
            this.testResultsLabel.TabIndex = 8;
            // 
            // testButton
            // 
            this.testButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.testButton.Location = new System.Drawing.Point(15, 298);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(75, 23);
            this.testButton.TabIndex = 7;
            this.testButton.Text = "&Test";
            this.testButton.UseVisualStyleBackColor = true;
            this.testButton.Click += this.testButton_Click;
            // 
            // apiKeyLabel
            // 
            this.apiKeyLabel.AutoSize = true;
            this.apiKeyLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.apiKeyLabel.Location = new System.Drawing.Point(12, 243);
            this.apiKeyLabel.Name = "apiKeyLabel";
            this.apiKeyLabel.Size = new System.Drawing.Size(49, 13);
            this.apiKeyLabel.TabIndex = 5;
            this.apiKeyLabel.Text = "API Key:";
            // 
            // usernameLabel
            // 
            this.usernameLabel.AutoSize = true;
            this.usernameLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.usernameLabel.Location = new System.Drawing.Point(12, 194);
            this.usernameLabel.Name = "usernameLabel";
            this.usernameLabel.Size = new System.Drawing.Size(59, 13);
            this.usernameLabel.TabIndex = 3;
            this.usernameLabel.Text = "Username:";
            // 
            // apiKeyTextBox
            // 
            this.apiKeyTextBox.Location = new System.Drawing.Point(15, 259);
            this.apiKeyTextBox.Name = "apiKeyTextBox";
            this.apiKeyTextBox.Size = new System.Drawing.Size(255, 21);
            this.apiKeyTextBox.TabIndex = 6;
            this.apiKeyTextBox.Leave += this.apiKeyTextBox_Leave;
            // 
            // usernameTextBox
            // 
            this.usernameTextBox.Location = new System.Drawing.Point(15, 210);
            this.usernameTextBox.Name = "usernameTextBox";
            this.usernameTextBox.Size = new System.Drawing.Size(255, 21);
            this.usernameTextBox.TabIndex = 4;
            this.usernameTextBox.Leave += this.usernameTextBox_Leave;
            // 
            // instructionsLabel
            // 
            this.instructionsLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.instructionsLabel.Location = new System.Drawing.Point(12, 9);
            this.instructionsLabel.Name = "instructionsLabel";
            this.instructionsLabel.Size = new System.Drawing.Size(410, 55);
            this.instructionsLabel.TabIndex = 0;
            this.instructionsLabel.Text = "ValtaLor can optionally track your retro achievements via retroachievements.org. Retro achievements require custom emulators and an account at retroachievements.org.";
            // 
            // registerLinkLabel
            // 
            this.registerLinkLabel.AutoSize = true;
            this.registerLinkLabel.Location = new System.Drawing.Point(12, 70);
            this.registerLinkLabel.Name = "registerLinkLabel";
            this.registerLinkLabel.Size = new System.Drawing.Size(183, 13);
            this.registerLinkLabel.TabIndex = 1;
            this.registerLinkLabel.TabStop = true;
            this.registerLinkLabel.Text = "Click here to register for an account.";
            this.registerLinkLabel.LinkClicked += this.registerLinkLabel_LinkClicked;
            // 
            // apiKeyLinkLabel
            // 
            this.apiKeyLinkLabel.AutoSize = true;
            this.apiKeyLinkLabel.Location = new System.Drawing.Point(12, 104);
            this.apiKeyLinkLabel.Name = "apiKeyLinkLabel";
            this.apiKeyLinkLabel.Size = new System.Drawing.Size(176, 13);
            this.apiKeyLinkLabel.TabIndex = 2;
            this.apiKeyLinkLabel.TabStop = true;
            this.apiKeyLinkLabel.Text = "Click here to retrieve your API key.";
            this.apiKeyLinkLabel.LinkClicked += this.apiKeyLinkLabel_LinkClicked;
            // 
            // apiKeyInstructionsLabel
            // 
            this.apiKeyInstructionsLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.apiKeyInstructionsLabel.Location = new System.Drawing.Point(12, 123);
            this.apiKeyInstructionsLabel.Name = "apiKeyInstructionsLabel";
            this.apiKeyInstructionsLabel.Size = new System.Drawing.Size(410, 64);
            this.apiKeyInstructionsLabel.TabIndex = 9;
            this.apiKeyInstructionsLabel.Text = resources.GetString("apiKeyInstructionsLabel.Text");
            // 
            // ConfigureRetroAchievementsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.apiKeyInstructionsLabel);
            this.Controls.Add(this.apiKeyLinkLabel);
            this.Controls.Add(this.registerLinkLabel);
            this.Controls.Add(this.instructionsLabel);
            this.Controls.Add(this.testResultsLabel);
            this.Controls.Add(this.testButton);
            this.Controls.Add(this.apiKeyLabel);
            this.Controls.Add(this.usernameLabel);
            this.Controls.Add(this.apiKeyTextBox);
            this.Controls.Add(this.usernameTextBox);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "ConfigureRetroAchievementsControl";
            this.Size = new System.Drawing.Size(434, 361);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Runs on the worker thread started by testButton_Click. The saved culture is applied
        /// before any Strings lookup on this thread.
        /// </summary>
        private void RunCredentialsTest()
        {
            Culture.ApplySavedCulture(null);

            try
            {
                string username = null, apiKey = null;
                // Invoke blocks until the UI thread has copied both text values, so they are set
                // before TestCredentials runs.
                Invoke(() =>
                {
                    username = usernameTextBox.Text;
                    apiKey = apiKeyTextBox.Text;
                });

                // A true or false result picks the message; an exception skips to the catch block
                // instead.
                string result = RetroAchievementsApi.TestCredentials(username, apiKey) ? Strings.LabelSuccessfullyConnectedToRetroAchievements : Strings.LabelInvalidRetroAchievementsCredentials;

                Invoke(() =>
                {
                    testResultsLabel.Text = result;
                });
            }
            catch (Exception ex)
            {
                Invoke(() =>
                {
                    testResultsLabel.Text = string.Format(CultureInfo.CurrentCulture, Strings.ErrorCouldNotConnectToRetroAchievements, ex.Message);
                });
            }
            finally
            {
                // Runs on success and on failure, so the wait cursor and the disabled button are
                // always restored.
                Invoke(() =>
                {
                    Cursor = Cursors.Default;
                    testButton.Enabled = true;
                });
            }
        }
    }
}
