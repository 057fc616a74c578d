using System;
using System.Windows.Forms;

using Alvovio.Resources;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// A fixed-size dialog of the console, with OK and Cancel at its bottom right.
    /// </summary>
    public class DlgBase : Form
    {
        public DlgBase(int width, int height)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(width, height);
        }

        /// <summary>
        /// Adds OK (closing with OK) and Cancel after the dialog's own controls; returns OK.
        /// </summary>
        protected Button AddOKCancel()
        {
            Button ok = new Button();
            ok.Text = StringTable.GetString("BTN_OK");
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(ClientSize.Width - 176, ClientSize.Height - 34, 80, 24);
            Button cancel = new Button();
            cancel.Text = StringTable.GetString("BTN_CANCEL");
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(ClientSize.Width - 92, ClientSize.Height - 34, 80, 24);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            return ok;
        }
    }
}
