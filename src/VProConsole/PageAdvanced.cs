/*
 * Builds an advanced console page from three sub-pages (drives, backup jobs and history), each on
 * its own tab, with a left sidebar holding one task group per sub-page plus a shared view group.
 * The constructor only lays out controls and hooks tab selection. The sub-pages, their task groups
 * and the tabs are created in the Load handler, and m_pages is filled last. Until then, the
 * members that pass events on to the sub-pages (Connection, VolumesChanged, JobsChanged, handler
 * add/remove) skip them. Switching tabs records the index on MainForm and shows only the matching
 * task group, which relies on m_pages order being tab order.
 */
using System;
using System.Windows.Forms;
using System.Configuration;

using Alvovio.UI.Forms;

using Alvovio.VPro.VProUI;

using Alvovio.Resources;

namespace Alvovio.VPro.VProConsole
{
    public class PageAdvanced : PageBase
    {
        /// <summary>
        /// Holds the sub-pages in tab order: index 0 is drives, 1 is jobs and 2 is history. The
        /// cases in UpdateSideBarTaskGroup depend on this order, and the field stays null until
        /// PageAdvanced_Load finishes its setup.
        /// </summary>
        protected AdvPageBase[] m_pages = null;
        private AdvPageDrives volPage;
        private AdvPageJobs imageJobsPage;
        private AdvPageHistory imagesPage;
        private Alvovio.UI.Controls.SymSidebarGroup drivesTaskGroup;
        private Alvovio.UI.Controls.SymSidebarGroup jobsTaskGroup;
        private Alvovio.UI.Controls.SymSidebarGroup historyTaskGroup;
        private Alvovio.UI.Controls.SymSidebarGroup ViewGroup;
        /// <summary>
        /// Set to the drives page during load, which matches tab 0 being selected first.
        /// </summary>
        private AdvPageBase m_lastSelPage = null; 
        private System.ComponentModel.IContainer components;

        public Alvovio.UI.Controls.SymSidebar sbAdvanced;
        private System.Windows.Forms.Panel pnlAdvBase;
        private System.Windows.Forms.ImageList m_imageListMain;
        private System.Windows.Forms.TabControl tabControl;

        public PageAdvanced(Control container, VProConnection vProConn) : base(container, vProConn)
        {
            // The selection handler is attached after InitializeComponent so that tabControl
            // exists; the tabs themselves are only added later, in PageAdvanced_Load.
            InitializeComponent();

            LocalizeString();
            LoadGraphics();

            tabControl.SelectedIndexChanged += new EventHandler(tabControl_SelectedIndexChanged);
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the tab index on MainForm before swapping task groups; the index follows
            // m_pages order, so 1 means the jobs tab.
            MainForm.AdvancedPaneIndex = tabControl.SelectedIndex;
            UpdateSideBarTaskGroup(tabControl.SelectedIndex);
        }

        private void LocalizeString()
        {
            Text = StringTable.GetString("TITLE_PAGEADVACED");
        }

        private void LoadGraphics()
        {
            // Images are appended, so they take positions 0, 1 and 2 in the order of these calls.
            m_imageListMain.Images.Add(ImageService.GetImage(ImageService.Image16.VolumeLocalActiveProtection16));
            m_imageListMain.Images.Add(ImageService.GetImage(ImageService.Image16.VolumeLocalActiveProtectionOff16));
            m_imageListMain.Images.Add(ImageService.GetImage(ImageService.Image16.FileVolume16));
        }

        private void PageAdvanced_Load(object sender, EventArgs e)
		{
            DateTime timing = ProtectorUtils.OutputDebugInfo("PageAdvanced_Load Start ");

            // Any exception during setup is shown, leaving the page partly built; m_pages is
            // assigned near the end, so if setup fails earlier it stays null and the broadcast
            // methods do nothing.
            try
            {
                ////************************
                //          Drives 
                //***********************
                ProtectorUtils.OutputDebugInfo("PageAdvanced_Load 1 ", timing);
                // Each sub-page is first added to pnlAdvBase; adding it to a TabPage later moves
                // it there, since a WinForms control has only one parent.
                volPage = new AdvPageDrives(this, m_Connection);
                ProtectorUtils.OutputDebugInfo("PageAdvanced_Load 2 ", timing);
                pnlAdvBase.Controls.Add(volPage);

                // initialize the current page
                m_lastSelPage = volPage;

                /// Create tasks group for Storage page
                drivesTaskGroup = sbAdvanced.AddGroup(
                    StringTable.GetString("ADV_TASKS_HEADER"),
                    StringTable.GetString("ADV_TASKS_HEADER"),
                    Alvovio.VPro.VProConsole.Properties.Resources.Tasks16
                );
               
                // Items take ids 0 to 8 in the order added, and every handler in this group is a
                // method of the drives page.
                drivesTaskGroup.AddItem(StringTable.GetString("ADV_TASK_ADD_PROTECTION"),   null,
                    new System.EventHandler(volPage.OnAddProtection), 0);
                drivesTaskGroup.AddItem(StringTable.GetString("ADV_TASK_ONE_TIME_BACKUP"), null,
                    new System.EventHandler(volPage.OnOneTimeBackup), 1);
                drivesTaskGroup.AddItem(StringTable.GetString("ADV_TASK_REMOVE_PROTECTION"),    null,
                    new System.EventHandler(volPage.OnRemoveProtection), 2);
                drivesTaskGroup.AddItem(StringTable.GetString("ADV_TASK_COPY_DRIVE"),   null,
                    new System.EventHandler(volPage.OnCopyDrive), 3);
                drivesTaskGroup.AddItem(StringTable.GetString("ADV_TASK_RECOVER_DRIVE"),    null,
                    new System.EventHandler(volPage.OnRecoverDrive), 4);

                drivesTaskGroup.AddItem(StringTable.GetString("ADV_TASK_CUSTOMIZE_STATUS_SETTING"),   null,
                    new System.EventHandler(volPage.OnCustomizeStatusSetting), 5);
                drivesTaskGroup.AddItem(StringTable.GetString("ADV_TASK_MANAGE_STORAGE"),   null,
                    new System.EventHandler(volPage.OnManageStorage), 6);
                drivesTaskGroup.AddItem(StringTable.GetString("ADV_TASK_SAVE_FILE"),    null,
                    new System.EventHandler(volPage.OnSaveFile), 7);
                Alvovio.UI.Controls.SymSidebarItem item;
                // The forget-drive item is created like the others but hidden at once; the
                // returned item is the only handle to it kept here.
                item = drivesTaskGroup.AddItem(StringTable.GetString("ADV_TASK_FORGET_DRIVE"),   null,
                    new System.EventHandler(volPage.OnForget), 8);
                item.Visible = false;

                // This group is never hidden during load, so it is the one shown at first,
                // matching tab 0 being selected.
                volPage.TaskGroup = drivesTaskGroup;
                ////************************
                //          Jobs 
                //***********************
                ProtectorUtils.OutputDebugInfo("PageAdvanced_Load 3 ", timing);
                imageJobsPage = new AdvPageJobs(this, m_Connection);
                pnlAdvBase.Controls.Add(imageJobsPage);

                jobsTaskGroup = sbAdvanced.AddGroup(
                     StringTable.GetString("ADV_TASKS_HEADER"),
                     StringTable.GetString("ADV_TASKS_HEADER"),
                    Alvovio.VPro.VProConsole.Properties.Resources.Tasks16                	);
               
                jobsTaskGroup.AddItem(StringTable.GetString("ADV_TASK_BACK_UP_NOW"),    null,
                    new System.EventHandler(imageJobsPage.m_BackupNowContextMenuItem_Click), 0);
                jobsTaskGroup.AddItem(StringTable.GetString("ADV_TASK_RUN_BACKUP_WITH_OPTIONS"), null,
                    new System.EventHandler(imageJobsPage.miBackUpWithOptions_Click), 1);
                jobsTaskGroup.AddItem(StringTable.GetString("ADV_TASK_EDIT_SCHEDULE"),    null,
                    new System.EventHandler(imageJobsPage.m_ChangeScheduleMenuItem_Click), 2);
                jobsTaskGroup.AddItem(StringTable.GetString("ADV_TASK_EDIT_SETTINGS"),    null,
                    new System.EventHandler(imageJobsPage.m_EditJobMenuItem_Click), 3);
                jobsTaskGroup.AddItem(StringTable.GetString("ADV_TASK_EDIT_OFFSITE"),    null,
                    new System.EventHandler(imageJobsPage.m_EditOffsiteMenuItem_Click), 4);
                jobsTaskGroup.AddItem(StringTable.GetString("ADV_TASK_DEFINE_NEW_BACKUP"), null,
                    new System.EventHandler(imageJobsPage.m_CreateJobMenuItem_Click), 5);
                jobsTaskGroup.AddItem(StringTable.GetString("ADV_TASK_REMOVE_BACKUP"), null,
                    new System.EventHandler(imageJobsPage.m_DeleteJobMenuItem_Click), 6);
                jobsTaskGroup.AddItem(StringTable.GetString("ADV_TASK_DISABLE_BACKUP"), null, 
                    new System.EventHandler(imageJobsPage.m_DisableContextMenuItem_Click), 7);
                jobsTaskGroup.AddItem(StringTable.GetString("ADV_TASK_SAVE_FILE"),    null, 
                    new System.EventHandler(imageJobsPage.OnSaveFile), 8);
                // Hidden at start because only the drives group should show while tab 0 is
                // selected.
                jobsTaskGroup.Visible = false;

                imageJobsPage.TaskGroup = jobsTaskGroup;

                ////************************
                //          Images 
                //***********************
                ProtectorUtils.OutputDebugInfo("PageAdvanced_Load 4 ", timing);
                imagesPage = new AdvPageHistory(this, m_Connection);
                pnlAdvBase.Controls.Add(imagesPage);

                // Tasks panel on the right side
                historyTaskGroup = sbAdvanced.AddGroup(
                   StringTable.GetString("ADV_TASKS_HEADER"),
                   StringTable.GetString("ADV_TASKS_HEADER"),
                    Alvovio.VPro.VProConsole.Properties.Resources.Tasks16                );

                // Item ids here come from constants on the history page rather than from literal
                // numbers.
                historyTaskGroup.AddItem(StringTable.GetString("ADV_TASK_RECOVER_DRIVE"),   null,
                    new System.EventHandler(imagesPage.OnRecoverDrive), imagesPage.TASK_RECOVER_DRIVE);
                historyTaskGroup.AddItem(StringTable.GetString("ADV_TASK_RECOVER_FF"),   null,
                    new System.EventHandler(imagesPage.OnRecoverFiles), imagesPage.TASK_RECOVER_FILES);
                historyTaskGroup.AddItem(StringTable.GetString("ADV_TASK_EXPLORE"),   null,
                    new System.EventHandler(imagesPage.OnExplore), imagesPage.TASK_EXPLORE);
                historyTaskGroup.AddItem(StringTable.GetString("ADV_TASK_ARCHIVE"), null,
                    new System.EventHandler(imagesPage.OnArchive), imagesPage.TASK_ARCHIVE);
                // The convert item exists only when the history page's convert id is not -1;
                // otherwise the group has no such item.
                if (imagesPage.TASK_CONVERT_VIRTUAL_DISK != -1)
                {
                    /// VDisk feature enabled
                    historyTaskGroup.AddItem(StringTable.GetString("ADV_TASK_CONVERT"),   null,
                        new System.EventHandler(imagesPage.OnConvertToVirtualDisk), imagesPage.TASK_CONVERT_VIRTUAL_DISK);
                }
                historyTaskGroup.AddItem(StringTable.GetString("ADV_TASK_MANAGE_STORAGE"),   null,
                    new System.EventHandler(imagesPage.OnManageStorage), imagesPage.TASK_MANAGE_STORAGE);
                historyTaskGroup.AddItem(StringTable.GetString("ADV_TASK_SAVE_FILE"),    null,
                    new System.EventHandler(imagesPage.OnSaveHistoryFile), imagesPage.TASK_HISTORY_FILE_SAVE);

                historyTaskGroup.Visible = false;
                imagesPage.TaskGroup = historyTaskGroup;

                // Runs only after the history group is complete and assigned to the page.
                imagesPage.SetInitialMenuState();

                // The view group is not tied to a tab, so UpdateSideBarTaskGroup never hides it;
                // its two items open dialogs through this page rather than through a sub-page.
                ViewGroup = sbAdvanced.AddGroup(
                    StringTable.GetString("ADV_VIEW_HEADER"),
                    StringTable.GetString("ADV_VIEWS_HEADER"), 
                    Alvovio.VPro.VProConsole.Properties.Resources.ViewDetails16 );
                ViewGroup.AddItem(StringTable.GetString("ADV_VIEW_PROGRESS_AND_PERFORMANCE"),  null, 
                    new System.EventHandler(this.OnSelectProgress) );
                ViewGroup.AddItem(StringTable.GetString("UIM_TITLE_EVENT_LOG"),  null, 
                    new System.EventHandler(this.OnSelectEvent) );

                ProtectorUtils.OutputDebugInfo("PageAdvanced_Load 5 ", timing);

                // Assigned only after every group is built, so the methods that pass events on
                // reach the sub-pages only once setup has got this far.
                m_pages = new AdvPageBase[3] { volPage, imageJobsPage, imagesPage };
                foreach (AdvPageBase page in m_pages)
                {
                    // Each sub-page gets the connection again here, even though its constructor
                    // already took m_Connection.
                    page.Connection = m_Connection;

                    TabPage tab = new TabPage();
                    tab.Controls.Add(page);

                    // Tab captions come from each sub-page's Title, and tabs are added in m_pages
                    // order.
                    tab.Text = page.Title;
                    tabControl.TabPages.Add(tab);

                    page.Dock = DockStyle.Fill;
                    // Initialized is set only after the page is docked inside its tab.
                    page.Initialized = true;
                } 

                
                ProtectorUtils.OutputDebugInfo("PageAdvanced_Load 6 ", timing);
            }
            catch (Exception ex)
            {
                AlertDialog.ShowError(Text, ex.Message, ex);
            }

            ProtectorUtils.OutputDebugInfo("PageAdvanced_Load End ", timing);
		}

        private void EndInvokeCallBack(IAsyncResult ar)
        {
            // Retrieve the delegate.
            try
            {
                MethodInvoker caller = ((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate as MethodInvoker;

                if (caller == null) return;

                // Call EndInvoke to retrieve the results.
                caller.EndInvoke(ar);
            }
            catch {}
        }

        /// <summary>
        /// Does nothing until load has created volPage.
        /// </summary>
        public void UpdateVisibleDrives(bool showHiddenDrives)
        {
            if (volPage != null)
                volPage.UpdateVisibleDrives(showHiddenDrives);
        } 

        /// <summary>
        /// Registers each sub-page's handlers on the given connection. Before load it does nothing,
        /// and load itself does not call it, so an early call is not repeated later.
        /// </summary>
        public void AddComputerNodeChangeHandlers(VProConnection vProConn)
        {
            if (m_pages != null)
            {
                foreach (AdvPageBase page in m_pages)
                {
                    page.AddComputerNodeChangeHandlers(vProConn);
                }
            }
        }
        /// <summary>
        /// Mirrors AddComputerNodeChangeHandlers, removing each sub-page's handlers from the given
        /// connection.
        /// </summary>
        public void RemoveComputerNodeChangeHandlers(VProConnection vProConn)
        {
            if (m_pages != null)
            {
                foreach (AdvPageBase page in m_pages)
                {
                    page.RemoveComputerNodeChangeHandlers(vProConn);
                }
            }
        }

        /// <summary>
        /// Shows only the task group for the selected tab; index 3 hides all three. Any other
        /// index, such as -1 when no tab is selected, leaves visibility as it was, and ViewGroup is
        /// never touched.
        /// </summary>
        private void UpdateSideBarTaskGroup(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        drivesTaskGroup.Visible = true;
                        jobsTaskGroup.Visible = false;
                        historyTaskGroup.Visible = false;
                        break;
                    }
                case 1:
                    {
                        drivesTaskGroup.Visible = false;
                        jobsTaskGroup.Visible = true;
                        historyTaskGroup.Visible = false;
                        break;
                    }
                case 2:
                    {
                        drivesTaskGroup.Visible = false;
                        jobsTaskGroup.Visible = false;
                        historyTaskGroup.Visible = true;
                        break;
                    }
                case 3:
                    {
                        drivesTaskGroup.Visible = false;
                        jobsTaskGroup.Visible = false;
                        historyTaskGroup.Visible = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// The setter passes the new connection on to every sub-page only when it is non-null and
        /// load has built m_pages; a null value leaves the sub-pages holding their previous
        /// connection.
        /// </summary>
        public override VProUI.VProConnection Connection
        {
            get
            {
                 return base.Connection;
            }
            set
            {
                base.Connection = value;
                if ((Connection != null) && (m_pages != null))
                {
                    foreach (AdvPageBase page in m_pages)
                    {
                        page.Connection = Connection;
                    }
                }
            }
        }
        /// <summary>
        /// Passes volume changes on to all three sub-pages in tab order, but only once load has
        /// built m_pages.
        /// </summary>
        public override void VolumesChanged()
        {
            if (m_pages != null)
            {
                foreach (AdvPageBase page in m_pages)
                {
                    page.VolumesChanged();
                }
            }
        }
        /// <summary>
        /// Same as VolumesChanged, but for job changes.
        /// </summary>
        public override void JobsChanged()
        {
            if (m_pages != null)
            {
                foreach (AdvPageBase page in m_pages)
                {
                    page.JobsChanged();
                }
            }
        }

        ////////////////////////
        //Event Log
        ////////////////////////
        public void OnSelectEvent(object sender, EventArgs e)
        {
            // The wait cursor covers both creating and showing the modal event dialog. The finally
            // block restores the default cursor even if the dialog throws, and the using statement
            // disposes the dialog once it closes.
            Cursor = Cursors.WaitCursor;
            try
            {
                using (DlgViewEvents dlgViewEvents = new DlgViewEvents(m_Connection.Protector))
                    dlgViewEvents.ShowDialog(this);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        
        public void OnSelectProgress(object sender, EventArgs e)
        {
            // Passes this page's window handle as the owner of the progress dialog.
            ProtectorUtils.ShowProgressDlg(this.Handle, m_Connection.Protector, false, false);
        }
        
        /// <summary>
        /// components owns m_imageListMain, which was created with it, so disposing it frees the
        /// image list; child controls such as the sidebar are disposed through base.Dispose.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// The sidebar is docked left and the panel fills the rest. Because sbAdvanced is added
        /// after pnlAdvBase, it is docked first and the panel takes the remaining space. Stored
        /// sidebar settings are loaded only after SaveSettings and the settings key have been set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sbAdvanced = new Alvovio.UI.Controls.SymSidebar();
            this.pnlAdvBase = new System.Windows.Forms.Panel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.m_imageListMain = new System.Windows.Forms.ImageList(this.components);
            this.pnlAdvBase.SuspendLayout();
            this.SuspendLayout();
            // 
            // sbAdvanced
            // 
            this.sbAdvanced.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
            this.sbAdvanced.Dock = System.Windows.Forms.DockStyle.Left;
            this.sbAdvanced.Location = new System.Drawing.Point(0, 0);
            this.sbAdvanced.Name = "sbAdvanced";
            this.sbAdvanced.SaveSettings = true;
            this.sbAdvanced.SettingsKey = "SymSidebar";
            this.sbAdvanced.Size = new System.Drawing.Size(170, 370);
            this.sbAdvanced.TabIndex = 2;
            // 
            // pnlAdvBase
            // 
            this.pnlAdvBase.Controls.Add(this.tabControl);
            this.pnlAdvBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAdvBase.Location = new System.Drawing.Point(160, 0);
            this.pnlAdvBase.Name = "pnlAdvBase";
            this.pnlAdvBase.Size = new System.Drawing.Size(403, 370);
            this.pnlAdvBase.TabIndex = 3;
            // 
            // tabControl
            // 
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(403, 370);
            this.tabControl.TabIndex = 0;
            // 
            // m_imageListMain
            // 
            this.m_imageListMain.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.m_imageListMain.ImageSize = new System.Drawing.Size(16, 16);
            this.m_imageListMain.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // PageAdvanced
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(563, 370);
            this.Controls.Add(this.pnlAdvBase);
            this.Controls.Add(this.sbAdvanced);
            this.Name = "PageAdvanced";
            this.Text = "PageAdvanced";
            this.Load += new System.EventHandler(this.PageAdvanced_Load);
            ((System.Configuration.IPersistComponentSettings)(this.sbAdvanced)).LoadComponentSettings();
            this.pnlAdvBase.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
