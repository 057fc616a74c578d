using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.UI.Forms;
using Alvovio.VPro.Agent;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// The backup job dialog: a new job or the settings of one; OK saves it through the agent.
    /// </summary>
    public class DlgBackupJob : DlgBase
    {
        private Protector m_Protector;
        private BackupJob m_Job;
        private List<string> m_VolumeIds = new List<string>();
        private int m_Top = 12;

        private TextBox m_Name = new TextBox();
        private CheckedListBox m_Drives = new CheckedListBox();
        private TextBox m_Destination = new TextBox();
        private CheckedListBox m_Days = new CheckedListBox();
        private DateTimePicker m_Time = new DateTimePicker();
        private TextBox m_Offsite = new TextBox();

        public DlgBackupJob(Protector protector, BackupJob job, IEnumerable<string> checkedVolumeIds) : base(400, 350)
        {
            m_Protector = protector;
            m_Job = job;
            Text = StringTable.GetString("JOBDLG_TITLE");

            AddRow("JOBDLG_NAME", m_Name, 260, 20);
            AddRow("JOBDLG_DRIVES", m_Drives, 260, 80);
            Button browse = new Button();
            browse.Text = StringTable.GetString("JOBDLG_BROWSE");
            browse.SetBounds(305, m_Top - 2, 83, 24);
            browse.Click += new EventHandler(OnBrowse);
            Controls.Add(browse);
            AddRow("JOBDLG_DESTINATION", m_Destination, 175, 20);
            AddRow("JOBDLG_DAYS", m_Days, 260, 70);
            AddRow("JOBDLG_TIME", m_Time, 100, 20);
            AddRow("JOBDLG_OFFSITE", m_Offsite, 260, 20);

            m_Drives.CheckOnClick = true;
            List<string> checkedIds = new List<string>(checkedVolumeIds);
            foreach (Volume volume in protector.Volumes)
            {
                bool isChecked = checkedIds.Contains(volume.Id);
                if (!volume.Present && !isChecked)
                    continue;
                m_VolumeIds.Add(volume.Id);
                m_Drives.Items.Add(string.IsNullOrEmpty(volume.Label) ? volume.Name : volume.Name + " (" + volume.Label + ")", isChecked);
            }
            m_Days.CheckOnClick = true;
            m_Days.MultiColumn = true;
            m_Days.ColumnWidth = 86;
            for (DayOfWeek day = DayOfWeek.Sunday; day <= DayOfWeek.Saturday; day++)
                m_Days.Items.Add(DateTimeFormatInfo.CurrentInfo.GetDayName(day), job != null && job.ScheduleDays.Contains(day));
            m_Time.Format = DateTimePickerFormat.Time;
            m_Time.ShowUpDown = true;
            m_Time.Value = DateTime.Today.AddMinutes(job == null ? 0 : job.ScheduleMinutes);
            if (job != null)
            {
                m_Name.Text = job.Name;
                m_Destination.Text = job.Destination;
                m_Offsite.Text = job.OffsiteFolder;
            }

            // OK closes the dialog only once OnOK has saved the job.
            Button ok = AddOKCancel();
            ok.DialogResult = DialogResult.None;
            ok.Click += new EventHandler(OnOK);
        }

        // Places a label and its control on the next row.
        private void AddRow(string labelKey, Control control, int width, int height)
        {
            Label label = new Label();
            label.Text = StringTable.GetString(labelKey);
            label.SetBounds(12, m_Top + 3, 115, 20);
            control.SetBounds(128, m_Top, width, height);
            Controls.Add(label);
            Controls.Add(control);
            m_Top += height + 10;
        }

        private void OnBrowse(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = m_Destination.Text;
            if (dlg.ShowDialog(this) == DialogResult.OK)
                m_Destination.Text = dlg.SelectedPath;
        }

        private void OnOK(object sender, EventArgs e)
        {
            string error = m_Name.Text.Trim() == "" ? "JOBDLG_NEED_NAME" : m_Drives.CheckedIndices.Count == 0 ? "JOBDLG_NEED_DRIVE"
                : m_Destination.Text.Trim() == "" ? "JOBDLG_NEED_DESTINATION" : null;
            if (error != null)
            {
                AlertDialog.Show(this, StringTable.GetString(error), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            BackupJob job = new BackupJob();
            job.Name = m_Name.Text.Trim();
            foreach (int index in m_Drives.CheckedIndices)
                job.VolumeIds.Add(m_VolumeIds[index]);
            job.Destination = m_Destination.Text.Trim();
            foreach (int index in m_Days.CheckedIndices)
                job.ScheduleDays.Add((DayOfWeek)index);
            job.ScheduleMinutes = m_Time.Value.Hour * 60 + m_Time.Value.Minute;
            job.OffsiteFolder = m_Offsite.Text.Trim() == "" ? null : m_Offsite.Text.Trim();
            try
            {
                if (m_Job == null)
                {
                    m_Protector.AddJob(job);
                }
                else
                {
                    job.Id = m_Job.Id;
                    job.Enabled = m_Job.Enabled;
                    m_Protector.UpdateJob(job);
                }
            }
            catch (Exception ex)
            {
                AlertDialog.ShowError(Text, ex.Message, ex);
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
