using System;
using System.IO;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.UI.Controls;
using Alvovio.UI.Forms;
using Alvovio.VPro.VProUI;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// A tab of the Advanced page, with its sidebar task group; it refreshes when the connection
    /// reports a change.
    /// </summary>
    public class AdvPageBase : UserControl
    {
        protected PageAdvanced m_PageAdvanced;
        protected VProConnection m_Connection;
        private string m_Title = "";
        private bool m_Initialized = false;
        private SymSidebarGroup m_TaskGroup;

        public AdvPageBase()
        {
        }

        public AdvPageBase(PageAdvanced pageAdvanced, VProConnection vProConn)
        {
            m_PageAdvanced = pageAdvanced;
            m_Connection = vProConn;
        }

        public virtual VProConnection Connection
        {
            get { return m_Connection; }
            set
            {
                m_Connection = value;
                RefreshPage();
            }
        }

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        public bool Initialized
        {
            get { return m_Initialized; }
            set { m_Initialized = value; }
        }

        public SymSidebarGroup TaskGroup
        {
            get { return m_TaskGroup; }
            set { m_TaskGroup = value; }
        }

        public void AddComputerNodeChangeHandlers(VProConnection vProConn)
        {
            vProConn.VolumesChanged += new EventHandler(OnConnectionVolumesChanged);
            vProConn.JobsChanged += new EventHandler(OnConnectionJobsChanged);
        }

        public void RemoveComputerNodeChangeHandlers(VProConnection vProConn)
        {
            vProConn.VolumesChanged -= new EventHandler(OnConnectionVolumesChanged);
            vProConn.JobsChanged -= new EventHandler(OnConnectionJobsChanged);
        }

        private void OnConnectionVolumesChanged(object sender, EventArgs e)
        {
            RunOnUIThread(new MethodInvoker(VolumesChanged));
        }

        private void OnConnectionJobsChanged(object sender, EventArgs e)
        {
            RunOnUIThread(new MethodInvoker(JobsChanged));
        }

        // The agent raises its events on its worker thread; the lists are refreshed on the UI thread.
        private void RunOnUIThread(MethodInvoker method)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
                BeginInvoke(method);
            else
                method();
        }

        public virtual void VolumesChanged()
        {
            RefreshPage();
        }

        public virtual void JobsChanged()
        {
            RefreshPage();
        }

        // Mono lays out a list's column header only when the list is filled while it is shown.
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                RefreshPage();
        }

        /// <summary>
        /// Shows the agent's current state; called on a new connection and on every change.
        /// </summary>
        protected virtual void RefreshPage()
        {
        }

        /// <summary>
        /// A details list filling the page, with a column for each string key.
        /// </summary>
        protected ListView CreateList(params string[] columnKeys)
        {
            ListView list = new ListView();
            list.View = View.Details;
            list.FullRowSelect = true;
            list.MultiSelect = false;
            list.HideSelection = false;
            list.Dock = DockStyle.Fill;
            foreach (string key in columnKeys)
                list.Columns.Add(StringTable.GetString(key), 110);
            Controls.Add(list);
            return list;
        }

        // Runs an agent operation; a failure is shown and the page keeps going.
        protected void CallAgent(MethodInvoker operation)
        {
            try
            {
                operation();
            }
            catch (Exception ex)
            {
                AlertDialog.ShowError(Title, ex.Message, ex);
            }
        }

        /// <summary>
        /// Writes the list's columns and rows, tab separated, to a text file the user chooses.
        /// </summary>
        protected void SaveListToFile(ListView list)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;
            using (StreamWriter writer = new StreamWriter(dlg.FileName))
            {
                string[] cells = new string[list.Columns.Count];
                for (int i = 0; i < cells.Length; i++)
                    cells[i] = list.Columns[i].Text;
                writer.WriteLine(string.Join("\t", cells));
                foreach (ListViewItem item in list.Items)
                {
                    cells = new string[item.SubItems.Count];
                    for (int i = 0; i < cells.Length; i++)
                        cells[i] = item.SubItems[i].Text;
                    writer.WriteLine(string.Join("\t", cells));
                }
            }
        }

        /// <summary>
        /// Asks for a folder; null when the user cancels.
        /// </summary>
        protected string ChooseFolder(string description)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = description;
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return null;
            return dlg.SelectedPath;
        }

        protected bool Confirm(string text)
        {
            return AlertDialog.Show(this, text, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
