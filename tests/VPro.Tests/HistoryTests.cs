/*
 * Checks the History page of the Advanced view: its TimeLine rows and items, its task enabling,
 * and its archive, recover, save, explore and convert tasks. Each test calls Open, which
 * serializes an agent state with the given recovery points to a file before it builds a
 * PageAdvanced over a new VProConnection. Private members, namely the page field, Control.OnClick
 * and Mono's dialog fields, are reached by reflection with NP. Click answers one modal dialog from
 * a timer, and IntoFolder uses it for tasks that ask for a folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Alvovio.VPro.Agent;
using Alvovio.VPro.VProConsole;
using Alvovio.VPro.VProUI;
using Xunit;

public class HistoryTests : IDisposable
{
    /// <summary>
    /// Binding flags for the private instance members read or called by reflection in this class.
    /// </summary>
    const BindingFlags NP = BindingFlags.Instance | BindingFlags.NonPublic;
    Form host = new Form();
    string dir;
    Protector agent;
    AdvPageHistory page;
    TimeLine line;

    public void Dispose() => host.Dispose();

    // Agent XML: drives A: (protected) and B:, a recovery point of A: per age in days; then the page.
    void Open(bool virtualDisk, params int[] daysAgo)
    {
        dir = TestEnv.Isolate();
        var state = new Protector.State { VirtualDiskEnabled = virtualDisk };
        foreach (string name in new[] { "A:", "B:" })
            state.Volumes.Add(new Volume { Id = name, Name = name });
        // Only A: is in a job, which makes it the protected drive.
        state.Jobs.Add(new BackupJob { VolumeIds = { "A:" } });
        for (int i = 0; i < daysAgo.Length; i++)
        {
            // Each point gets an empty file so its FilePath exists. Open(true, 3, 1), for example,
            // gives P0 with rp0 three days back and P1 with rp1 one day back.
            File.WriteAllText(dir + "/rp" + i, "");
            state.RecoveryPoints.Add(new RecoveryPoint { Id = "P" + i, VolumeId = "A:", Time = DateTime.Now.AddDays(-daysAgo[i]), FilePath = dir + "/rp" + i, Description = "D" });
        }
        // CreateDirectory returns the folder's info, so the state file lands in
        // dir/.config/Alvovio even when that folder is new.
        using (Stream stream = File.Create(Directory.CreateDirectory(dir + "/.config/Alvovio").FullName + "/VProAgent.xml"))
            new XmlSerializer(state.GetType()).Serialize(stream, state);
        var conn = new VProConnection();
        agent = conn.Protector;
        var advanced = new PageAdvanced(host, conn);
        host.Show();
        advanced.Show();
        Application.DoEvents();
        advanced.AddComputerNodeChangeHandlers(conn);
        // The History page is read from PageAdvanced's private imagesPage field; its first control
        // is taken as the TimeLine.
        page = (AdvPageHistory) typeof(PageAdvanced).GetField("imagesPage", NP).GetValue(advanced);
        line = (TimeLine) page.Controls[0];
    }

    /// <summary>
    /// Elements are ordered by Left, so index 0 is the leftmost item on the grid.
    /// </summary>
    TimeLineElement[] Elements() => line.grid.Controls.OfType<TimeLineElement>().OrderBy(e => e.Left).ToArray();

    /// <summary>
    /// Calling the protected Control.OnClick raises Click the way a user's click on the element
    /// would.
    /// </summary>
    void Pick(int element) => typeof(Control).GetMethod("OnClick", NP).Invoke(Elements()[element], new object[] { EventArgs.Empty });

    // Clicks a task and answers its dialog (Mono's dialog form holds the dialog in "owner").
    void Click(int task, Action<Form, object> answer)
    {
        bool answered = false;
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += delegate
        {
            Form f = Application.OpenForms[Application.OpenForms.Count - 1];
            // Only the newest form is looked at, and only the first modal one is answered. Its
            // "owner" field, or null when there is none, is passed along as the dialog.
            if (f.Modal && !answered)
            {
                answered = true;
                answer(f, f.GetType().GetField("owner", NP)?.GetValue(f));
            }
        };
        timer.Start();
        page.TaskGroup.GetItem(task).PerformClick();
        timer.Stop();
        // Fails when no modal form appeared during the click.
        Assert.True(answered);
    }

    // Runs a folder task; returns the files it left in the folder.
    string[] IntoFolder(int task)
    {
        // A new GUID subfolder is used each time, so only this task's files are returned.
        // Directory.GetFiles throws if the task never created the folder.
        string folder = dir + "/" + Guid.NewGuid();
        Click(task, (f, dlg) => { ((FolderBrowserDialog) dlg).SelectedPath = folder; f.DialogResult = DialogResult.OK; });
        return Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
    }

    [Fact]
    public void RowPerDriveItemPerRecoveryPoint()
    {
        // A: has one point from a day ago, and the backup of B: into dir adds a point for today.
        Open(true, 1);
        agent.BackupVolume("B:", dir);
        // Waits up to about 10 seconds for the second element to appear.
        for (int i = 0; i < 100 && Elements().Length < 2; i++)
        {
            Application.DoEvents();
            Thread.Sleep(100);
        }
        // The placeholder art must be seen on the grid.
        Assert.Equal(255, ((System.Drawing.Bitmap) line.ItemImageList.Images[0]).GetPixel(8, 8).A);
        // Rows are expected in drive order, each joined with its image index: A: with image 0 and
        // B: with image 1.
        Assert.Equal(new[] { "A:0", "B:1" }, line.alOrderedVisibleCategories.Select(c => c.CategoryDisplayName + c.ImageIndex));
        TimeLineElement today = Elements()[1];
        // Today's B: element is expected in the second row, at Top 1 + CellHeight, and 14 columns
        // from the start, at Left 1 + 14 × CellWidth less the scroll offset. Its Tag is the
        // recovery point itself.
        Assert.Equal(new object[] { agent.GetRecoveryPoints("B:")[0], 1 + line.CellHeight, 1 + 14 * line.CellWidth - line.HorzScrollPosition },
            new object[] { today.Item.Tag, today.Top, today.Left });
    }

    [Fact]
    public void ArchiveRecoverFilesAndSaveFile()
    {
        Open(true, 0);
        // Picking the only element selects A:'s point, which both folder tasks then copy as rp0.
        Pick(0);
        Assert.Equal(new[] { "rp0" }, IntoFolder(page.TASK_ARCHIVE));
        Assert.Equal(new[] { "rp0" }, IntoFolder(page.TASK_RECOVER_FILES));
        string file = dir + "/h.txt";
        Click(page.TASK_HISTORY_FILE_SAVE, (f, dlg) =>
        {
            ((ComboBox) typeof(FileDialog).GetField("fileNameComboBox", NP).GetValue(dlg)).Text = file;
            f.AcceptButton.PerformClick();
        });
        // The saved file is a tab-separated header followed by one row: drive, the point's time as
        // DateTime.ToString gives it, description and file path.
        Assert.Equal(new[] { "Drive\tTime\tDescription\tFile", "A:\t" + agent.RecoveryPoints[0].Time + "\tD\t" + dir + "/rp0" }, File.ReadAllLines(file));
    }

    [Fact]
    public void ExploreOpensTheMountedFolderOrSaysItCannot()
    {
        Open(true, 0);
        Pick(0);
        string path = Environment.GetEnvironmentVariable("PATH");
        try
        {
            // A fake xdg-open script in dir appends its arguments to dir/opened. Putting dir first
            // on PATH makes the task find the script.
            File.WriteAllText(dir + "/xdg-open", "#!/bin/sh\necho \"$@\" >> " + dir + "/opened\n");
            System.Diagnostics.Process.Start("chmod", "+x " + dir + "/xdg-open").WaitForExit();
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            // No box shows, so Click finds no dialog to answer.
            Assert.Throws<Xunit.Sdk.TrueException>(() => Click(page.TASK_EXPLORE, (f, box) => f.Close()));
            for (int i = 0; i < 50 && !File.Exists(dir + "/opened"); i++)
                Thread.Sleep(100);
            // After the file appears, the extra wait gives the script time to finish writing.
            Thread.Sleep(200);
            // The script is expected to have been called once, with dir as its only argument.
            Assert.Equal(new[] { dir }, File.ReadAllLines(dir + "/opened"));

            // With PATH pointing at a missing folder, xdg-open cannot be found, and a box titled
            // with the page's title is expected instead.
            Environment.SetEnvironmentVariable("PATH", dir + "/none");
            string caption = null;
            Click(page.TASK_EXPLORE, (f, box) => { caption = f.Text; f.Close(); });
            Assert.Equal(page.Title, caption);
        }
        finally
        {
            // PATH is restored even if an assertion fails, so later tests and processes are not
            // affected.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void ItemOrRowSelectsAndEnablesTasks()
    {
        Open(true, 3, 1);
        // Gives a string of seven digits for items 0 to 6, 1 where enabled. "0000001" means only
        // item 6 is enabled.
        Func<string> enabled = () => string.Concat(Enumerable.Range(0, 7).Select(i => page.TaskGroup.GetItem(i).Enabled ? 1 : 0));
        Assert.Equal("0000001", enabled());
        Pick(0);
        // Picking the leftmost element, P0 from three days back, is expected to enable all seven
        // tasks.
        Assert.Equal("1111111", enabled());
        Assert.Equal(new[] { "rp0" }, IntoFolder(page.TASK_ARCHIVE));
        // Row 1 is B:, which has no points, so only item 6 stays enabled.
        line.SelectedIndex = 1;
        Assert.Equal("0000001", enabled());
        line.SelectedIndex = 0;
        // Selecting A:'s row is expected to choose rp1, the point from one day back, rather than
        // the earlier rp0.
        Assert.Equal(new[] { "rp1" }, IntoFolder(page.TASK_ARCHIVE));
        agent.DeleteRecoveryPoint("P1");
        // Deleting the selected point is expected to drop the selection and with it the tasks.
        Assert.Equal("0000001", enabled());
    }

    [Fact]
    public void ConvertOnlyWithTheVirtualDiskFlag()
    {
        // The lambda reads page only when called, so it sees each new Open. GetItem(6)?.Text is
        // null when there is no item 6, and string.Join then writes nothing for it.
        Func<string> tasks = () => string.Join(",", page.TASK_CONVERT_VIRTUAL_DISK, page.TASK_MANAGE_STORAGE, page.TASK_HISTORY_FILE_SAVE,
            page.TaskGroup.GetItem(4).Text, page.TaskGroup.GetItem(6)?.Text);
        Open(true);
        Assert.Equal("4,5,6,Convert to Virtual Disk,Save File", tasks());
        Open(false);
        // Without the virtual disk flag the convert task is -1, the later tasks move down one (4
        // and 5), and item 6 is gone.
        Assert.Equal("-1,4,5,Manage Storage,", tasks());
    }

    [Fact]
    public void OnlyShownDatesPlaced()
    {
        Open(true, 20, 0);
        // Only today's point, P1, is expected in the default range; the point from 20 days back is
        // not placed.
        Assert.Equal(new[] { "P1" }, Elements().Select(e => ((RecoveryPoint) e.Item.Tag).Id));
        line.StartDate = DateTime.Today.AddDays(-30);
        // The range is expected to span 84 days from StartDate, so a start 30 days back takes in
        // both points.
        Assert.Equal(line.StartDate.AddDays(84), line.EndDate);
        Assert.Equal(2, Elements().Length);
        // A start 150 days back ends 66 days back, before both points, so nothing is placed.
        line.StartDate = DateTime.Today.AddDays(-150);
        Assert.Empty(Elements());
    }
}
