using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.UI.Forms;
using Alvovio.VPro.Agent;
using Alvovio.VPro.VProUI;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// The Drives tab: this computer's drives with their protection status, and the drive tasks.
    /// </summary>
    public class AdvPageDrives : AdvPageBase
    {
        private const int TASK_SAVE_FILE = 7;
        private const int TASK_FORGET_DRIVE = 8;

        private ListView m_List;
        private bool m_ShowHiddenDrives = false;

        public AdvPageDrives(PageAdvanced pageAdvanced, VProConnection vProConn) : base(pageAdvanced, vProConn)
        {
            Title = StringTable.GetString("ADV_DRIVES_TITLE");
            m_List = CreateList("DRIVES_COL_DRIVE", "DRIVES_COL_LABEL", "DRIVES_COL_SIZE",
                "DRIVES_COL_STATUS", "DRIVES_COL_JOBS", "DRIVES_COL_LAST_POINT");
            m_List.Columns[5].Width = 140;
            m_List.SelectedIndexChanged += delegate { UpdateTasks(); };
            RefreshPage();
        }

        public void UpdateVisibleDrives(bool showHiddenDrives)
        {
            m_ShowHiddenDrives = showHiddenDrives;
            RefreshPage();
        }

        private Volume SelectedVolume
        {
            get { return m_List.SelectedItems.Count == 0 ? null : (Volume) m_List.SelectedItems[0].Tag; }
        }

        private Protector Agent
        {
            get { return m_Connection.Protector; }
        }

        protected override void RefreshPage()
        {
            string selectedId = SelectedVolume == null ? null : SelectedVolume.Id;
            m_List.BeginUpdate();
            m_List.Items.Clear();
            if (m_Connection != null)
            {
                foreach (Volume volume in Agent.Volumes)
                {
                    if (volume.Hidden && !m_ShowHiddenDrives)
                        continue;
                    List<string> jobs = new List<string>();
                    foreach (BackupJob job in Agent.Jobs)
                    {
                        if (job.VolumeIds.Contains(volume.Id))
                            jobs.Add(job.Name);
                    }
                    List<RecoveryPoint> points = Agent.GetRecoveryPoints(volume.Id);
                    ListViewItem item = new ListViewItem(new string[] {
                        volume.Name, volume.Label, StringTable.Format("DRIVES_SIZE_GB", volume.Size / 1073741824.0),
                        GetStatus(volume, jobs.Count > 0, points), string.Join(", ", jobs.ToArray()),
                        points.Count == 0 ? "" : points[0].Time.ToString("g") });
                    item.Tag = volume;
                    m_List.Items.Add(item);
                    item.Selected = volume.Id == selectedId;
                }
            }
            m_List.EndUpdate();
            UpdateTasks();
        }

        // points is newest first.
        private static string GetStatus(Volume volume, bool protectedByJob, List<RecoveryPoint> points)
        {
            if (!protectedByJob)
                return StringTable.GetString("DRIVES_STATUS_NOT_PROTECTED");
            if (volume.StatusDays == 0)
                return StringTable.GetString("DRIVES_STATUS_NOT_MONITORED");
            if (points.Count > 0 && points[0].Time >= DateTime.Now.AddDays(-volume.StatusDays))
                return StringTable.GetString("DRIVES_STATUS_BACKED_UP");
            return StringTable.GetString("DRIVES_STATUS_AT_RISK");
        }

        // Every handler but Save File needs a drive, so its item is enabled only with one selected.
        // PageAdvanced assigns TaskGroup after the constructor has run.
        private void UpdateTasks()
        {
            if (TaskGroup == null)
                return;
            Volume volume = SelectedVolume;
            for (int i = 0; i < TASK_FORGET_DRIVE; i++)
            {
                if (i != TASK_SAVE_FILE)
                    TaskGroup.GetItem(i).Enabled = volume != null;
            }
            TaskGroup.GetItem(TASK_FORGET_DRIVE).Visible = volume != null && !volume.Present;
        }

        public void OnAddProtection(object sender, EventArgs e)
        {
            Volume volume = SelectedVolume;
            using (DlgBackupJob dlg = new DlgBackupJob(Agent, null, new string[] { volume.Id }))
                dlg.ShowDialog(this);
        }

        public void OnOneTimeBackup(object sender, EventArgs e)
        {
            Volume volume = SelectedVolume;
            string folder = ChooseFolder(StringTable.Format("DRIVES_CHOOSE_BACKUP_FOLDER", volume.Name));
            if (folder != null)
                CallAgent(delegate { Agent.BackupVolume(volume.Id, folder); });
        }

        public void OnRemoveProtection(object sender, EventArgs e)
        {
            Volume volume = SelectedVolume;
            if (Confirm(StringTable.Format("DRIVES_CONFIRM_REMOVE_PROTECTION", volume.Name)))
                CallAgent(delegate { Agent.RemoveProtection(volume.Id); });
        }

        public void OnCopyDrive(object sender, EventArgs e)
        {
            Volume volume = SelectedVolume;
            List<Volume> targets = new List<Volume>();
            foreach (Volume other in Agent.Volumes)
            {
                if (other.Present && other.Id != volume.Id)
                    targets.Add(other);
            }
            Volume target;
            using (DlgChooseDrive dlg = new DlgChooseDrive(StringTable.Format("DRIVES_COPY_TO", volume.Name), targets))
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                target = dlg.SelectedVolume;
            }
            if (Confirm(StringTable.Format("DRIVES_CONFIRM_COPY", volume.Name, target.Name)))
                CallAgent(delegate { Agent.CopyDrive(volume.Id, target.Id); });
        }

        public void OnRecoverDrive(object sender, EventArgs e)
        {
            Volume volume = SelectedVolume;
            List<RecoveryPoint> points = Agent.GetRecoveryPoints(volume.Id);
            if (points.Count == 0)
            {
                AlertDialog.Show(this, StringTable.Format("DRIVES_NO_RECOVERY_POINT", volume.Name), Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            RecoveryPoint point = points[0];
            if (Confirm(StringTable.Format("DRIVES_CONFIRM_RECOVER", volume.Name, point.Time.ToString("g"))))
                CallAgent(delegate { Agent.RecoverDrive(point.Id); });
        }

        public void OnCustomizeStatusSetting(object sender, EventArgs e)
        {
            Volume volume = SelectedVolume;
            using (DlgStatusDays dlg = new DlgStatusDays(volume.StatusDays))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    CallAgent(delegate { Agent.SetStatusDays(volume.Id, dlg.Days); });
            }
        }

        public void OnManageStorage(object sender, EventArgs e)
        {
            Volume volume = SelectedVolume;
            using (DlgManageStorage dlg = new DlgManageStorage(Agent, volume.Id))
                dlg.ShowDialog(this);
        }

        public void OnSaveFile(object sender, EventArgs e)
        {
            SaveListToFile(m_List);
        }

        public void OnForget(object sender, EventArgs e)
        {
            Volume volume = SelectedVolume;
            if (Confirm(StringTable.Format("DRIVES_CONFIRM_FORGET", volume.Name)))
                CallAgent(delegate { Agent.ForgetVolume(volume.Id); });
        }
    }
}
