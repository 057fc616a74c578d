// Small working replacement for outside code (the maker's UI library): a splash window on its own UI thread.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Alvovio.UI.Forms
{
    public static class SplashScreen
    {
        private static Form s_form;
        private static DateTime s_shownAt;
        private static int s_minimumMs;

        public static void StartUp(Image image, Font font, string text, int minimumMilliseconds, bool topMost)
        {
            if (s_form != null)
                return;
            Form form = new Form();
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.ShowInTaskbar = false;
            form.TopMost = topMost;
            form.ClientSize = image.Size;
            form.BackgroundImage = image;
            if (!string.IsNullOrEmpty(text))
            {
                Label label = new Label();
                label.Text = text;
                label.Font = font ?? form.Font;
                label.BackColor = Color.Transparent;
                label.Dock = DockStyle.Bottom;
                label.TextAlign = ContentAlignment.MiddleCenter;
                form.Controls.Add(label);
            }
            ManualResetEvent shown = new ManualResetEvent(false);
            form.Shown += delegate { shown.Set(); };
            s_form = form;
            s_shownAt = DateTime.Now;
            s_minimumMs = minimumMilliseconds;
            Thread thread = new Thread(delegate () { Application.Run(form); });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            shown.WaitOne(5000);
        }

        public static void ShutDown()
        {
            Form form = s_form;
            s_form = null;
            if (form == null)
                return;
            int remaining = s_minimumMs - (int)(DateTime.Now - s_shownAt).TotalMilliseconds;
            if (remaining > 0)
                Thread.Sleep(remaining);
            if (form.IsHandleCreated)
                form.Invoke(new MethodInvoker(form.Close));
        }
    }
}
