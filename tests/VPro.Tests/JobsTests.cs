/*
 * Drives the Backup Jobs tab of PageAdvanced through its task items and checks the effect on the
 * agent's job list, the ListView rows and files written to a per-test temp folder. Tests click a
 * task by its index, and any modal dialog the click opens is answered by Answer, whose timer finds
 * the topmost visible modal form and runs the next scripted step on it. Answer has to be armed
 * before the click, because the assertions that follow a click expect the dialog to have been
 * handled already. Work that finishes later, such as a running backup, is awaited with WaitFor,
 * which pumps messages until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Alvovio.VPro.Agent;
using Alvovio.VPro.VProConsole;
using Alvovio.VPro.VProUI;
using Xunit;

public class JobsTests : IDisposable
{
    /// <summary>
    /// Parent of every form-level control the tests build; disposing it in Dispose also disposes
    /// any Answer timer through the Disposed handler.
    /// </summary>
    Form host = new Form();
    AdvPageJobs page;
    ListView list;
    VProConnection conn;
    Protector agent;
    /// <summary>
    /// A fresh, empty folder for each test; backups and saved job lists are written here.
    /// </summary>
    string dest = Directory.CreateDirectory(Path.GetTempPath() + Guid.NewGuid()).FullName;
    /// <summary>
    /// Type names of the dialogs Answer has handled, in order, plus the message of any step that
    /// threw.
    /// </summary>
    List<string> seen = new List<string>();

    // The Backup Jobs tab as PageAdvanced makes it, on a fresh agent with drives A: and B:.
    public JobsTests()
    {
        // A fixed culture, so day names and times in the list compare against the strings written
        // in the assertions.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        TestEnv.Isolate();
        agent = (conn = new VProConnection()).Protector;
        // Two present volumes, A: and B:, replace whatever the agent starts with, so drive checks
        // and counts are predictable.
        agent.Volumes.Clear();
        agent.Volumes.AddRange(new[] { "A:", "B:" }.Select(n => new Volume { Id = n, Name = n, Present = true }));
        var advanced = new PageAdvanced(host, conn);
        host.Show();
        advanced.Show();
        // The tests rely on jobs added straight to the agent showing up as list rows.
        advanced.AddComputerNodeChangeHandlers(conn);
        // Single throws unless the tree holds exactly one jobs page, and below it exactly one
        // ListView.
        page = All(advanced).OfType<AdvPageJobs>().Single();
        list = All(page).OfType<ListView>().Single();
    }

    public void Dispose() => host.Dispose();

    /// <summary>
    /// Walks the control tree depth first, yielding each control before its descendants.
    /// </summary>
    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    // Answers each new modal dialog with the next step and notes its type; surplus ones are closed.
    void Answer(params Action<Form>[] steps)
    {
        int n = 0;
        Form last = null;
        var timer = new System.Windows.Forms.Timer { Interval = 150 };
        host.Disposed += delegate { timer.Dispose(); };
        timer.Tick += delegate
        {
            // The last visible modal form is taken as the topmost dialog; comparing it with last
            // means a dialog still on screen is handled once, but one that comes back on top after
            // a message box closes counts as new and takes the next step.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
            if (f == null || f == last)
                return;
            seen.Add((last = f).GetType().Name);
            // Steps beyond the scripted ones just close the dialog.
            Action<Form> step = n < steps.Length ? steps[n++] : x => x.Close();
            // Posting the step lets it run from the dialog's own message loop after this tick
            // returns; a failing step is logged in seen and its dialog closed, so the test is not
            // left behind an open modal.
            f.BeginInvoke((MethodInvoker)delegate
            {
                try { step(f); }
                catch (Exception e) { seen.Add(e.Message); f.Close(); }
            });
        };
        timer.Start();
    }

    /// <summary>
    /// Tasks are picked by position in TaskGroup, so reordering the tasks changes which action each
    /// test triggers.
    /// </summary>
    void Click(int task) => page.TaskGroup.GetItem(task).PerformClick();

    string Cell(int row, int column) => list.Items[row].SubItems[column].Text;

    /// <summary>
    /// Assumes the dialog's first TextBox is the job name, the second the destination, and the
    /// first CheckedListBox item the first drive.
    /// </summary>
    static void Fill(Form f, string name, bool drive, string destination)
    {
        var boxes = f.Controls.OfType<TextBox>().ToArray();
        boxes[0].Text = name;
        boxes[1].Text = destination;
        f.Controls.OfType<CheckedListBox>().First().SetItemChecked(0, drive);
        f.AcceptButton.PerformClick();
    }

    void AddJob(params DayOfWeek[] days)
    {
        // 1320 minutes is 22 × 60, which the schedule test expects to read as 22:00.
        agent.AddJob(new BackupJob { Name = "Nightly", VolumeIds = { "A:" }, Destination = dest, ScheduleDays = days.ToList(), ScheduleMinutes = 1320 });
        // Selecting the new last row gives the job-dependent tasks a job to act on.
        list.Items[list.Items.Count - 1].Selected = true;
    }

    void WaitFor(Func<bool> done)
    {
        // At most 500 rounds of 20 ms, about ten seconds, pumping messages so background work can
        // update the form.
        for (int i = 0; i < 500 && !done(); i++, Thread.Sleep(20))
            Application.DoEvents();
        Assert.True(done());
    }

    [Fact]
    public void DefineNewBackupAddsTheJob()
    {
        Answer(f => Fill(f, "Nightly", true, dest));
        Click(5);
        BackupJob job = agent.Jobs.Single();
        Assert.Equal(new[] { "Nightly", dest, "A:" }, new[] { Cell(0, 0), job.Destination, job.VolumeIds.Single() });
    }

    [Fact]
    public void BackUpNowAndWithOptionsWriteRecoveryPoints()
    {
        AddJob();
        Click(0);
        // The backup completes later; wait for exactly one file in dest and column 6 no longer
        // reading None.
        WaitFor(() => Directory.GetFiles(dest).Length == 1 && Cell(0, 6) != "None");
        Answer(f =>
        {
            f.Controls.OfType<TextBox>().Single().Text = "Pre";
            // The compression choice at index 2 is expected to come back as High.
            f.Controls.OfType<ComboBox>().Single().SelectedIndex = 2;
            f.AcceptButton.PerformClick();
        });
        Click(1);
        WaitFor(() => agent.RecoveryPoints.Count == 2);
        Assert.Equal("Pre High", agent.RecoveryPoints[1].Description + " " + agent.RecoveryPoints[1].Compression);
    }

    [Fact]
    public void EditSettingsUpdatesTheJobKeepingIdAndEnabled()
    {
        AddJob();
        string id = agent.Jobs[0].Id;
        // Disables the job first, so the edit can be checked to keep Enabled false.
        Click(7);
        string shown = null;
        Answer(f =>
        {
            // Captures the name the dialog opens with, expected to be the job's current name.
            shown = f.Controls.OfType<TextBox>().First().Text;
            f.Controls.OfType<TextBox>().Last().Text = dest;
            Fill(f, "Weekly", true, dest);
        });
        Click(3);
        BackupJob job = agent.Jobs.Single();
        Assert.Equal(new object[] { "Nightly", id, "Weekly", dest, false }, new object[] { shown, job.Id, Cell(0, 0), job.OffsiteFolder, job.Enabled });
    }

    [Fact]
    public void RemoveBackupDeletesAfterConfirming()
    {
        AddJob();
        // Confirms the prompt through whichever button reads Yes.
        Answer(f => All(f).OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick());
        Click(6);
        // Both counts are non-negative, so a zero sum means the job left both the agent and the
        // list.
        Assert.Equal(0, agent.Jobs.Count + list.Items.Count);
    }

    [Fact]
    public void SaveFileWritesTheList()
    {
        AddJob();
        string file = dest + "/jobs.txt";
        Answer(f =>
        {
            // The save dialog's editable combo box takes the file path.
            All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
            f.AcceptButton.PerformClick();
        });
        Click(8);
        // Each row is saved tab-separated: name, drives, schedule text, destination.
        Assert.Contains("Nightly\tA:\tNot scheduled\t" + dest, File.ReadAllText(file));
    }

    [Fact]
    public void EasySetupChecksEveryDrive()
    {
        string drives = null;
        Answer(f =>
        {
            var box = f.Controls.OfType<CheckedListBox>().First();
            drives = box.CheckedItems.Count + " of " + box.Items.Count;
            f.Close();
        });
        // The main form is shown without blocking the test, so WaitFor pumps messages until the
        // easy setup dialog has been answered.
        using (var main = new MainForm { CurVProConn = conn, BRunEasySetup = true, BSkipLicensePrompt = true })
        {
            main.Show();
            WaitFor(() => drives != null);
        }
        Assert.Equal("2 of 2", drives);
    }

    [Fact]
    public void JobDialogRefusesEmptyFields()
    {
        Action<Form> close = f => f.Close();
        Form dialog = null;
        // Each refused fill raises a message box; closing it puts the job dialog back on top,
        // where the next step tries again: blank name, no drive, empty destination, then a plain
        // close.
        Answer(f => Fill(dialog = f, " ", true, dest), close, f => Fill(f, "N", false, dest), close, f => Fill(f, "N", true, ""), close, close);
        Click(5);
        Assert.True(dialog.IsDisposed);
        // D: the job dialog, M: a message box.
        Assert.Equal("DMDMDMD", string.Concat(seen.Select(t => t[0])));
        Assert.Empty(agent.Jobs);
    }

    [Fact]
    public void TasksNeedAJobAndDisableToggles()
    {
        // With no job, task 0 is disabled while tasks 5 and 8 stay enabled.
        Assert.Equal(new[] { false, true, true }, new[] { 0, 5, 8 }.Select(i => page.TaskGroup.GetItem(i).Enabled));
        AddJob();
        Assert.True(page.TaskGroup.GetItem(0).Enabled);
        Click(7);
        // Task 7 toggles the job: column 5 and Enabled flip together.
        Assert.Equal("NoFalse", Cell(0, 5) + agent.Jobs[0].Enabled);
        Click(7);
        Assert.Equal("YesTrue", Cell(0, 5) + agent.Jobs[0].Enabled);
    }

    [Fact]
    public void ScheduleTextNamesDaysInWeekOrderAndTime()
    {
        // Days are given out of order but are expected to be listed Monday first.
        AddJob(DayOfWeek.Friday, DayOfWeek.Monday, DayOfWeek.Wednesday);
        AddJob();
        Assert.Equal(new[] { "Mon, Wed, Fri at 22:00", "Not scheduled" }, new[] { Cell(0, 2), Cell(1, 2) });
    }
}
