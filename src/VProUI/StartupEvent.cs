using System;
using System.Threading;

namespace Alvovio.VPro.VProUI
{
    /// <summary>
    /// The named event a launcher's loading display waits for; firing it tells the display to stop.
    /// </summary>
    public class StartupEvent
    {
        public const string EVENT_NAME = "VProConsoleStartupEvent";

        public void FireStartupEvent()
        {
            EventWaitHandle handle;
            if (EventWaitHandle.TryOpenExisting(EVENT_NAME, out handle))
            {
                using (handle)
                    handle.Set();
            }
        }
    }
}
