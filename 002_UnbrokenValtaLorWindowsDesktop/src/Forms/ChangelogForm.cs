using System.Drawing;
using System.Windows.Forms;

using Unbroken.ValtaLor.Windows.Desktop.Properties;

using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms {
    /// <summary>Shows the changes of this version (the program's Changelog resource).</summary>
    public class ChangelogForm : Form {
        public ChangelogForm() {
            Text = "ValtaLor " + Root.Version;
            Icon = Icon.FromHandle(Resources.ChangelogImage.GetHicon());
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(Rendering.GetDpiRatioValue(640), Rendering.GetDpiRatioValue(480));
            MinimizeBox = false;

            var okButton = new Button { Text = Strings.LabelOk, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var changes = new TextBox {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Dock = DockStyle.Fill,
                Text = (Resources.Changelog ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n")
            };

            Controls.Add(changes);
            Controls.Add(okButton);
            AcceptButton = okButton;
            CancelButton = okButton;
        }
    }
}
