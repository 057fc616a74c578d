/*
 * Checks the Drives page of the Advanced view against an agent whose volume list is replaced by
 * four drives. xUnit builds a new instance for each test, so the constructor's page, list and
 * agent are fresh every time, and Dispose frees the host form. Names, Cell and Select read and
 * drive the list by each row's drive text. Click runs a task item, picked by its index in the
 * page's task group, and answers the modal dialogs it opens in order from a timer. Field reaches
 * into Mono's dialog forms by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alvovio.VPro.Agent;
using Alvovio.VPro.VProConsole;
using Alvovio.VPro.VProUI;
using Xunit;

public class DrivesTests : IDisposable
{
    Form host = new Form();
    PageAdvanced advanced;
    AdvPageDrives page;
    ListView list;
    Protector agent;

    // The Advanced page on a fresh agent holding drives A: and B:, M: (not present) and H: (hidden).
    public DrivesTests()
    {
        TestEnv.Isolate();
        VProConnection conn = new VProConnection();
        agent = conn.Protector;
        // The volume list is emptied first, so the four drives below are the only ones.
        agent.Volumes.Clear();
        foreach (string name in new[] { "A:", "B:", "M:", "H:" })
            agent.Volumes.Add(new Volume { Id = name, Name = name, Present = name != "M:", Hidden = name == "H:" });
        advanced = new PageAdvanced(host, conn);
        host.Show();
        advanced.Show();
        // DoEvents lets pending messages run before the page's controls are searched.
        Application.DoEvents();
        // The change handlers are added only after the page is shown and its messages have run.
        advanced.AddComputerNodeChangeHandlers(conn);
        page = Find<AdvPageDrives>(advanced);
        list = Find<ListView>(page);
    }

    public void Dispose()
    {
        host.Dispose();
    }

    static T Find<T>(Control parent) where T : Control
    {
        foreach (Control child in parent.Controls)
        {
            // The search is depth first: a child of type T wins before anything below it, and null
            // means none was found.
            T found = child as T ?? Find<T>(child);
            if (found != null)
                return found;
        }
        return null;
    }

    string Names()
    {
        // Drive texts are joined in list order, e.g. "A:B:M:" while H: is hidden.
        string names = "";
        foreach (ListViewItem item in list.Items)
            names += item.Text;
        return names;
    }

    string Cell(string drive, int column)
    {
        foreach (ListViewItem item in list.Items)
            if (item.Text == drive)
                return item.SubItems[column].Text;
        return null;
    }

    void Select(string drive)
    {
        // Every other row is deselected, so exactly the named drive ends up selected.
        foreach (ListViewItem item in list.Items)
            item.Selected = item.Text == drive;
    }

    static void WaitFor(Func<bool> done)
    {
        // Polls up to 100 times at 100 ms, about 10 seconds, and fails the test if the condition
        // never holds.
        for (int i = 0; i < 100 && !done(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(100);
        }
        Assert.True(done());
    }

    // Clicks a task, answering each modal dialog it opens with the next step; an extra one fails.
    void Click(int task, params Action<Form>[] steps)
    {
        int n = 0;
        Form last = null;
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += delegate
        {
            // The last open form is the newest one. A form that is not modal, or the one just
            // handled, is skipped, so each dialog gets one step.
            Form f = Application.OpenForms[Application.OpenForms.Count - 1];
            if (!f.Modal || f == last)
                return;
            last = f;
            if (n < steps.Length)
                steps[n](f);
            else
                f.DialogResult = DialogResult.Cancel;
            n++;
        };
        timer.Start();
        // PerformClick returns only after the task's modal dialogs close, since they run their
        // loops inside it and the timer ticks there.
        page.TaskGroup.GetItem(task).PerformClick();
        timer.Stop();
        Assert.Equal(steps.Length, n);
    }

    static void Yes(Form f)
    {
        // Setting DialogResult on a modal form closes it and hands that result back to the caller.
        f.DialogResult = DialogResult.Yes;
    }

    // Mono's message box text and folder dialog, kept in private fields.
    static object Field(Form f, string name)
    {
        // GetField gives null when the dialog form has no such field, and GetValue then throws.
        return f.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
    }

    [Fact]
    public void ListsDrivesWithHiddenOnlyWhenAsked()
    {
        // The hidden H: is left out while the absent M: is still listed. Column 3 shows the
        // protection status.
        Assert.Equal("A:B:M:", Names());
        Assert.Equal("Not protected", Cell("A:", 3));
        advanced.UpdateVisibleDrives(true);
        Assert.Equal("A:B:M:H:", Names());
        advanced.UpdateVisibleDrives(false);
        Assert.Equal("A:B:M:", Names());
    }

    [Fact]
    public void TasksNeedADriveAndForgetOnlyAMissingOne()
    {
        // With no drive selected, only task 7 is expected to be enabled and tasks 0 to 6 disabled.
        Assert.True(page.TaskGroup.GetItem(7).Enabled);
        for (int i = 0; i < 7; i++)
            Assert.False(page.TaskGroup.GetItem(i).Enabled);
        Select("A:");
        for (int i = 0; i < 7; i++)
            Assert.True(page.TaskGroup.GetItem(i).Enabled);
        // Task 8, forgetting a drive, is expected to stay hidden while a present drive is
        // selected.
        Assert.False(page.TaskGroup.GetItem(8).Visible);
        BackupJob only = agent.AddJob(new BackupJob { Name = "Only M", VolumeIds = { "M:" }, Destination = "x" });
        BackupJob both = agent.AddJob(new BackupJob { Name = "Both", VolumeIds = { "A:", "M:" }, Destination = "x" });
        Select("M:");
        Assert.True(page.TaskGroup.GetItem(8).Visible);
        // Forgetting M: is confirmed once. The job that covered only M: should go, and the shared
        // job should keep just A:.
        Click(8, Yes);
        Assert.Null(agent.FindVolume("M:"));
        Assert.Null(agent.FindJob(only.Id));
        Assert.Equal(new[] { "A:" }, agent.FindJob(both.Id).VolumeIds);
        Assert.Equal("A:B:", Names());
        Assert.False(page.TaskGroup.GetItem(8).Visible);
    }

    [Fact]
    public void BackUpOnceThenStatusRecoverAndManageStorage()
    {
        // A new GUID folder keeps each run's backup files apart.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        agent.AddJob(new BackupJob { Name = "Job", VolumeIds = { "A:" }, Destination = dir });
        // A drive that has a job but no backup yet is expected to show "At risk".
        Assert.Equal("At risk", Cell("A:", 3));
        Select("A:");
        Click(1, f =>
        {
            ((FolderBrowserDialog) Field(f, "owner")).SelectedPath = dir;
            f.DialogResult = DialogResult.OK;
        });
        // An empty column 5 turning non-empty marks the end of the background backup.
        WaitFor(() => Cell("A:", 5) != "");
        RecoveryPoint point = agent.GetRecoveryPoints("A:")[0];
        Assert.True(File.Exists(point.FilePath));
        Assert.Equal("Backed up", Cell("A:", 3));

        // Zero days in the status task is expected to turn monitoring off, shown as "Not
        // monitored".
        Click(5, f => { Find<NumericUpDown>(f).Value = 0; f.AcceptButton.PerformClick(); });
        Assert.Equal(0, agent.FindVolume("A:").StatusDays);
        Assert.Equal("Not monitored", Cell("A:", 3));

        int events = agent.Events.Count;
        string text = null;
        Click(4, f => { text = (string) Field(f, "msgbox_text"); Yes(f); });
        // The recover prompt must name the point's time in short "g" format. Answering Yes starts
        // a recovery, which adds an agent event.
        Assert.Contains(point.Time.ToString("g"), text);
        WaitFor(() => agent.Events.Count > events);

        // Ticking the first recovery point in the storage dialog and accepting should delete the
        // point, its file, and the text in column 5.
        Click(6, f => { Find<ListView>(f).Items[0].Checked = true; f.AcceptButton.PerformClick(); });
        Assert.Empty(agent.GetRecoveryPoints("A:"));
        Assert.False(File.Exists(point.FilePath));
        Assert.Equal("", Cell("A:", 5));
    }

    [Fact]
    public void RecoverWithoutPointSaysSoAndCopyOffersOtherPresentDrives()
    {
        Select("B:");
        string text = null;
        Click(4, f => { text = (string) Field(f, "msgbox_text"); f.DialogResult = DialogResult.OK; });
        // B: has no recovery point, so the recover task is expected to show only this message and
        // to start nothing.
        Assert.Equal("Drive B: has no recovery point to recover from.", text);

        int events = agent.Events.Count;
        ListBox choices = null;
        // Copying takes two dialogs: a target list where the first entry is picked, then a
        // confirmation answered Yes.
        Click(3, f => { choices = Find<ListBox>(f); choices.SelectedIndex = 0; f.AcceptButton.PerformClick(); }, Yes);
        string offered = "";
        foreach (string choice in choices.Items)
            offered += choice.Trim();
        // Entries are trimmed before joining. The expected "A:H:" means the targets are the
        // present drives other than B:, the hidden H: included and the absent M: left out.
        Assert.Equal("A:H:", offered);
        WaitFor(() => agent.Events.Count > events);
    }

    [Fact]
    public void RemoveProtectionDeletesAJobLeftWithoutDrives()
    {
        BackupJob only = agent.AddJob(new BackupJob { Name = "Only A", VolumeIds = { "A:" }, Destination = "x" });
        BackupJob both = agent.AddJob(new BackupJob { Name = "Both", VolumeIds = { "A:", "B:" }, Destination = "x" });
        // Column 4 is expected to list the drive's jobs by name, comma separated, in the order
        // they were added.
        Assert.Equal("Only A, Both", Cell("A:", 4));
        Select("A:");
        // Removing protection is confirmed once. The A:-only job should be deleted and the shared
        // job left with B:.
        Click(2, Yes);
        Assert.Null(agent.FindJob(only.Id));
        Assert.Equal(new[] { "B:" }, agent.FindJob(both.Id).VolumeIds);
        Assert.Equal("Not protected", Cell("A:", 3));
    }
}
