// Small working replacement for outside code (the maker's UI library): alerts are plain message boxes.
using System;
using System.Windows.Forms;

namespace Alvovio.UI.Forms
{
    public static class AlertDialog
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult ShowError(string caption, string message, Exception ex)
        {
            return MessageBox.Show(message + Environment.NewLine + ex, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
