/*
 * Fixed dialog that polls the protector every 250 ms for its current operation and percent done,
 * and lets the user set the protector's performance level from 1 to 5. A timer drives
 * UpdateProgress from load until close. With closeWhenDone set, the first tick that finds the
 * protector not busy closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.VPro.Agent;

namespace Alvovio.VPro.VProUI
{
    /// <summary>
    /// Progress and Performance: the agent's current operation and percent done, and its
    /// performance level.
    /// </summary>
    public class DlgProgress : Form
    {
        private Protector m_Protector;
        private bool m_CloseWhenDone;
        private Label lblOperation;
        private ProgressBar progressBar;
        private TrackBar trackPerformance;
        private Timer timer;

        public DlgProgress(Protector protector, bool closeWhenDone)
        {
            m_Protector = protector;
            m_CloseWhenDone = closeWhenDone;

            Text = StringTable.GetString("ADV_VIEW_PROGRESS_AND_PERFORMANCE");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 180);

            lblOperation = new Label();
            lblOperation.SetBounds(12, 12, 356, 20);
            progressBar = new ProgressBar();
            progressBar.SetBounds(12, 36, 356, 22);

            Label lblPerformance = new Label();
            lblPerformance.Text = StringTable.GetString("PROGRESS_PERFORMANCE");
            lblPerformance.SetBounds(12, 72, 356, 20);
            trackPerformance = new TrackBar();
            trackPerformance.Minimum = 1;
            trackPerformance.Maximum = 5;
            // The protector's level must be within 1..5, or setting Value throws. The handler is
            // attached afterwards so this initial value is not written back to the protector.
            trackPerformance.Value = protector.PerformanceLevel;
            trackPerformance.SetBounds(12, 94, 356, 45);
            trackPerformance.ValueChanged += delegate { m_Protector.PerformanceLevel = trackPerformance.Value; };

            Button btnClose = new Button();
            btnClose.Text = StringTable.GetString("BTN_CLOSE");
            btnClose.SetBounds(293, 147, 75, 23);
            btnClose.Click += delegate { Close(); };
            CancelButton = btnClose;

            Controls.AddRange(new Control[] { lblOperation, progressBar, lblPerformance, trackPerformance, btnClose });

            timer = new Timer();
            timer.Interval = 250;
            timer.Tick += delegate { UpdateProgress(); };
            // Fills the labels once before the timer starts, so the first view is not blank.
            UpdateProgress();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Polling starts only once the form loads, which is also when timer.Enabled becomes
            // true.
            timer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Disposing the timer stops further ticks once the window is gone.
            timer.Dispose();
            base.OnFormClosed(e);
        }

        private void UpdateProgress()
        {
            string operation = m_Protector.CurrentOperation;
            lblOperation.Text = string.IsNullOrEmpty(operation) ? StringTable.GetString("PROGRESS_IDLE") : operation;
            // Clamped because a ProgressBar throws outside its 0..100 range: 120 shows as 100, and
            // -5 shows as 0.
            progressBar.Value = Math.Max(0, Math.Min(100, m_Protector.PercentDone));
            // timer.Enabled is false during the constructor's call, so an idle protector cannot
            // close the form before it is shown.
            if (m_CloseWhenDone && timer.Enabled && !m_Protector.IsBusy)
                Close();
        }
    }
}
