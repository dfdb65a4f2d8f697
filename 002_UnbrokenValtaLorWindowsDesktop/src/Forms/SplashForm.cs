/*
 * Shows a borderless, topmost splash window with the version and a subtitle that other code
 * updates through UpdateStatus or UpdateText. Both methods marshal onto the form's thread with
 * Invoke. They do nothing until the Shown event has set the shown flag, and they ignore an
 * InvalidOperationException from Invoke. On Load, the version label is right-aligned, the 1-pixel
 * border labels are sized to the form, and a logo image is picked to match the picture box width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Unbroken.ValtaLor.Windows.Desktop.Properties;
using Resources = Unbroken.ValtaLor.Windows.Properties.Resources;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms {
    public class SplashForm : Form {
        public SplashForm() {
            InitializeComponent();

            // This Resources alias points to the Windows.Properties resources, not the Desktop
            // ones the logo images come from.
            Icon = Resources.ValtaLor;
            versionLabel.Text = string.Format(
                CultureInfo.CurrentCulture,
                Strings.LabelVersion,
                Root.Version
            );
        }

        /// <summary>
        /// Refresh repaints the form at once, while UpdateText only invalidates the label so it
        /// repaints on a later paint cycle.
        /// </summary>
        public void UpdateStatus(string status) {
            // Calls made before the form is shown are dropped, not queued, so the subtitle shows
            // only statuses sent after Shown.
            if (!shown) {
                return;
            }

            // Invoke blocks the caller until the delegate has run on the form's thread. The
            // exception it throws when the form can no longer take calls is swallowed.
            try {
                Invoke(
                    (MethodInvoker)delegate {
                        subtitleLabel.Text = status;
                        Refresh();
                    }
                );
            } catch (InvalidOperationException) { }
        }

        public void UpdateText(string text) {
            if (!shown) {
                return;
            }

            try {
                Invoke(
                    (MethodInvoker)delegate {
                        subtitleLabel.Text = text;
                        subtitleLabel.Invalidate();
                    }
                );
            } catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Set once by the Shown handler and never cleared, so it stays true after the form is
        /// closed; the catch covers that case.
        /// </summary>
        private bool shown;

        private void SplashForm_Shown(object sender, EventArgs e) {
            shown = true;
        }

        #region Windows Form Designer generated code
        
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
            this.topPanel = new System.Windows.Forms.Panel();
            this.formTopBorderLabel = new System.Windows.Forms.Label();
            this.topBorderLabel = new System.Windows.Forms.Label();
            this.subtitleLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.titleLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.formBottomBorderLabel = new System.Windows.Forms.Label();
            this.formLeftBorderLabel = new System.Windows.Forms.Label();
            this.formRightBorderLabel = new System.Windows.Forms.Label();
            this.topPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.BackColor = System.Drawing.Color.White;
            this.topPanel.Controls.Add(this.formTopBorderLabel);
            this.topPanel.Controls.Add(this.topBorderLabel);
            this.topPanel.Controls.Add(this.subtitleLabel);
            this.topPanel.Controls.Add(this.versionLabel);
            this.topPanel.Controls.Add(this.logoPictureBox);
            this.topPanel.Controls.Add(this.titleLabel);
            resources.ApplyResources(this.topPanel, "topPanel");
            this.topPanel.Name = "topPanel";
            this.topPanel.UseWaitCursor = true;
            // 
            // formTopBorderLabel
            // 
            this.formTopBorderLabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.formTopBorderLabel, "formTopBorderLabel");
            this.formTopBorderLabel.Name = "formTopBorderLabel";
            this.formTopBorderLabel.UseWaitCursor = true;
            // 
            // topBorderLabel
            // 
            this.topBorderLabel.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.topBorderLabel, "topBorderLabel");
            this.topBorderLabel.Name = "topBorderLabel";
            this.topBorderLabel.UseWaitCursor = true;
            // 
            // subtitleLabel
            // 
            resources.ApplyResources(this.subtitleLabel, "subtitleLabel");
            this.subtitleLabel.Name = "subtitleLabel";
            this.subtitleLabel.UseWaitCursor = true;
            // 
            // versionLabel
            // 
            resources.ApplyResources(this.versionLabel, "versionLabel");
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.UseWaitCursor = true;
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Image = global::Unbroken.ValtaLor.Windows.Desktop.Properties.Resources.Logo;
            resources.ApplyResources(this.logoPictureBox, "logoPictureBox");
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.TabStop = false;
            this.logoPictureBox.UseWaitCursor = true;
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.UseWaitCursor = true;
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.UseWaitCursor = true;
            // 
            // formBottomBorderLabel
            // 
            resources.ApplyResources(this.formBottomBorderLabel, "formBottomBorderLabel");
            this.formBottomBorderLabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.formBottomBorderLabel.Name = "formBottomBorderLabel";
            this.formBottomBorderLabel.UseWaitCursor = true;
            // 
            // formLeftBorderLabel
            // 
            resources.ApplyResources(this.formLeftBorderLabel, "formLeftBorderLabel");
            this.formLeftBorderLabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.formLeftBorderLabel.Name = "formLeftBorderLabel";
            this.formLeftBorderLabel.UseWaitCursor = true;
            // 
            // formRightBorderLabel
            // 
            resources.ApplyResources(this.formRightBorderLabel, "formRightBorderLabel");
            this.formRightBorderLabel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.formRightBorderLabel.Name = "formRightBorderLabel";
            this.formRightBorderLabel.UseWaitCursor = true;
            // 
            // SplashForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.formRightBorderLabel);
            this.Controls.Add(this.formLeftBorderLabel);
            this.Controls.Add(this.formBottomBorderLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.topPanel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.UseWaitCursor = true;
            this.Load += new System.EventHandler(this.SplashForm_Load);
            this.Shown += new System.EventHandler(this.SplashForm_Shown);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void SplashForm_Load(object sender, EventArgs e) {
            // X is chosen so the right margin equals the progress bar's left margin. With a client
            // width of 400, progressBar.Left 12 and a label width of 60, X is 328, leaving the
            // right edge 12 pixels in from the form's edge.
            versionLabel.Location = new Point(
                ClientSize.Width - progressBar.Left - versionLabel.Width,
                versionLabel.Top
            );
            
            // Width and Height are the outer size, which matches the client area because
            // FormBorderStyle is None.
            topBorderLabel.Size = formTopBorderLabel.Size = formBottomBorderLabel.Size = new Size(Width, 1);
            formLeftBorderLabel.Size = formRightBorderLabel.Size = new Size(1, Height);

            // Widths of 128 or more get Logo128, 96 to 127 get Logo96, and 80 to 95 get Logo80.
            // Below 80 the designer's Logo image stays; a width of 100, for example, selects
            // Logo96.
            if (logoPictureBox.Width < 128) {
                if (logoPictureBox.Width >= 96) {
                    logoPictureBox.Image = global::Unbroken.ValtaLor.Windows.Desktop.Properties.Resources.Logo96;
                } else if (logoPictureBox.Width >= 80) {
                    logoPictureBox.Image = global::Unbroken.ValtaLor.Windows.Desktop.Properties.Resources.Logo80;
                }
            } else {
                logoPictureBox.Image = global::Unbroken.ValtaLor.Windows.Desktop.Properties.Resources.Logo128;
            }
        }

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.Label formTopBorderLabel;
        private System.Windows.Forms.Label topBorderLabel;
        private System.Windows.Forms.Label subtitleLabel;
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label formBottomBorderLabel;
        private System.Windows.Forms.Label formLeftBorderLabel;
        private System.Windows.Forms.Label formRightBorderLabel;
    }
}
