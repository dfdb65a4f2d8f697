using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Unbroken.ValtaLor.Windows.Desktop.Properties;

using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms {
    /// <summary>The About window: the program's version and its licence state (the licensee, or the link to Premium).</summary>
    public class AboutForm : Form {
        private const string PremiumUrl = "https://www.gamelauncher.example/premium";

        private readonly LinkLabel premiumLinkLabel;

        public AboutForm() {
            Text = "ValtaLor";
            Icon = Icon.FromHandle(Resources.About.GetHicon());
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
            layout.Controls.Add(new Label {
                AutoSize = true,
                Text = "ValtaLor " + string.Format(CultureInfo.CurrentCulture, Strings.LabelVersion, Root.Version)
            });

            premiumLinkLabel = new LinkLabel { AutoSize = true, Margin = new Padding(3, 9, 3, 9) };
            premiumLinkLabel.LinkClicked += PremiumLinkLabel_LinkClicked;
            InitPremiumLinkLabel(premiumLinkLabel);
            layout.Controls.Add(premiumLinkLabel);

            var okButton = new Button { Text = Strings.LabelOk, DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
            layout.Controls.Add(okButton);
            AcceptButton = okButton;
            CancelButton = okButton;

            Controls.Add(layout);
        }

        /// <summary>
        /// Shows the licence state in the label: "Licensed to ..." when a valid licence is registered, else the link that
        /// leads to Premium (its LinkData is the address the label's click handler opens).
        /// </summary>
        public static void InitPremiumLinkLabel(LinkLabel label) {
            label.Links.Clear();

            if (Root.Graphing != null && Root.Graphing.Graphed) {
                label.Text = string.Format(CultureInfo.CurrentCulture, Strings.LabelLicensedTo, Root.Graphing.Description);
                return;
            }

            label.Text = Strings.LabelFreeVersion + " - " + Strings.LabelPremiumLink;
            label.Links.Add(Strings.LabelFreeVersion.Length + 3, Strings.LabelPremiumLink.Length, PremiumUrl);
        }

        private void PremiumLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            string url = e.Link?.LinkData?.ToString();
            if (!string.IsNullOrEmpty(url)) {
                Root.OpenWebLink(url);
            }
        }
    }
}
