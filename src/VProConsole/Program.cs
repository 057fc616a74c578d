/*
 * Starts the console application. It sets up logging and the exception mode, shows an optional
 * splash image, applies the product UI culture, and may then run a first-launch configuration
 * wizard. The wizard's result decides whether to quit or how to preset MainForm. The program then
 * refuses to run outside normal boot mode; otherwise it starts MainForm either through its Run
 * method with the command-line arguments or inside an application context when there are none. Any
 * failure is written to the Windows Application event log, shown to the user and rethrown.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Text;
using System.Diagnostics;

using Alvovio.Resources;
using Alvovio.UI.Forms;
using Alvovio.VPro.VProUI;

namespace Alvovio.VPro.VProConsole
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Must be called before any window is created; it makes unhandled UI-thread
                // exceptions propagate out of Application.Run to the outer catch rather than going
                // to a thread-exception handler.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
                
                ProtectorUtils.InitDebugging("VProConsole.log.txt");
                // The logger may be null after initialization, so the start banner is written only
                // when a logger exists.
                if (dotNetBase.TextLogger.Log != null)
                    dotNetBase.TextLogger.Log.LogInfo("\r\n----- Start VProConsole.exe -----");
                ProtectorUtils.OutputDebugMemoryUsage();

                Application.EnableVisualStyles();

                try
                {
                    // display splash screen unless told otherwise
                    if (args != null)
                    {
                        bool hasNoSplashArg = false;

                        foreach (string arg in args)
                        {
                            // The match is exact and case-sensitive, so "-nosplash" or "/NoSplash"
                            // still shows the splash.
                            if (arg == "-NoSplash")
                            {
                                hasNoSplashArg = true;
                                break;
                            }
                        }

                        if (!hasNoSplashArg)
                        {
                            string splashPath = Path.Combine(Application.StartupPath, "VproConsole.bmp");
                            // The splash appears only when the bitmap file sits in the startup
                            // folder; a null args array also skips it.
                            if (File.Exists(splashPath))
                            {
                                Image image = new Bitmap(splashPath);
                                Application.DoEvents();
                                SplashScreen.StartUp(image, null, string.Empty, 2000, true);
                            }
                        }
                    }
                }
                catch
                {
                    // don't want any problem with splash screen to stop us
                }

                // Use the culture defined in the VProConsole*.properties file if exists
                SetCultureInformation();

                MainForm.InitBetaComments();

                bool runEasySetup = false;
                // Returns None when the wizard is not shown, Cancel to quit, and OK otherwise;
                // runEasySetup changes only in the OK case.
                DialogResult retVal = CallConfigWizard(ref runEasySetup);
                if (retVal == DialogResult.Cancel)
                {
                    Application.Exit();
                    return;
                }

                MainForm mainForm = new MainForm();

                // After a completed wizard, MainForm starts with no connection, takes the wizard's
                // easy-setup choice and skips the license prompt; with None these keep MainForm's
                // defaults.
                if (retVal == DialogResult.OK)
                {
                    mainForm.CurVProConn = null;
                    mainForm.BRunEasySetup = runEasySetup;
                    mainForm.BSkipLicensePrompt = true;
                }

                if (args != null && args.Length > 0)
                {
                    // Both branches run the same boot-mode check. Any mode other than Normal shows
                    // a stop message, ends logging, fires the startup event and closes the splash
                    // before returning, so MainForm is never run.
                    BootMode bootMode = SystemInformation.BootMode;
                    if (bootMode != BootMode.Normal)
                    {
                        ProtectorUtils.OutputDebugInfo("The computer is running in safe mode. This program does not operate in safe mode and will now close.");
                        AlertDialog.Show(mainForm, StringTable.GetString("MSG_CANNOT_RUN_IN_SAFE_MODE"), StringTable.GetString("TITLE_ERROR"),
                            MessageBoxButtons.OK, MessageBoxIcon.Stop);

                        ProtectorUtils.OutputDebugMemoryUsage();
                        System.Diagnostics.Trace.WriteLine("-----Stop VProConsole.exe " + DateTime.Now + "-----\r\n");
                        ProtectorUtils.StopDebugging();

                        // fire the startup event to indicate stop loading
                        StartupEvent startupEvent = new StartupEvent();
                        startupEvent.FireStartupEvent();

                        // close splash screen
                        SplashScreen.ShutDown();

                        return;
                    }
                    // With arguments, MainForm.Run receives them instead of going through the
                    // application context.
                    mainForm.Run(args);
                }
                else
                {
                    BootMode bootMode = SystemInformation.BootMode;
                    if (bootMode != BootMode.Normal)
                    {
                        ProtectorUtils.OutputDebugInfo("The computer is running in safe mode. This program does not operate in safe mode and will now close.");
                        AlertDialog.Show(mainForm, StringTable.GetString("MSG_CANNOT_RUN_IN_SAFE_MODE"), StringTable.GetString("TITLE_ERROR"),
                            MessageBoxButtons.OK, MessageBoxIcon.Stop);

                        ProtectorUtils.OutputDebugMemoryUsage();
                        System.Diagnostics.Trace.WriteLine("-----Stop VProConsole.exe " + DateTime.Now + "-----\r\n");
                        ProtectorUtils.StopDebugging();

                        // fire the startup event to indicate stop loading
                        StartupEvent startupEvent = new StartupEvent();
                        startupEvent.FireStartupEvent();

                        // close splash screen
                        SplashScreen.ShutDown();

                        return;
                    }

                    // Without arguments, the message loop runs through MyApplicationContext
                    // wrapping MainForm.
                    MyApplicationContext context = new MyApplicationContext(mainForm);
                    Application.Run(context);
                }
            }
            catch (Exception ex)
            {

                EventLog eventLog = new EventLog("Application");
                eventLog.Source = UIMainUtils.GetProductName();
                // Example: an IOException with message "Access denied" yields the launch-error
                // text, then ": ", a newline, "(IOException)", a newline and "Access denied",
                // logged with event id 1000.
                string errorMsg = string.Format("{0}: {1}({2}){1}{3}",
                   StringTable.Format("ERR_CANNOT_LAUNCH_PROGRAM", "VProConsole.exe"),
                   System.Environment.NewLine,
                   ex.GetType().Name,
                   ex.Message);
                eventLog.WriteEntry(errorMsg, EventLogEntryType.Error, 1000);
                
                AlertDialog.ShowError("VProConsole Error", "Error in Main.\n" + ex.Message, ex);
                // Rethrowing means the shutdown logging below runs only when Main finishes
                // normally; the safe-mode exits do their own shutdown logging before returning.
                throw;
            }

            ProtectorUtils.OutputDebugMemoryUsage();
            System.Diagnostics.Trace.WriteLine("-----Stop VProConsole.exe " + DateTime.Now + "-----\r\n");
            ProtectorUtils.StopDebugging();
        }

        public static DialogResult CallConfigWizard(ref bool runEasySetup)
        {
            string showWelcome = VProUtils.ReadAppData(VProConsts.SETTING_SHOW_WELCOME);
            DialogResult wizardResult = DialogResult.None;

            // Check if VProAgent is installed, if not don't ask to run ConfigWiz, run manual mode
            string strAgentPresent = VProUtils.ReadProductRegistryString("AGENT");
            // The wizard shows only when the welcome setting is exactly "1" and the agent value is
            // not "N" in any letter case; a null agent value would compare as different from "N",
            // so the wizard would still show.
            if ((showWelcome == "1") && (string.Compare(strAgentPresent, "N", true) != 0))
            {
                // fire the startup event to indicate stop loading to put up dialog
                StartupEvent startupEvent = new StartupEvent();
                // The startup event and the splash shutdown come before the modal wizard, so the
                // wizard is shown with the splash already gone.
                startupEvent.FireStartupEvent();

                // close splash screen
                SplashScreen.ShutDown();

                ConfigWizard wizard = new ConfigWizard();
                wizard.Icon = VProUtils.GetProductIcon();   // Add icon to Welcome wizard
                wizard.ShowDialog();

                wizardResult = wizard.WizardResult;
                // Any result other than Cancel is turned into OK, so Main treats it as a completed
                // wizard.
                if (wizardResult == DialogResult.Cancel)
                {
                    // don't launch consoles
                    wizard.Close();
                }
                else
                {
                    // Make sure it is set to OK otherwise we will see the screen every time we launch the Console
                    wizardResult = DialogResult.OK;
                    runEasySetup = wizard.RunEasySetup;
                }

            }

            return wizardResult;
        }

        // fit current UI culture in case it supports the product language
        public static void SetCultureInformation()
        {
            string language = string.Empty;
            try
            {
                language = ProtectorUtils.GetProductCulture("VProConsole*.properties");
                // Passing false ignores the user's regional overrides for this culture. On any
                // failure, such as an unknown culture name, a warning is shown and logged, and the
                // thread keeps its current UI culture.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language, false);
            }
            catch (Exception ex)
            {
                AlertDialog.Show(string.Format("Cannot set the language to {0}, using English instead.", language),
                    "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ProtectorUtils.OutputDebugInfo(ex, "MainForm.MainForm exception: " + String.Format("Cannot set the language to {0}, using English instead.", language));
            }
        }
        public static string LICENSING_MODEL_CONSUMER   = "SN";
        public static string LICENSING_MODEL_ENTERPRISE = "ELS";
    }
}
