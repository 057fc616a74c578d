using System;
using System.Windows.Forms;

using Alvovio.Resources;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// Asks how many days a drive may go without a new recovery point before it is at risk (0 = not monitored).
    /// </summary>
    public class DlgStatusDays : DlgBase
    {
        private NumericUpDown m_Days = new NumericUpDown();

        public DlgStatusDays(int days) : base(320, 115)
        {
            Text = StringTable.GetString("ADV_TASK_CUSTOMIZE_STATUS_SETTING");

            Label label = new Label();
            label.Text = StringTable.GetString("DRIVES_STATUS_DAYS_PROMPT");
            label.SetBounds(10, 10, 300, 35);
            m_Days.Maximum = 365;
            m_Days.Value = days;
            m_Days.SetBounds(10, 48, 80, 20);
            Controls.AddRange(new Control[] { label, m_Days });
            AddOKCancel();
        }

        public int Days
        {
            get { return (int) m_Days.Value; }
        }
    }
}
