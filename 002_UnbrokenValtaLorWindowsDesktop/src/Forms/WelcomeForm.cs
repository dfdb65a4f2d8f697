using System;
using System.Drawing;
using System.Windows.Forms;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.FormsControls;
using Unbroken.ValtaLor.Windows.Desktop.Properties;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.Forms
{
    /// <summary>
    /// The welcome window, laid over the main window (its size and place in screen pixels): the logo, the welcome
    /// text and a close button, in the program's colours unless the settings ask for the default Windows styles.
    /// </summary>
    public class WelcomeForm : Form
    {
        private readonly PictureBox logoPictureBox;
        private readonly Label welcomeLabel;
        private readonly CustomButton closeButton;

        public WelcomeForm(DataManager dataManager, int width, int height, int top, int left)
        {
            Text = Resources.ProductName;
            Icon = Icon.FromHandle(Resources.Logo.GetHicon());
            StartPosition = FormStartPosition.Manual;
            Bounds = new Rectangle(left, top, width, height);
            MinimizeBox = false;
            ShowInTaskbar = false;

            logoPictureBox = new PictureBox
            {
                Image = Resources.Logo128,
                SizeMode = PictureBoxSizeMode.Zoom,
                Dock = DockStyle.Top,
                Height = Rendering.GetDpiRatioValue(160),
            };
            welcomeLabel = new Label
            {
                Text = Resources.Welcome,
                TextAlign = ContentAlignment.TopCenter,
                Dock = DockStyle.Fill,
                Font = new Font(Font.FontFamily, 14f),
            };
            closeButton = new CustomButton
            {
                Text = Strings.LabelCloseBare,
                DialogResult = DialogResult.Cancel,
                Size = new Size(Rendering.GetDpiRatioValue(100), Rendering.GetDpiRatioValue(30)),
            };
            closeButton.Click += (sender, e) => Close();
            var buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = Rendering.GetDpiRatioValue(50) };
            buttonPanel.Controls.Add(closeButton);
            buttonPanel.Resize += (sender, e) => closeButton.Location = new Point((buttonPanel.Width - closeButton.Width) / 2, (buttonPanel.Height - closeButton.Height) / 2);

            Controls.Add(welcomeLabel);
            Controls.Add(buttonPanel);
            Controls.Add(logoPictureBox);
            CancelButton = closeButton;

            if (dataManager != null && !dataManager.Settings.UseDefaultWindowsStyles)
            {
                BackColor = dataManager.Settings.DarkBackgroundColor;
                ForeColor = dataManager.Settings.ForegroundColor;
            }
        }
    }
}
