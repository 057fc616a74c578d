/*
 * Resizable window showing the protector's event log in a three-column list, closed with a single
 * button. It reads the events once, when constructed, and shows no later events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.VPro.Agent;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// The agent's event log, newest first.
    /// </summary>
    public class DlgViewEvents : Form
    {
        public DlgViewEvents(Protector protector)
        {
            Text = StringTable.GetString("UIM_TITLE_EVENT_LOG");
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 380);

            ListView list = new ListView();
            list.View = View.Details;
            list.FullRowSelect = true;
            list.Dock = DockStyle.Fill;
            list.Columns.Add(StringTable.GetString("EVENTS_COL_TIME"), 140);
            list.Columns.Add(StringTable.GetString("EVENTS_COL_TYPE"), 90);
            list.Columns.Add(StringTable.GetString("EVENTS_COL_MESSAGE"), 380);

            // The agent appends its events as they happen.
            List<AgentEvent> events = new List<AgentEvent>(protector.Events);
            // The events are copied into a list so they can be indexed, then walked from the last
            // entry to the first so the newest event is the top row.
            for (int i = events.Count - 1; i >= 0; i--)
            {
                list.Items.Add(new ListViewItem(new string[] {
                    events[i].Time.ToString(), events[i].Type.ToString(), events[i].Message }));
            }

            Button btnClose = new Button();
            btnClose.Text = StringTable.GetString("BTN_CLOSE");
            // Close carries Cancel and is also the CancelButton, so Esc closes the window the same
            // way.
            btnClose.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.AutoSize = true;
            pnlButtons.Controls.Add(btnClose);
            CancelButton = btnClose;

            Controls.Add(list);
            // The button panel is added after the list, so it is docked first at the bottom and
            // the filling list takes the remaining space.
            Controls.Add(pnlButtons);
        }
    }
}
