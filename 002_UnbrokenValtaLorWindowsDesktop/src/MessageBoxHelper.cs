using System.Windows.Forms;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    /// <summary>
    /// Messages and prompts for the WinForms forms.
    /// </summary>
    public static class MessageBoxHelper
    {
        private const string Caption = "ValtaLor";

        public static void ShowError(IWin32Window owner, string text)
        {
            MessageBox.Show(owner, text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInfo(IWin32Window owner, string text)
        {
            MessageBox.Show(owner, text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult PromptYesNo(IWin32Window owner, string text, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return MessageBox.Show(owner, text, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, defaultButton);
        }
    }
}
