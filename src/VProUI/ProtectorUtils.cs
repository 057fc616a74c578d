/*
 * Static UI helpers: a debug log in the temp folder that also receives Trace output, timing and
 * memory lines for that log, the product culture read from a file beside the program, and opening
 * the progress dialog. Log calls write only while TextLogger.Log is set.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using dotNetBase;
using Alvovio.VPro.Agent;

namespace Alvovio.VPro.VProUI
{
    /// <summary>
    /// Debug logging to a text log in the temp folder, the product culture and the progress view.
    /// </summary>
    public class ProtectorUtils
    {
        /// <summary>
        /// A single listener instance, so StopDebugging removes exactly the one InitDebugging
        /// added.
        /// </summary>
        private static readonly TraceListener s_TraceListener = new LogTraceListener();

        // Takes Trace output into the debug log.
        private class LogTraceListener : TraceListener
        {
            public override void Write(string message) { WriteLog(message); }
            public override void WriteLine(string message) { WriteLog(message); }
        }

        public static void InitDebugging(string fileName)
        {
            // Any failure to open the log or add the listener is swallowed, so startup continues.
            try
            {
                TextLogger.Open(Path.Combine(Path.GetTempPath(), fileName));
                Trace.Listeners.Add(s_TraceListener);
            }
            catch (Exception)
            {
            }
        }

        public static void StopDebugging()
        {
            Trace.Listeners.Remove(s_TraceListener);
            TextLogger.Close();
        }

        /// <summary>
        /// Logs the text and returns the current time as a start mark for the overload below.
        /// </summary>
        public static DateTime OutputDebugInfo(string text)
        {
            WriteLog(text);
            return DateTime.Now;
        }

        public static void OutputDebugInfo(string text, DateTime start)
        {
            // Appends the elapsed time rounded to whole milliseconds: "Scan" started 1234.6 ms
            // earlier logs as "Scan(1235 ms)".
            WriteLog(string.Format("{0}({1:0} ms)", text, (DateTime.Now - start).TotalMilliseconds));
        }

        public static void OutputDebugInfo(Exception ex, string text)
        {
            WriteLog(text + Environment.NewLine + ex);
        }

        public static void OutputDebugMemoryUsage()
        {
            WriteLog(string.Format("Managed heap: {0} bytes, working set: {1} bytes",
                GC.GetTotalMemory(false), Environment.WorkingSet));
        }

        private static void WriteLog(string text)
        {
            if (TextLogger.Log != null)
                TextLogger.Log.LogInfo(text);
        }

        /// <summary>
        /// The culture named by the "culture=" line of the first file beside the program matching
        /// the pattern; the current UI culture when there is no such file or line.
        /// </summary>
        public static string GetProductCulture(string pattern)
        {
            string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, pattern);
            // Sorted so the same file is chosen when several match; only that first file is read,
            // and its first matching line wins.
            Array.Sort(files);
            if (files.Length > 0)
            {
                foreach (string line in File.ReadAllLines(files[0]))
                {
                    // Case and surrounding spaces are ignored: "  CULTURE=fr-FR " yields "fr-FR",
                    // and a bare "culture=" returns an empty string.
                    if (line.Trim().StartsWith("culture=", StringComparison.OrdinalIgnoreCase))
                        return line.Trim().Substring("culture=".Length).Trim();
                }
            }
            return CultureInfo.CurrentUICulture.Name;
        }

        public static void ShowProgressDlg(IntPtr owner, Protector protector, bool modal, bool closeWhenDone)
        {
            Control ownerControl = Control.FromHandle(owner);
            // The handle is mapped back to a control of this process, and that control's top-level
            // form becomes the owner; if the handle maps to none, the dialog has no owner.
            IWin32Window ownerWindow = ownerControl == null ? null : ownerControl.TopLevelControl;
            DlgProgress dlg = new DlgProgress(protector, closeWhenDone);
            if (modal)
            {
                // A modal dialog is disposed here after closing; a modeless one disposes itself
                // when closed.
                dlg.ShowDialog(ownerWindow);
                dlg.Dispose();
            }
            else
            {
                dlg.Show(ownerWindow);
            }
        }
    }
}
