using System;
using System.Windows.Forms;

using Alvovio.Resources;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// Asks how many days a drive may go without a new recovery point before it is at risk (0 = not monitored).
    /// </summary>
    public class DlgStatusDays : Form
    {
        private NumericUpDown m_Days = new NumericUpDown();

        public DlgStatusDays(int days)
        {
            Text = StringTable.GetString("ADV_TASK_CUSTOMIZE_STATUS_SETTING");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 115);

            Label label = new Label();
            label.Text = StringTable.GetString("DRIVES_STATUS_DAYS_PROMPT");
            label.SetBounds(10, 10, 300, 35);
            m_Days.Maximum = 365;
            m_Days.Value = days;
            m_Days.SetBounds(10, 48, 80, 20);
            Button ok = new Button();
            ok.Text = StringTable.GetString("BTN_OK");
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(150, 82, 75, 23);
            Button cancel = new Button();
            cancel.Text = StringTable.GetString("BTN_CANCEL");
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(235, 82, 75, 23);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { label, m_Days, ok, cancel });
        }

        public int Days
        {
            get { return (int) m_Days.Value; }
        }
    }
}
