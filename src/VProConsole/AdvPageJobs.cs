using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.UI.Forms;
using Alvovio.VPro.Agent;
using Alvovio.VPro.VProUI;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// The Backup Jobs tab: the agent's backup jobs and the tasks on the selected one.
    /// </summary>
    public class AdvPageJobs : AdvPageBase
    {
        // Task indices of the items that need a selected job (all but Define New Backup and Save File).
        private static readonly int[] JOB_TASKS = { 0, 1, 2, 3, 4, 6, 7 };

        private ListView m_List;

        public AdvPageJobs(PageAdvanced pageAdvanced, VProConnection vProConn) : base(pageAdvanced, vProConn)
        {
            Title = StringTable.GetString("JOBS_TITLE");
            m_List = CreateList("JOBS_COL_NAME", "JOBS_COL_DRIVES", "JOBS_COL_SCHEDULE",
                "JOBS_COL_DESTINATION", "JOBS_COL_OFFSITE", "JOBS_COL_ENABLED", "JOBS_COL_LAST_POINT");
            m_List.Columns[2].Width = 150;
            m_List.SelectedIndexChanged += delegate { UpdateTaskItems(); };
            RefreshPage();
        }

        // The schedule as the list shows it, e.g. "Mon, Wed, Fri at 22:00".
        private static string ScheduleText(BackupJob job)
        {
            if (job.ScheduleDays.Count == 0)
                return StringTable.GetString("JOBS_NOT_SCHEDULED");
            return StringTable.Format("JOBS_SCHEDULE",
                string.Join(", ", job.ScheduleDays.OrderBy(d => d).Select(d => DateTimeFormatInfo.CurrentInfo.GetAbbreviatedDayName(d))),
                string.Format("{0:00}:{1:00}", job.ScheduleMinutes / 60, job.ScheduleMinutes % 60));
        }

        private BackupJob SelectedJob
        {
            get { return m_List.SelectedItems.Count == 0 ? null : (BackupJob)m_List.SelectedItems[0].Tag; }
        }

        protected override void RefreshPage()
        {
            string selectedId = SelectedJob == null ? null : SelectedJob.Id;
            m_List.Items.Clear();
            if (m_Connection != null)
            {
                Protector protector = m_Connection.Protector;
                foreach (BackupJob job in protector.Jobs)
                {
                    string drives = string.Join(", ", from id in job.VolumeIds
                        let volume = protector.FindVolume(id) select volume == null ? id : volume.Name);
                    DateTime[] times = protector.RecoveryPoints.Where(p => p.JobId == job.Id).Select(p => p.Time).ToArray();
                    ListViewItem item = new ListViewItem(new string[] { job.Name, drives, ScheduleText(job), job.Destination,
                        job.OffsiteFolder, StringTable.GetString(job.Enabled ? "JOBS_YES" : "JOBS_NO"),
                        times.Length == 0 ? StringTable.GetString("JOBS_NO_POINT") : times.Max().ToString("g") });
                    item.Tag = job;
                    m_List.Items.Add(item);
                    item.Selected = job.Id == selectedId;
                }
            }
            UpdateTaskItems();
        }

        private void UpdateTaskItems()
        {
            // TaskGroup is null while the constructor runs.
            if (TaskGroup == null)
                return;
            foreach (int index in JOB_TASKS)
                TaskGroup.GetItem(index).Enabled = SelectedJob != null;
        }

        private void EditSelectedJob()
        {
            BackupJob job = SelectedJob;
            if (job == null)
                return;
            using (DlgBackupJob dlg = new DlgBackupJob(m_Connection.Protector, job, job.VolumeIds))
                dlg.ShowDialog(this);
        }

        public void m_BackupNowContextMenuItem_Click(object sender, EventArgs e)
        {
            BackupJob job = SelectedJob;
            if (job != null)
                CallAgent(delegate { m_Connection.Protector.RunJob(job.Id, "", Compression.Standard); });
        }

        public void miBackUpWithOptions_Click(object sender, EventArgs e)
        {
            BackupJob job = SelectedJob;
            if (job == null)
                return;
            using (DlgBackupOptions dlg = new DlgBackupOptions())
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    CallAgent(delegate { m_Connection.Protector.RunJob(job.Id, dlg.Description, dlg.Compression); });
            }
        }

        public void m_ChangeScheduleMenuItem_Click(object sender, EventArgs e)
        {
            EditSelectedJob();
        }

        public void m_EditJobMenuItem_Click(object sender, EventArgs e)
        {
            EditSelectedJob();
        }

        public void m_EditOffsiteMenuItem_Click(object sender, EventArgs e)
        {
            EditSelectedJob();
        }

        public void m_CreateJobMenuItem_Click(object sender, EventArgs e)
        {
            using (DlgBackupJob dlg = new DlgBackupJob(m_Connection.Protector, null, new string[0]))
                dlg.ShowDialog(this);
        }

        public void m_DeleteJobMenuItem_Click(object sender, EventArgs e)
        {
            BackupJob job = SelectedJob;
            if (job != null && Confirm(StringTable.Format("JOBS_CONFIRM_DELETE", job.Name)))
                CallAgent(delegate { m_Connection.Protector.DeleteJob(job.Id); });
        }

        public void m_DisableContextMenuItem_Click(object sender, EventArgs e)
        {
            BackupJob job = SelectedJob;
            if (job != null)
                CallAgent(delegate { m_Connection.Protector.SetJobEnabled(job.Id, !job.Enabled); });
        }

        public void OnSaveFile(object sender, EventArgs e)
        {
            SaveListToFile(m_List);
        }
    }
}
