/*
 * Lists one drive's recovery points as checkable rows and, when OK is clicked, asks the protector
 * to delete each checked point by its Id. Each row keeps its RecoveryPoint in Tag, which is how
 * the click handler maps checked rows back to points.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.UI.Forms;
using Alvovio.VPro.Agent;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// A drive's recovery points with check boxes; OK deletes the checked ones through the agent.
    /// </summary>
    public class DlgManageStorage : DlgBase
    {
        private Protector m_Protector;
        private ListView m_List = new ListView();

        public DlgManageStorage(Protector protector, string volumeId) : base(520, 300)
        {
            m_Protector = protector;
            Volume volume = protector.FindVolume(volumeId);
            // When the protector does not find the volume, the title uses the raw volume id
            // instead.
            Text = StringTable.Format("DRIVES_STORAGE_TITLE", volume == null ? volumeId : volume.Name);

            Label label = new Label();
            label.Text = StringTable.GetString("DRIVES_STORAGE_PROMPT");
            label.SetBounds(10, 10, 500, 20);
            m_List.View = View.Details;
            m_List.CheckBoxes = true;
            m_List.FullRowSelect = true;
            m_List.SetBounds(10, 33, 500, 220);
            m_List.Columns.Add(StringTable.GetString("DRIVES_STORAGE_COL_TIME"), 120);
            m_List.Columns.Add(StringTable.GetString("DRIVES_STORAGE_COL_DESCRIPTION"), 150);
            m_List.Columns.Add(StringTable.GetString("DRIVES_STORAGE_COL_FILE"), 225);
            foreach (RecoveryPoint point in protector.GetRecoveryPoints(volumeId))
            {
                ListViewItem item = new ListViewItem(new string[] { point.Time.ToString("g"), point.Description, point.FilePath });
                item.Tag = point;
                m_List.Items.Add(item);
            }
            Controls.AddRange(new Control[] { label, m_List });
            // AddOKCancel returns the OK button, so the deletes run on the same click that closes
            // the dialog with OK.
            AddOKCancel().Click += new EventHandler(OnOK);
        }

        private void OnOK(object sender, EventArgs e)
        {
            List<RecoveryPoint> points = new List<RecoveryPoint>();
            // Checked rows are collected first, then deleted.
            foreach (ListViewItem item in m_List.CheckedItems)
                points.Add((RecoveryPoint) item.Tag);
            // One try spans the whole loop, so the first failing delete stops the rest. Points
            // deleted before it stay deleted, and the error text is shown under the dialog's
            // title.
            try
            {
                foreach (RecoveryPoint point in points)
                    m_Protector.DeleteRecoveryPoint(point.Id);
            }
            catch (Exception ex)
            {
                AlertDialog.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
