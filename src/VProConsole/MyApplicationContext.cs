using System;
using System.Windows.Forms;

using Alvovio.VPro.VProUI;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// The console's message loop: it shows the main form and ends when that form closes.
    /// </summary>
    public class MyApplicationContext : ApplicationContext
    {
        public MyApplicationContext(MainForm mainForm) : base(mainForm)
        {
            // Connected before the loop starts, so an agent that fails reaches Main's catch block.
            if (mainForm.CurVProConn == null)
                mainForm.CurVProConn = new VProConnection();
        }
    }
}
