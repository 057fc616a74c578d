using System;
using Alvovio.VPro.Agent;

namespace Alvovio.VPro.VProUI
{
    /// <summary>
    /// A connection to the backup agent of this computer; re-raises the agent's change events.
    /// </summary>
    public class VProConnection
    {
        private Protector m_Protector;

        public event EventHandler VolumesChanged;
        public event EventHandler JobsChanged;

        public VProConnection()
        {
            m_Protector = new Protector();
            m_Protector.VolumesChanged += delegate(object sender, EventArgs e) { if (VolumesChanged != null) VolumesChanged(this, e); };
            m_Protector.JobsChanged += delegate(object sender, EventArgs e) { if (JobsChanged != null) JobsChanged(this, e); };
        }

        public Protector Protector
        {
            get { return m_Protector; }
        }
    }
}
