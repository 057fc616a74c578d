// Small working replacement for outside code (the maker's logging library): a plain text log file.
using System;
using System.IO;

namespace dotNetBase
{
    public class TextLogger
    {
        private static TextLogger s_log;
        private readonly string m_path;

        private TextLogger(string path)
        {
            m_path = path;
        }

        public static TextLogger Log { get { return s_log; } }

        public static void Open(string path)
        {
            File.AppendAllText(path, "");
            s_log = new TextLogger(path);
        }

        public static void Close()
        {
            s_log = null;
        }

        public void LogInfo(string text)
        {
            lock (this)
                File.AppendAllText(m_path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
        }
    }
}
