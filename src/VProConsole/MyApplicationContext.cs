using System;
using System.Windows.Forms;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// The console's message loop: it shows the main form and ends when that form closes.
    /// </summary>
    public class MyApplicationContext : ApplicationContext
    {
        public MyApplicationContext(MainForm mainForm) : base(mainForm)
        {
        }
    }
}
