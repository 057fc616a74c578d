/*
 * Modal picker over a caller-supplied list of volumes, shown under a prompt label; after OK the
 * caller reads SelectedVolume.
 */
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
    public class DlgChooseDrive : DlgBase
    {
        private List<Volume> m_Volumes;
        private ListBox m_List = new ListBox();

        public DlgChooseDrive(string prompt, List<Volume> volumes) : base(320, 230)
        {
            m_Volumes = volumes;
            Text = StringTable.GetString("ADV_TASK_COPY_DRIVE");

            Label label = new Label();
            label.Text = prompt;
            label.SetBounds(10, 10, 300, 20);
            m_List.SetBounds(10, 33, 300, 150);
            // Rows are added in list order, so each row's index is also its index in m_Volumes.
            foreach (Volume volume in volumes)
                m_List.Items.Add(volume.Name + "  " + volume.Label);
            Controls.AddRange(new Control[] { label, m_List });
            Button ok = AddOKCancel();
            // OK starts disabled and is re-enabled whenever a row is selected.
            ok.Enabled = false;
            m_List.SelectedIndexChanged += delegate { ok.Enabled = m_List.SelectedIndex >= 0; };
        }

        public Volume SelectedVolume
        {
            // Returns null when no row is selected.
            get { return m_List.SelectedIndex < 0 ? null : m_Volumes[m_List.SelectedIndex]; }
        }
    }
}
