/*
 * Lets the user pick a license file, checks it by constructing a Graphing from the chosen path,
 * and applies it only when that object reports Graphed. Applying copies the file to License.xml
 * under NamingHelper.RootFolder, replaces Root.Graphing, reports the new Id to Telemetry, sets
 * State.Staff and Root.StateManager.IsPremium, and rebuilds the premium link label. Any exception
 * while applying is shown to the user with its message. A file that fails the check gets a
 * separate error and nothing is copied.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Unbroken.ValtaLor.Windows.Desktop.Properties;

using NamingHelper = Unbroken.ValtaLor.NamingHelper;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms {
    public class LicenseRegistrationForm : Form {
        public LicenseRegistrationForm() {
            InitializeComponent();

            Icon = Icon.FromHandle(Resources.LicenseRegistration.GetHicon());
            
            // The constructor and the success path in BrowseButton_Click both fill the label with
            // this AboutForm helper.
            AboutForm.InitPremiumLinkLabel(premiumLinkLabel);
        }

        private void PremiumLinkLabel_LinkClicked(
            object sender,
            LinkLabelLinkClickedEventArgs e
        ) {
            // Either Link or LinkData may be null, and an empty string gives a null-or-empty url,
            // so clicking such a link does nothing.
            string url = e.Link?.LinkData?.ToString();
            if (!string.IsNullOrEmpty(url)) {
                Root.OpenWebLink(url);
            }
        }

        private void BrowseButton_Click(object sender, EventArgs e) {
            // The dialog starts in the folder the license is copied into, so picking the
            // already-installed License.xml is a normal case handled below.
            openFileDialog.InitialDirectory = NamingHelper.RootFolder;

            if (openFileDialog.ShowDialog(this) != DialogResult.OK) {
                return;
            }

            // The chosen file is checked where it lies, before anything is copied or any shared
            // state changes.
            Graphing asset = new Graphing(openFileDialog.FileName);

            if (asset.Graphed) {
                try {
                    string destFileName = Path.Combine(NamingHelper.RootFolder, "License.xml");

                    // The copy is skipped when the user picked the destination itself, since
                    // File.Copy onto the same file throws. The comparison ignores case, so paths
                    // that differ only in letter case count as the same.
                    if (!string.Equals(
                        destFileName,
                        openFileDialog.FileName,
                        StringComparison.OrdinalIgnoreCase)) {
                        File.Copy(openFileDialog.FileName, destFileName, true);
                    }

                    // This is built with null rather than the chosen path, and only after the copy
                    // has put the file in place.
                    Root.Graphing = new Graphing(null);

                    Telemetry.LicenseChanged(Root.Graphing.Id);

                    // If Definition is null, the ?? makes Staff false, as does any value without
                    // that suffix.
                    State.Staff =
                        Root.Graphing.Definition?.EndsWith("@software.example") ?? false;

                    // The links are emptied and IsPremium is set before the label is filled again
                    // by the same helper the constructor uses.
                    premiumLinkLabel.Links.Clear();
                    Root.StateManager.IsPremium = true;
                    AboutForm.InitPremiumLinkLabel(premiumLinkLabel);

                    MessageBoxHelper.ShowInfo(this, Strings.MessageLicenseFileSuccessfullyApplied);
                } catch (Exception exception) {
                    MessageBoxHelper.ShowError(
                        this,
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.ErrorLicenseFileCouldNotBeApplied,
                            exception.Message
                        )
                    );
                }
            } else {
                MessageBoxHelper.ShowError(this, Strings.ErrorLicenseInvalidOrExpired);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(LicenseRegistrationForm));
            this.registerNewLicenseFileGroupBox = new System.Windows.Forms.GroupBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.licenseStatusGroupBox = new System.Windows.Forms.GroupBox();
            this.premiumLinkLabel = new System.Windows.Forms.LinkLabel();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.registerNewLicenseFileGroupBox.SuspendLayout();
            this.licenseStatusGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // registerNewLicenseFileGroupBox
            // 
            resources.ApplyResources(this.registerNewLicenseFileGroupBox, "registerNewLicenseFileGroupBox");
            this.registerNewLicenseFileGroupBox.Controls.Add(this.browseButton);
            this.registerNewLicenseFileGroupBox.Name = "registerNewLicenseFileGroupBox";
            this.registerNewLicenseFileGroupBox.TabStop = false;
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, "browseButton");
            this.browseButton.Name = "browseButton";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // licenseStatusGroupBox
            // 
            resources.ApplyResources(this.licenseStatusGroupBox, "licenseStatusGroupBox");
            this.licenseStatusGroupBox.Controls.Add(this.premiumLinkLabel);
            this.licenseStatusGroupBox.Name = "licenseStatusGroupBox";
            this.licenseStatusGroupBox.TabStop = false;
            // 
            // premiumLinkLabel
            // 
            resources.ApplyResources(this.premiumLinkLabel, "premiumLinkLabel");
            this.premiumLinkLabel.Name = "premiumLinkLabel";
            this.premiumLinkLabel.UseCompatibleTextRendering = true;
            this.premiumLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PremiumLinkLabel_LinkClicked);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "xml";
            this.openFileDialog.FileName = "License.xml";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // LicenseRegistrationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.licenseStatusGroupBox);
            this.Controls.Add(this.registerNewLicenseFileGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseRegistrationForm";
            this.registerNewLicenseFileGroupBox.ResumeLayout(false);
            this.licenseStatusGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox registerNewLicenseFileGroupBox;
        private System.Windows.Forms.GroupBox licenseStatusGroupBox;
        private System.Windows.Forms.LinkLabel premiumLinkLabel;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
    }
}
