using System.Drawing;
using System.Windows.Forms;

using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Properties;

using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms {
    /// <summary>
    /// The welcome window, laid over the main window (its size and screen position are given): a short word on how to get
    /// started.
    /// </summary>
    public class WelcomeForm : Form {
        public WelcomeForm(DataManager dataManager, int width, int height, int top, int left) {
            Text = "ValtaLor";
            Icon = Icon.FromHandle(Resources.Logo.GetHicon());
            StartPosition = FormStartPosition.Manual;
            Bounds = new Rectangle(left, top, width, height);
            MinimizeBox = false;
            ShowInTaskbar = false;

            var closeButton = new Button { Text = Strings.LabelOk, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            closeButton.Click += (sender, e) => Close();
            var welcome = new Label {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font(Font.FontFamily, Font.Size * 1.5f),
                Text = Resources.Welcome
            };

            Controls.Add(welcome);
            Controls.Add(closeButton);
            AcceptButton = closeButton;
            CancelButton = closeButton;
        }
    }
}
