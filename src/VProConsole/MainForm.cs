/*
 * Main console window: a File and View menu over a panel that, on load, is filled with the
 * Advanced page bound to the current agent connection. MyApplicationContext sets the connection
 * before the message loop, and OnLoad creates one only if none is set. The connection setter,
 * OnLoad and OnFormClosed keep the page's change handlers attached to whichever connection is
 * current. After the form is first shown, it signals the startup event, closes the splash screen,
 * may show a licence notice and may open Easy Setup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.UI.Forms;
using Alvovio.VPro.Agent;
using Alvovio.VPro.VProUI;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// The console's main window: a menu over the Advanced page.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Kept static, so the value is shared by every MainForm instance.
        /// </summary>
        private static int m_AdvancedPaneIndex = 0;
        private static string m_BetaComments = string.Empty;

        private VProConnection m_CurVProConn;
        private bool m_RunEasySetup = false;
        private bool m_SkipLicensePrompt = false;
        private PageAdvanced m_PageAdvanced;
        private Panel pnlPage;
        private ToolStripMenuItem miShowHiddenDrives;

        public MainForm()
        {
            string caption = UIMainUtils.GetProductName();
            // Beta comments appear in the caption only if InitBetaComments ran before this
            // constructor; otherwise the field is still empty.
            if (!string.IsNullOrEmpty(m_BetaComments))
                caption += " - " + m_BetaComments;
            Text = caption;
            Icon = VProUtils.GetProductIcon();
            ClientSize = new Size(900, 600);
            StartPosition = FormStartPosition.CenterScreen;

            pnlPage = new Panel();
            pnlPage.Dock = DockStyle.Fill;

            ToolStripMenuItem miFile = new ToolStripMenuItem(StringTable.GetString("MENU_FILE"));
            miFile.DropDownItems.Add(StringTable.GetString("MENU_EXIT"), null, delegate { Close(); });
            ToolStripMenuItem miView = new ToolStripMenuItem(StringTable.GetString("MENU_VIEW"));
            miShowHiddenDrives = new ToolStripMenuItem(StringTable.GetString("MENU_SHOW_HIDDEN_DRIVES"));
            miShowHiddenDrives.CheckOnClick = true;
            // The page is created in OnLoad, so this handler depends on the menu being used only
            // after the form has loaded.
            miShowHiddenDrives.CheckedChanged += delegate { m_PageAdvanced.UpdateVisibleDrives(miShowHiddenDrives.Checked); };
            miView.DropDownItems.Add(miShowHiddenDrives);
            miView.DropDownItems.Add(StringTable.GetString("MENU_REFRESH"), null, new EventHandler(OnRefresh));
            MenuStrip menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { miFile, miView });

            // The menu is added last so it is docked first, above the page.
            Controls.Add(pnlPage);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        /// <summary>
        /// The selected tab of the Advanced page.
        /// </summary>
        public static int AdvancedPaneIndex
        {
            get { return m_AdvancedPaneIndex; }
            set { m_AdvancedPaneIndex = value; }
        }

        public static void InitBetaComments()
        {
            m_BetaComments = StringTable.GetString("BETA_COMMENTS");
        }

        /// <summary>
        /// The agent connection; setting it moves the page and its change handlers to it.
        /// </summary>
        public VProConnection CurVProConn
        {
            get { return m_CurVProConn; }
            set
            {
                // Handlers are removed from the old connection before the switch so that
                // connection stops updating the page. While the page does not exist yet, only the
                // field changes, and OnLoad attaches the handlers later.
                if (m_PageAdvanced != null && m_CurVProConn != null)
                    m_PageAdvanced.RemoveComputerNodeChangeHandlers(m_CurVProConn);
                m_CurVProConn = value;
                if (m_PageAdvanced != null && m_CurVProConn != null)
                {
                    m_PageAdvanced.Connection = m_CurVProConn;
                    m_PageAdvanced.AddComputerNodeChangeHandlers(m_CurVProConn);
                }
            }
        }

        public bool BRunEasySetup
        {
            get { return m_RunEasySetup; }
            set { m_RunEasySetup = value; }
        }

        public bool BSkipLicensePrompt
        {
            get { return m_SkipLicensePrompt; }
            set { m_SkipLicensePrompt = value; }
        }

        public void Run(string[] args)
        {
            // Starts the message loop through MyApplicationContext, which ends it when this form
            // closes.
            Application.Run(new MyApplicationContext(this));
        }

        protected override void OnLoad(EventArgs e)
        {
            // Creates a connection only when none was set before loading.
            if (m_CurVProConn == null)
                m_CurVProConn = new VProConnection();
            m_PageAdvanced = new PageAdvanced(pnlPage, m_CurVProConn);
            // Runs after the page's own Load handler has built its tabs.
            m_PageAdvanced.Load += delegate { m_PageAdvanced.AddComputerNodeChangeHandlers(m_CurVProConn); };
            m_PageAdvanced.Show();
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            new StartupEvent().FireStartupEvent();
            SplashScreen.ShutDown();

            // The licence notice appears after the splash is gone, and Easy Setup runs after the
            // notice, so both appear over the visible main window.
            if (!m_SkipLicensePrompt && !m_CurVProConn.Protector.IsLicensed)
            {
                AlertDialog.Show(this, StringTable.GetString("MSG_NOT_LICENSED"), Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            if (m_RunEasySetup)
                RunEasySetup();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Detaches the page from the connection's change events when the window closes.
            m_PageAdvanced.RemoveComputerNodeChangeHandlers(m_CurVProConn);
            base.OnFormClosed(e);
        }

        // Easy Setup: a new backup job for every drive.
        private void RunEasySetup()
        {
            // Collects the id of every volume the protector reports and opens one backup job
            // dialog covering all of them, modal to this window.
            List<string> volumeIds = new List<string>();
            foreach (Volume volume in m_CurVProConn.Protector.Volumes)
                volumeIds.Add(volume.Id);
            using (DlgBackupJob dlg = new DlgBackupJob(m_CurVProConn.Protector, null, volumeIds))
                dlg.ShowDialog(this);
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            // Refresh reloads drives first, then jobs.
            m_PageAdvanced.VolumesChanged();
            m_PageAdvanced.JobsChanged();
        }
    }
}
