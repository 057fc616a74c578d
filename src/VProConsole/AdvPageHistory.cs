using System;
using System.Diagnostics;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.UI.Controls;
using Alvovio.UI.Forms;
using Alvovio.VPro.Agent;
using Alvovio.VPro.VProUI;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// Backup History tab: a timeline with a row per drive and an item per recovery point.
    /// </summary>
    public class AdvPageHistory : AdvPageBase
    {
        public int TASK_RECOVER_DRIVE = 0;
        public int TASK_RECOVER_FILES = 1;
        public int TASK_EXPLORE = 2;
        public int TASK_ARCHIVE = 3;
        public int TASK_CONVERT_VIRTUAL_DISK;
        public int TASK_MANAGE_STORAGE;
        public int TASK_HISTORY_FILE_SAVE;

        private TimeLine m_TimeLine;
        private RecoveryPoint m_Selected;
        private bool m_Refreshing;
        private bool m_RefreshAgain;

        public AdvPageHistory(PageAdvanced pageAdvanced, VProConnection vProConn) : base(pageAdvanced, vProConn)
        {
            Title = StringTable.GetString("HISTORY_TITLE");

            // Without the virtual-disk feature the convert item is left out and the later
            // indices close up.
            int task = TASK_ARCHIVE + 1;
            TASK_CONVERT_VIRTUAL_DISK = vProConn.Protector.VirtualDiskEnabled ? task++ : -1;
            TASK_MANAGE_STORAGE = task++;
            TASK_HISTORY_FILE_SAVE = task;

            m_TimeLine = new TimeLine();
            m_TimeLine.Dock = DockStyle.Fill;
            m_TimeLine.SelectRows = true;
            m_TimeLine.HeaderText = StringTable.GetString("HISTORY_HEADER");
            m_TimeLine.CategoryImageList = new ImageList();
            m_TimeLine.CategoryImageList.Images.Add(ImageService.GetImage(ImageService.Image16.VolumeLocalActiveProtection16));
            m_TimeLine.CategoryImageList.Images.Add(ImageService.GetImage(ImageService.Image16.VolumeLocalActiveProtectionOff16));
            m_TimeLine.ItemImageList = new ImageList();
            m_TimeLine.ItemImageList.Images.Add(ImageService.GetImage(ImageService.Image16.FileVolume16));
            m_TimeLine.TimeLineClicked += OnTimeLineClicked;
            m_TimeLine.SelectedIndexChanged += OnSelectedIndexChanged;
            m_TimeLine.StartDateChanged += OnStartDateChanged;
            m_TimeLine.StartDate = DateTime.Today.AddDays(-14);
            Controls.Add(m_TimeLine);
        }

        /// <summary>
        /// Enables the items that need a recovery point only while one is selected.
        /// </summary>
        public void SetInitialMenuState()
        {
            if (TaskGroup == null)
                return;
            foreach (int task in new int[] { TASK_RECOVER_DRIVE, TASK_RECOVER_FILES, TASK_EXPLORE, TASK_ARCHIVE, TASK_CONVERT_VIRTUAL_DISK, TASK_MANAGE_STORAGE })
            {
                SymSidebarItem item = TaskGroup.GetItem(task);
                if (item != null)
                    item.Enabled = (m_Selected != null);
            }
        }

        // Rebuilds the rows and items; the selected recovery point stays selected while it exists.
        // TimeLine.SelectedIndex runs Application.DoEvents, which can deliver another change while
        // this one rebuilds: that change is rebuilt after this one.
        protected override void RefreshPage()
        {
            if (m_Refreshing)
            {
                m_RefreshAgain = true;
                return;
            }
            m_Refreshing = true;
            Protector protector = m_Connection.Protector;
            RecoveryPoint selected = m_Selected;
            do
            {
                m_RefreshAgain = false;
                m_TimeLine.ClearItemLists();
                foreach (Volume volume in protector.Volumes)
                {
                    bool isProtected = protector.Jobs.Exists(job => job.VolumeIds.Contains(volume.Id));
                    string name = DriveName(volume.Id);
                    m_TimeLine.AddTimeLineCategory(volume.Id, name, isProtected ? 0 : 1, null, null, volume);
                    foreach (RecoveryPoint rp in protector.GetRecoveryPoints(volume.Id))
                        m_TimeLine.AddTimeLineItem(new TimeLineItem(volume.Id, name, rp.Time, 0, rp.Time + Environment.NewLine + rp.Description, rp));
                }
                m_TimeLine.RefreshDisplayedItems();

                if (selected != null)
                    selected = protector.RecoveryPoints.Find(rp => rp.Id == m_Selected.Id);
                m_TimeLine.SelectedIndex = (selected == null) ? -1 : protector.Volumes.FindIndex(v => v.Id == selected.VolumeId);
            }
            while (m_RefreshAgain);
            m_Refreshing = false;
            Select(selected);
        }

        private void Select(RecoveryPoint rp)
        {
            m_Selected = rp;
            SetInitialMenuState();
        }

        private RecoveryPoint NewestOfSelectedRow()
        {
            RecoveryPoint newest = null;
            foreach (RecoveryPoint rp in m_Connection.Protector.GetRecoveryPoints(m_TimeLine.SelectedCategoryName))
            {
                if ((newest == null) || (rp.Time > newest.Time))
                    newest = rp;
            }
            return newest;
        }

        private void OnTimeLineClicked(TimeLineElement element)
        {
            Select((element != null) ? (RecoveryPoint) element.Item.Tag : NewestOfSelectedRow());
        }

        private void OnSelectedIndexChanged(int selectedIndex)
        {
            if (!m_Refreshing)
                Select(NewestOfSelectedRow());
        }

        private void OnStartDateChanged()
        {
            m_TimeLine.EndDate = m_TimeLine.StartDate.AddDays(84);
            m_TimeLine.OnDatesDisplayedChanged();
        }

        private string DriveName(string volumeId)
        {
            Volume volume = m_Connection.Protector.FindVolume(volumeId);
            if (volume == null)
                return volumeId;
            return string.IsNullOrEmpty(volume.Label) ? volume.Name : volume.Name + " (" + volume.Label + ")";
        }

        private void CallAgentWithFolder(string descriptionKey, Action<string> call)
        {
            if (m_Selected == null)
                return;
            string folder = ChooseFolder(StringTable.GetString(descriptionKey));
            if (folder != null)
                CallAgent(delegate { call(folder); });
        }

        public void OnRecoverDrive(object sender, EventArgs e)
        {
            if ((m_Selected != null) && Confirm(StringTable.Format("HISTORY_CONFIRM_RECOVER_DRIVE", DriveName(m_Selected.VolumeId), m_Selected.Time)))
                CallAgent(delegate { m_Connection.Protector.RecoverDrive(m_Selected.Id); });
        }

        public void OnRecoverFiles(object sender, EventArgs e)
        {
            CallAgentWithFolder("HISTORY_FOLDER_RECOVER_FILES", delegate(string folder) { m_Connection.Protector.RecoverFiles(m_Selected.Id, folder); });
        }

        public void OnExplore(object sender, EventArgs e)
        {
            if (m_Selected == null)
                return;
            string folder = null;
            CallAgent(delegate { folder = m_Connection.Protector.Mount(m_Selected.Id); });
            if (folder == null)
                return;
            try
            {
                // Mono does not run the desktop's opener for a folder itself.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start(new ProcessStartInfo("xdg-open", "\"" + folder + "\"") { UseShellExecute = false });
                else
                    Process.Start(folder);
            }
            catch (Exception ex)
            {
                AlertDialog.ShowError(Title, StringTable.Format("HISTORY_ERR_OPEN_FOLDER", folder), ex);
            }
        }

        public void OnArchive(object sender, EventArgs e)
        {
            CallAgentWithFolder("HISTORY_FOLDER_ARCHIVE", delegate(string folder) { m_Connection.Protector.Archive(m_Selected.Id, folder); });
        }

        public void OnConvertToVirtualDisk(object sender, EventArgs e)
        {
            CallAgentWithFolder("HISTORY_FOLDER_CONVERT", delegate(string folder) { m_Connection.Protector.ConvertToVirtualDisk(m_Selected.Id, folder); });
        }

        public void OnManageStorage(object sender, EventArgs e)
        {
            if (m_Selected == null)
                return;
            using (DlgManageStorage dlg = new DlgManageStorage(m_Connection.Protector, m_Selected.VolumeId))
                dlg.ShowDialog(this);
        }

        /// <summary>
        /// Saves every recovery point (drive, time, description, file) through the shared list saver.
        /// </summary>
        public void OnSaveHistoryFile(object sender, EventArgs e)
        {
            using (ListView list = new ListView())
            {
                foreach (string key in new string[] { "HISTORY_COL_DRIVE", "HISTORY_COL_TIME", "HISTORY_COL_DESCRIPTION", "HISTORY_COL_FILE" })
                    list.Columns.Add(StringTable.GetString(key));
                foreach (RecoveryPoint rp in m_Connection.Protector.RecoveryPoints)
                    list.Items.Add(new ListViewItem(new string[] { DriveName(rp.VolumeId), rp.Time.ToString(), rp.Description ?? "", rp.FilePath }));
                SaveListToFile(list);
            }
        }
    }
}
