using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Desktop.Properties;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms
{
    /// <summary>
    /// Shows the changes of this version (the changelog text shipped in the resources) in a read-only text box.
    /// </summary>
    public class ChangelogForm : Form
    {
        private readonly TextBox changelogTextBox;
        private readonly Button closeButton;

        public ChangelogForm()
        {
            Text = Resources.ProductName + " - " + string.Format(CultureInfo.CurrentCulture, Strings.LabelVersion, Root.Version);
            Icon = Icon.FromHandle(Resources.ChangelogImage.GetHicon());
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(Rendering.GetDpiRatioValue(600), Rendering.GetDpiRatioValue(450));
            MinimizeBox = false;
            ShowInTaskbar = false;

            changelogTextBox = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Dock = DockStyle.Fill,
                Text = (Resources.Changelog ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n"),
            };
            closeButton = new Button
            {
                Text = Strings.LabelCloseBare,
                DialogResult = DialogResult.OK,
                Dock = DockStyle.Bottom,
                Height = Rendering.GetDpiRatioValue(30),
            };

            Controls.Add(changelogTextBox);
            Controls.Add(closeButton);
            AcceptButton = CancelButton = closeButton;
        }
    }
}
