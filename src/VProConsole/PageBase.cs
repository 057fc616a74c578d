/*
 * Base for console pages: a borderless, non-top-level form that fills the container it adds itself
 * to. It keeps the agent connection and offers change notifications that do nothing until a
 * derived page overrides them.
 */
using System;
using System.Windows.Forms;

using Alvovio.VPro.VProUI;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// A page of the main window: a borderless form placed in its container.
    /// </summary>
    public class PageBase : Form
    {
        protected VProConnection m_Connection;

        /// <summary>
        /// Leaves the page unattached, with no container and no connection.
        /// </summary>
        public PageBase()
        {
        }

        public PageBase(Control container, VProConnection vProConn)
        {
            m_Connection = vProConn;
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = DockStyle.Fill;
            container.Controls.Add(this);
        }

        public virtual VProConnection Connection
        {
            get { return m_Connection; }
            set { m_Connection = value; }
        }

        public virtual void VolumesChanged()
        {
        }

        public virtual void JobsChanged()
        {
        }
    }
}
