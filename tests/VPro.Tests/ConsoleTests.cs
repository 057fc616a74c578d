/*
 * Drives the VPro console program through its own forms: the welcome wizard, the culture read from
 * a properties file, the main form's Advanced tabs and View tasks, and the entry point's logging
 * and start-up failure. Program's static methods are reached by reflection on the MainForm
 * assembly. Dialogs that would block inside a modal loop are answered by Answer, a WinForms timer
 * that polls Application.OpenForms and acts once on the first visible match. WaitFor pumps
 * messages while it polls a condition. Four of the five tests call TestEnv.Isolate first, and two
 * of them keep the folder it returns for their files.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

using Alvovio.Resources;
using Alvovio.UI.Controls;
using Alvovio.VPro.Agent;
using Alvovio.VPro.VProConsole;
using Alvovio.VPro.VProUI;

public class ConsoleTests
{
    [Fact]
    public void WelcomeWizardRunsOnlyWhenTheWelcomeIsOnAndTheAgentIsThere()
    {
        TestEnv.Isolate();
        // The wizard is only expected to appear while this stored flag is "1", so each case sets
        // it again before calling.
        VProUtils.WriteAppData(VProConsts.SETTING_SHOW_WELCOME, "1");
        bool easySetup = true;
        // The answer unticks the wizard's only check box and accepts. The caller's runEasySetup
        // and the stored flag ("0") are both expected to come back cleared. Single throws if the
        // wizard has anything other than exactly one check box.
        using (Answer(f => f is ConfigWizard, f => { f.Controls.OfType<CheckBox>().Single().Checked = false; ((Button)f.AcceptButton).PerformClick(); }))
            Assert.Equal(DialogResult.OK, CallConfigWizard(ref easySetup));
        Assert.False(easySetup);
        Assert.Equal("0", VProUtils.ReadAppData(VProConsts.SETTING_SHOW_WELCOME));

        VProUtils.WriteAppData(VProConsts.SETTING_SHOW_WELCOME, "1");
        // Cancelling is expected to leave the welcome flag at "1", so the wizard would show again
        // next time.
        using (Answer(f => f is ConfigWizard, f => ((Button)f.CancelButton).PerformClick()))
            Assert.Equal(DialogResult.Cancel, CallConfigWizard(ref easySetup));
        Assert.Equal("1", VProUtils.ReadAppData(VProConsts.SETTING_SHOW_WELCOME));

        // With the agent marked absent, and then with the welcome off, no wizard shows.
        bool shown = false;
        using (Answer(f => f is ConfigWizard, f => { shown = true; f.Close(); }))
        {
            // An AGENT value of "n" in this machine key marks the agent absent. With the welcome
            // still on, no wizard should open and the call should return None.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Alvovio\VPro"))
                key.SetValue("AGENT", "n");
            Assert.Equal(DialogResult.None, CallConfigWizard(ref easySetup));
            VProUtils.WriteAppData(VProConsts.SETTING_SHOW_WELCOME, "0");
            // The agent is marked present again, but the welcome flag is now "0", so None is still
            // expected.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Alvovio\VPro"))
                key.SetValue("AGENT", "Y");
            Assert.Equal(DialogResult.None, CallConfigWizard(ref easySetup));
        }
        // The answer would have set shown had the wizard opened in either case, so false proves it
        // never did.
        Assert.False(shown);
        Assert.False(easySetup);
    }

    [Fact]
    public void CultureComesFromThePropertiesFileAndABadOneIsWarnedAbout()
    {
        // The properties file sits beside the test assembly, where SetCultureInformation is
        // expected to look for it.
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VProConsole.test.properties");
        CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
        try
        {
            // A leading comment line is included, so the parser must skip it and read
            // culture=fr-FR.
            File.WriteAllText(file, "# product language\nculture=fr-FR\n");
            ProgramMethod("SetCultureInformation").Invoke(null, null);
            Assert.Equal("fr-FR", Thread.CurrentThread.CurrentUICulture.Name);

            File.WriteAllText(file, "culture=no-such-culture\n");
            bool warned = false;
            // The warning box is found by its caption and closed; without an answer its modal loop
            // would block the call.
            using (Answer(f => f.Text == "Warning", f => { warned = true; f.Close(); }))
                ProgramMethod("SetCultureInformation").Invoke(null, null);
            Assert.True(warned);
            // A bad name must not change the culture, so the fr-FR set before is expected to
            // remain.
            Assert.Equal("fr-FR", Thread.CurrentThread.CurrentUICulture.Name);
        }
        finally
        {
            // The file is removed and the thread's UI culture restored, so later tests on this
            // thread see neither.
            File.Delete(file);
            Thread.CurrentThread.CurrentUICulture = saved;
        }
    }

    [Fact]
    public void MainFormHostsTheAdvancedPageAndEachTabShowsItsTaskGroup()
    {
        TestEnv.Isolate();
        // The named event is created before the form shows, so the form's start-up can set it.
        // WaitOne(0) afterwards only checks that it is already set and does not wait.
        using (EventWaitHandle started = new EventWaitHandle(false, EventResetMode.ManualReset, StartupEvent.EVENT_NAME))
        {
            MainForm form = new MainForm();
            bool licencePrompt = false;
            TabControl tabs = null;
            // The licence prompt is told apart from the main form by having the same caption while
            // being another form.
            using (Answer(f => f.Text == form.Text && f != form, f => { licencePrompt = true; f.Close(); }))
            {
                form.Show();
                // The assignment inside the condition keeps the first three-tab TabControl found,
                // which the later steps use.
                Assert.True(WaitFor(() => licencePrompt && (tabs = Find<TabControl>(form, t => t.TabCount == 3)) != null));
            }
            Assert.True(started.WaitOne(0));

            // Each tab page's first control is cast to AdvPageBase; the cast throws if a page
            // holds anything else.
            AdvPageBase[] pages = tabs.TabPages.Cast<TabPage>().Select(t => (AdvPageBase)t.Controls[0]).ToArray();
            Assert.Equal(pages.Select(p => p.Title), tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
            Assert.DoesNotContain("", pages.Select(p => p.Title));
            // Before any tab is picked, only the first page's task group is expected to be shown.
            Assert.Equal(new[] { true, false, false }, pages.Select(p => p.TaskGroup.Visible));
            // Index 0 starts selected, so going to 2 and then 1 changes the selection each time
            // and raises the tab change.
            foreach (int index in new[] { 2, 1 })
            {
                tabs.SelectedIndex = index;
                Assert.Equal(index, MainForm.AdvancedPaneIndex);
                // For index 2 this expects visibilities false, false, true: exactly one task
                // group, the selected page's, shows.
                Assert.Equal(Enumerable.Range(0, 3).Select(i => i == index), pages.Select(p => p.TaskGroup.Visible));
            }

            // Run's message loop ends when the form closes.
            using (Answer(f => f == form, f => f.Close()))
                form.Run(new[] { "-NoSplash" });
            // The form is expected to be disposed once Run returns after the answer closes it.
            Assert.True(form.IsDisposed);
        }
    }

    [Fact]
    public void ViewGroupOpensTheEventLogAndTheProgressOfTheAgent()
    {
        string dir = TestEnv.Isolate();
        using (MainForm form = new MainForm())
        {
            // Skipping the licence prompt leaves no modal dialog to answer before the tabs appear.
            form.BSkipLicensePrompt = true;
            form.Show();
            Assert.True(WaitFor(() => Find<TabControl>(form, t => t.TabCount == 3) != null));
            Protector agent = form.CurVProConn.Protector;
            agent.SetStatusDays(agent.Volumes[0].Id, 3);

            ListView events = null;
            // The events dialog is modal, so its list view is taken from the timer callback before
            // the dialog is closed.
            using (Answer(f => f is DlgViewEvents, f => { events = Find<ListView>(f); f.Close(); }))
                Item(form, "UIM_TITLE_EVENT_LOG").PerformClick();
            Assert.Equal(agent.Events.Count, events.Items.Count);
            // The newest agent event is expected in the first row, with its message in sub-item 2.
            Assert.Equal(agent.Events.Last().Message, events.Items[0].SubItems[2].Text);

            agent.BackupVolume(agent.Volumes[0].Id, Path.Combine(dir, "backups"));
            Item(form, "ADV_VIEW_PROGRESS_AND_PERFORMANCE").PerformClick();
            // The progress view is expected to open without a modal loop, so it is already among
            // the open forms when PerformClick returns.
            DlgProgress progress = Application.OpenForms.OfType<DlgProgress>().Single();
            // Waits until the first control's text says the backup runs and the bar has moved
            // above zero.
            Assert.True(WaitFor(() => progress.Controls[0].Text.StartsWith("Backing up") && Find<ProgressBar>(progress).Value > 0));
            // Moving the track bar is expected to pass the level straight to the agent's
            // PerformanceLevel.
            Find<TrackBar>(progress).Value = 4;
            Assert.Equal(4, agent.PerformanceLevel);
            progress.Close();

            // A progress view told to close when done goes once the backup ends.
            ProtectorUtils.ShowProgressDlg(form.Handle, agent, false, true);
            Assert.True(agent.IsBusy);
            // WaitFor pumps messages while it polls, which lets the view close itself. One
            // recovery point is expected from the backup started earlier.
            Assert.True(WaitFor(() => !Application.OpenForms.OfType<DlgProgress>().Any()));
            Assert.Single(agent.RecoveryPoints);
        }
    }

    [Fact]
    public void MainLogsItsStopAndReportsAnAgentThatFailsAtStart()
    {
        string dir = TestEnv.Isolate();
        string log = Path.Combine(Path.GetTempPath(), "VProConsole.log.txt");
        MethodInfo main = typeof(MainForm).Assembly.EntryPoint;
        // Two timers run together. The first closes any modal box. The second closes the main form
        // only once no modal form is open, so prompts are dealt with before the loop ends.
        using (Answer(f => f.Modal, f => f.Close()))
        using (Answer(f => f is MainForm && !Application.OpenForms.Cast<Form>().Any(o => o.Modal), f => f.Close()))
            main.Invoke(null, new object[] { new[] { "-NoSplash" } });
        // The last non-blank line of the log is expected to carry the stop marker that Main writes
        // on its way out.
        Assert.Contains("-----Stop VProConsole.exe", File.ReadAllLines(log).Last(l => l.Trim() != ""));

        // A damaged agent state file: the agent's own error reaches the event log, the box and the caller.
        File.WriteAllText(Directory.CreateDirectory(dir + "/.config/Alvovio").FullName + "/VProAgent.xml", "<?xml version=\"1.0\"?><State><Volumes><Vol");
        // Mono's EventLog reads this variable; "local:" plus a folder keeps entries as files
        // there, which the last assertion reads back.
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir + "/events");
        bool shown = false;
        try
        {
            using (Answer(f => f.Text == "VProConsole Error", f => { shown = true; f.Close(); }))
            {
                // MethodInfo.Invoke wraps whatever Main throws in a TargetInvocationException, so
                // the agent's own exception is checked as the inner one.
                Exception ex = Assert.Throws<TargetInvocationException>(() => main.Invoke(null, new object[] { new[] { "-NoSplash" } }));
                Assert.IsType<InvalidOperationException>(ex.InnerException);
            }
        }
        finally
        {
            // The variable is cleared even on failure, so other tests use the default event log.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
        }
        Assert.True(shown);
        // Exactly one .log file is expected under the events folder, and it must name the
        // exception type.
        Assert.Contains("(InvalidOperationException)", File.ReadAllText(Directory.GetFiles(dir + "/events", "*.log", SearchOption.AllDirectories).Single()));
    }

    private static MethodInfo ProgramMethod(string name)
    {
        // GetMethod(string) finds public methods only, and Invoke with a null target needs a
        // static one. A missing type or method gives a NullReferenceException here.
        return typeof(MainForm).Assembly.GetType("Alvovio.VPro.VProConsole.Program").GetMethod(name);
    }

    private static DialogResult CallConfigWizard(ref bool runEasySetup)
    {
        // Reflection passes ref arguments through the array: Invoke writes the new value into
        // args[0], which is then copied back.
        object[] args = { runEasySetup };
        DialogResult result = (DialogResult)ProgramMethod("CallConfigWizard").Invoke(null, args);
        runEasySetup = (bool)args[0];
        return result;
    }

    private static SymSidebarItem Item(Control parent, string key)
    {
        // Items are matched by their localized text, taken from the same string table key the page
        // uses.
        return Find<SymSidebarItem>(parent, i => i.Text == StringTable.GetString(key));
    }

    private static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
    {
        foreach (Control child in parent.Controls)
        {
            // The search is depth first: a child is tested before its descendants. A child of type
            // T that fails the match is still searched below. Null comes back when nothing
            // matches.
            T found = child is T && (match == null || match((T)child)) ? (T)child : Find(child, match);
            if (found != null)
                return found;
        }
        return null;
    }

    // Answers the first visible form that matches, from a timer, while a modal loop runs.
    private static IDisposable Answer(Func<Form, bool> match, Action<Form> answer)
    {
        // A WinForms timer ticks on the UI thread's message loop, so it also fires inside modal
        // dialog loops, Application.Run and DoEvents.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
            if (form != null)
            {
                // The timer stops before the answer runs, so each Answer acts once even if the
                // answer opens another loop.
                timer.Stop();
                answer(form);
            }
        };
        timer.Start();
        // The timer is returned as the IDisposable, so leaving the using block ends the polling
        // when nothing ever matched.
        return timer;
    }

    private static bool WaitFor(Func<bool> done)
    {
        // Tries up to 200 times with 50 ms sleeps, about 10 seconds. The final check decides the
        // result, so a condition that turns true on the last pass still counts.
        for (int i = 0; i < 200 && !done(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        return done();
    }
}
