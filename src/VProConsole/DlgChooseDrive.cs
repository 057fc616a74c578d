using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.VPro.Agent;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// Lets the user pick one of the given drives; OK is enabled once one is selected.
    /// </summary>
    public class DlgChooseDrive : Form
    {
        private List<Volume> m_Volumes;
        private ListBox m_List = new ListBox();

        public DlgChooseDrive(string prompt, List<Volume> volumes)
        {
            m_Volumes = volumes;
            Text = StringTable.GetString("ADV_TASK_COPY_DRIVE");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 230);

            Label label = new Label();
            label.Text = prompt;
            label.SetBounds(10, 10, 300, 20);
            m_List.SetBounds(10, 33, 300, 150);
            foreach (Volume volume in volumes)
                m_List.Items.Add(volume.Name + "  " + volume.Label);
            Button ok = new Button();
            ok.Text = StringTable.GetString("BTN_OK");
            ok.DialogResult = DialogResult.OK;
            ok.Enabled = false;
            ok.SetBounds(150, 197, 75, 23);
            Button cancel = new Button();
            cancel.Text = StringTable.GetString("BTN_CANCEL");
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(235, 197, 75, 23);
            m_List.SelectedIndexChanged += delegate { ok.Enabled = m_List.SelectedIndex >= 0; };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { label, m_List, ok, cancel });
        }

        public Volume SelectedVolume
        {
            get { return m_List.SelectedIndex < 0 ? null : m_Volumes[m_List.SelectedIndex]; }
        }
    }
}
