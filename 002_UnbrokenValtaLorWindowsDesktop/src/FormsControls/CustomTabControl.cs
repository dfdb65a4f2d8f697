/*
 * Extends TabControl so the tab strip can be hidden and each page can get a title bar. Changing
 * ShowTabs or ShowTitles recreates the handle so the change takes effect. WndProc answers one
 * message itself while tabs are hidden. The first time a page is selected with titles on, the page
 * is marked through its Tag, its controls are moved down, and a docked label with the page text is
 * added. OnVisibleChanged repeats this so the page already selected when the control appears also
 * gets its title.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop.FormsControls
{
    public class CustomTabControl : TabControl
    {
        private bool _showTabs = false;
        private bool _showTitles = false;

        [DefaultValue(true)]
        public bool ShowTabs
        {
            // The handle is recreated only when the value actually changes.
            set
            {
                if (_showTabs == value)
                    return;

                _showTabs = value;
                RecreateHandle();
            }
        }

        [DefaultValue(true)]
        public bool ShowTitles
        {
            get
            {
                return _showTitles;
            }
            set
            {
                if (_showTitles == value)
                    return;

                _showTitles = value;
                RecreateHandle();
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Skipped in design mode so the designer still shows the tabs.
            if (((m.Msg == 0x1328) && !_showTabs) && !IsInDesignMode(this))
            {
                m.Result = new IntPtr(1); // Hide the tabs!
                return;
            }

            base.WndProc(ref m);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            if (!ShowTitles || SelectedIndex < 0)
                return;

            TabPage page = TabPages[SelectedIndex];

            // The "title" tag marks a page that has already been processed, so its controls are
            // not moved twice.
            if ((string)page.Tag == "title")
                return;

            page.Tag = "title";
            SuspendLayout();

            // Each control moves down by the same scaled 30 units as the label's height, so
            // nothing ends up under the title bar.
            foreach (Control control in page.Controls)
                control.Top += Rendering.GetDpiRatioValue(30);

            Label titleLabel = new Label();

            titleLabel.Text = page.Text;
            titleLabel.BackColor = SystemColors.ControlDarkDark;
            titleLabel.ForeColor = SystemColors.Window;
            titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            titleLabel.Dock = DockStyle.Top;
            titleLabel.Height = Rendering.GetDpiRatioValue(30);
            titleLabel.Tag = "title";
            page.Controls.Add(titleLabel);
            page.Padding = new Padding(Rendering.GetDpiRatioValue(3));

            ResumeLayout();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Runs the title step for the current page, which may have been selected before the
            // control became visible.
            OnSelectedIndexChanged(e);
        }

        internal static bool IsInDesignMode(object component)
        {
            // With no site the result is false, so at run time this is always false.
            return ((Component)component).Site?.DesignMode == true;
        }
    }
}
