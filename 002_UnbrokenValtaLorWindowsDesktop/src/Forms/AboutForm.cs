using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Desktop.Properties;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms
{
    /// <summary>
    /// The About window: logo, program name and version, and the licence state (licensed to whom, or the free
    /// version with a link to learn about Premium).
    /// </summary>
    public class AboutForm : Form
    {
        public const string PremiumUrl = "https://www.premium-site.example/premium";

        private readonly LinkLabel premiumLinkLabel;

        public AboutForm()
        {
            Text = Resources.ProductName;
            Icon = Icon.FromHandle(Resources.About.GetHicon());
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(Rendering.GetDpiRatioValue(360), Rendering.GetDpiRatioValue(280));

            var logoPictureBox = new PictureBox
            {
                Image = Resources.Logo128,
                SizeMode = PictureBoxSizeMode.Zoom,
                Dock = DockStyle.Top,
                Height = Rendering.GetDpiRatioValue(140),
            };
            var versionLabel = new Label
            {
                Text = Resources.ProductName + "\r\n" + string.Format(CultureInfo.CurrentCulture, Strings.LabelVersion, Root.Version),
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Top,
                Height = Rendering.GetDpiRatioValue(50),
            };
            premiumLinkLabel = new LinkLabel
            {
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill,
            };
            premiumLinkLabel.LinkClicked += (sender, e) => Root.OpenWebLink(e.Link?.LinkData?.ToString());
            var closeButton = new Button
            {
                Text = Strings.LabelCloseBare,
                DialogResult = DialogResult.OK,
                Dock = DockStyle.Bottom,
                Height = Rendering.GetDpiRatioValue(30),
            };

            Controls.Add(premiumLinkLabel);
            Controls.Add(closeButton);
            Controls.Add(versionLabel);
            Controls.Add(logoPictureBox);
            AcceptButton = CancelButton = closeButton;

            InitPremiumLinkLabel(premiumLinkLabel);
        }

        /// <summary>
        /// Writes the licence state into the label: "Licensed to ..." for a valid licence file, otherwise the free
        /// version with a link (its LinkData the Premium web page) to learn about Premium.
        /// </summary>
        public static void InitPremiumLinkLabel(LinkLabel label)
        {
            label.Links.Clear();
            var graphing = Root.Graphing;
            if (graphing != null && graphing.Graphed)
            {
                label.Text = string.Format(CultureInfo.CurrentCulture, Strings.LabelLicensedTo, graphing.Description);
                return;
            }

            var free = Strings.LabelFreeVersion + " - ";
            label.Text = free + Strings.LabelPremiumLink;
            label.Links.Add(free.Length, Strings.LabelPremiumLink.Length, PremiumUrl);
        }
    }
}
