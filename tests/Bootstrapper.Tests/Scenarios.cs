/*
 * Runs one scripted wizard session in its own process. Main writes the setting: arguments into the
 * application settings, builds and shows the WizardFrame, then calls the private static method
 * named by the first argument, passing it the remaining program arguments. Scenario methods move
 * through pages with Click, Type and Next. These find controls on the visible page and then pump
 * the message loop, so the wizard reacts before the next step. A Windows Forms timer calls
 * HandleDialogs whenever that loop runs, so message boxes and the activation wizard are reported
 * and closed; message boxes take their answers from the shared queue in order. WaitFor turns a
 * stuck step into a TimeoutException, which ends the session with an error report and exit code 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Bootstrapper.Tests
{
    /// <summary>
    /// Drives one wizard session the way a user clicks through it, in a process of its own:
    /// mono Bootstrapper.Tests.exe &lt;scenario&gt; [program arguments] [setting:Name=value].
    /// What the user would see is reported as "name=value" lines to the file $SCENARIO_REPORT.
    /// </summary>
    public static class Scenarios
    {
        /// <summary>
        /// The frame under test. It is set once in Main before any scenario runs, and every page
        /// lookup starts from it.
        /// </summary>
        static WizardFrame frame;
        /// <summary>
        /// Answers for message boxes, taken first in, first out by HandleDialogs; when the queue is
        /// empty a message box gets OK. licenseserver and download fill it before their dialogs
        /// appear.
        /// </summary>
        static readonly Queue<DialogResult> answers = new Queue<DialogResult>();

        [STAThread]
        public static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            foreach (string setting in args.Where(a => a.StartsWith("setting:")))
            {
                string[] pair = setting.Substring(8).Split(new[] { '=' }, 2);
                ((ApplicationSettingsBase)typeof(WizardFrame).Assembly.GetType("Bootstrapper.Properties.Settings").GetProperty("Default").GetValue(null))[pair[0]] = pair[1];
            }
            // The scenario name and the setting: arguments are dropped. The rest goes both to the
            // frame as its command line and to the scenario, so "update /x" opens the frame with
            // /x.
            string[] parameters = args.Skip(1).Where(a => !a.StartsWith("setting:")).ToArray();

            // modal windows (message boxes, the activation wizard) are reported and closed
            Timer dialogWatcher = new Timer { Interval = 300 };
            // A Windows Forms timer ticks only while messages are processed, that is inside Pump
            // or inside a message box's modal loop. HandleDialogs therefore runs on the UI thread
            // and can close a dialog that is blocking a scenario step.
            dialogWatcher.Tick += (s, e) => HandleDialogs();
            dialogWatcher.Start();

            frame = new WizardFrame(parameters);
            frame.Show();
            // Gives the frame time to show its first page; Current stays null until a page is
            // visible.
            Pump(500);
            try
            {
                // The scenario is found by its exact name among private static methods, for
                // example "install". Only exceptions thrown inside it arrive wrapped in
                // TargetInvocationException and are reported with exit code 1. An unknown name
                // makes GetMethod return null, and the exception that Invoke then throws is not
                // caught here.
                typeof(Scenarios).GetMethod(args[0], BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { parameters });
                return 0;
            }
            catch (TargetInvocationException ex)
            {
                Report("error", ex.InnerException.ToString());
                return 1;
            }
        }

        // 1, 2: the welcome page as it opens
        static void start(string[] args)
        {
            Report("title", frame.Text);
            Report("icon", frame.Icon != null ? "yes" : "no");
            Report("logo", Find<Panel>("logo").BackgroundImage != null ? "yes" : "no");
            ComboBox languages = Find<ComboBox>("languageComboBox");
            Report("languages", string.Join("|", languages.Items.Cast<object>()));
            Report("language", languages.Text);
            ReportButtons();
        }

        // 2, 10: choosing Deutsch, the licence page and the help button
        static void language(string[] args)
        {
            ComboBox languages = Find<ComboBox>("languageComboBox");
            // FindIndex yields -1 when no item has the code "DE", and SelectedIndex -1 clears the
            // selection. The pump lets the frame apply the language before the title and the
            // buttons are read.
            languages.SelectedIndex = languages.Items.Cast<Language>().ToList().FindIndex(l => l.langXmlCode == "DE");
            Pump(200);
            Report("title", frame.Text);
            ReportButtons();
            Report("quit", Find<Button>("quitButton").Text);
            Click("button0");
            Report("page", Current.headerLabel().Text);
            Report("agreement", Find<RichTextBox>("licenseInfoRtf").Text.Trim());
            // Calls the frame's protected help handler through reflection, as a click on the
            // title-bar help button would. The test then checks setup.pdf in the sandbox temp
            // folder.
            typeof(Form).GetMethod("OnHelpButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(frame, new object[] { new CancelEventArgs() });
        }

        // 3, 13: install [folder] [ticket|online|later] [allusers|peruser] [licence server]
        static void install(string[] args)
        {
            AcceptTheAgreement();
            // args[1] chooses the licence option: "online" picks the second option with a fixed
            // group and user, "later" picks the third, and anything else is typed as a ticket.
            // args[2] is read in every case, so at least three arguments are needed.
            if (args[1] == "online")
            {
                Click("RB_option2");
                Type("TB_group", "trainers");
                Type("TB_user", "trainer01");
            }
            else if (args[1] == "later")
                Click("RB_option3");
            else
                Type("TB_ticket1", args[1]);   // the whole ticket into the first box
            // Reads the five ticket boxes back, joined by '-'. A ticket typed whole into the first
            // box therefore reads back as the same five groups only if the page spreads it over
            // the boxes.
            Report("ticket", string.Join("-", new[] { 1, 2, 3, 4, 5 }.Select(i => Find<TextBox>("TB_ticket" + i).Text)));
            Next();
            InstallRuntimeIfAsked();
            Next();                              // full installation
            // The licence server page appears only in some runs. Without a fourth argument, its
            // default option is kept.
            if (Current is SpecifyLicenseServerPage)
            {
                if (args.Length > 3)
                {
                    Click("option2RadioButton");
                    Type("serverTextBox", args[3]);
                }
                Next();
            }
            // Any value other than "allusers" chooses the second option.
            Click(args[2] == "allusers" ? "option1RadioButton" : "option2RadioButton");
            Next();
            Type("destFolderTextBox", args[0]);
            Next();
            Report("videos", Current.headerLabel().Text);
            // Both video boxes are cleared, so nothing is downloaded here; the download scenario
            // covers that path.
            Uncheck("CB_copyHydVideos");
            Uncheck("CB_copyPneuVideos");
            Next();
            Click("option2RadioButton");       // no presentations
            Next();
            Click("option2RadioButton");       // no USB driver
            Next();
            Click("option2RadioButton");       // no discovery server
            Next();
            // This page is only sometimes present. Next on it opens the activation wizard, which
            // HandleDialogs reports and closes during the pumps that follow.
            if (Current is OpenCodemeterActivationWizardPage)
            {
                Report("activation", Find<Label>("Label_ticketNumber").Text);
                Next();                          // activate now: the activation wizard opens
            }
            RunInstallPage();
            // Read before Quit. The test checks with IsRunning that the product was started, and
            // the final pump gives it time.
            Report("start", Find<CheckBox>("startAppCheckBox").Visible ? "offered" : "not offered");
            Click("quitButton");
            Pump(500);
        }

        // 4, 5: update through the welcome page (usb, opc: install them); with /x the uninstall
        static void update(string[] args)
        {
            // Skipped when the session opens on another page, as the test expects with /x.
            if (Current is WelcomePage)
            {
                ReportButtons();
                Click("button0");
                // With "back", Previous from the next page must return to the welcome page.
                // OnScreen reports which pages X actually draws, not only which one is Visible.
                if (args.Contains("back"))
                {
                    Click("previousButton");
                    Report("back", OnScreen());
                    Click("button0");
                }
            }
            // Pages are passed in whatever order the wizard shows them, and each header is
            // reported. On the USB driver and discovery server pages, the default choice is
            // reported before any click, and option1 is chosen only when "usb" or "opc" is among
            // the arguments.
            while (!(Current is InstallPage))
            {
                Report("shown", Current.headerLabel().Text);
                if (Current is InstallEasyPortDriverPage || Current is InstallOpcDiscoveryServerPage)
                {
                    string name = Current is InstallEasyPortDriverPage ? "usb" : "opc";
                    Report(name, Find<RadioButton>("option1RadioButton").Checked ? "install" : "skip");
                    if (args.Contains(name))
                        Click("option1RadioButton");
                }
                Next();
            }
            RunInstallPage();
        }

        // 6: networkclient <folder of an installation> <licence server>
        static void networkclient(string[] args)
        {
            AcceptTheAgreement();
            Click("RB_option3");               // decide later
            Next();
            InstallRuntimeIfAsked();
            // The second option here is network client only, so args[0] must already hold an
            // installation.
            Click("option2RadioButton");       // just network client
            Next();
            Type("destFolderTextBox", args[0]);
            Next();
            Click("option2RadioButton");
            Type("serverTextBox", args[1]);
            Next();
            Click("option2RadioButton");       // current user only
            Next();
            // The remaining pages keep their defaults. The install page itself is not clicked; the
            // end is marked by the quit button becoming visible within 60 s.
            while (!(Current is InstallPage))
                Next();
            WaitFor(() => Find<Button>("quitButton").Visible, 60);
            Report("info", Current.infoLabel().Text);
        }

        // 7: install licence server, then Quit into the activation wizard; [version answers...]:
        // a runtime of that version is installed, and its messages get these answers
        static void licenseserver(string[] args)
        {
            // The version is written to the runtime's registry key before the task starts, so the
            // setup finds an installed runtime of that version. Answer names go through
            // Enum.Parse, which is case-sensitive: "OK" and "Yes" work, while an unknown name
            // throws and ends the session with an error report.
            if (args.Length > 0)
            {
                Microsoft.Win32.Registry.SetValue(CmApi.CodeMeterWrapper.RuntimeKey, "Version", args[0]);
                foreach (string answer in args.Skip(1))
                    answers.Enqueue((DialogResult)Enum.Parse(typeof(DialogResult), answer));
            }
            Click("button1");
            // The page is reported both before and after the runtime step. A run that the runtime
            // step sends back to the welcome page can be seen this way and ends there.
            Report("page", Current.GetType().Name);
            InstallRuntimeIfAsked();
            Report("page", Current.GetType().Name);
            if (Current is WelcomePage)
                return;
            Next();
            // Waits up to 60 s for the server install, signalled by an enabled quit button. The
            // one-second pump after Quit keeps the timer running, so the activation wizard is
            // reported and closed.
            WaitFor(() => Find<Button>("quitButton").Enabled, 60);
            Report("result", Current.infoLabel().Text);
            Report("activate", Find<CheckBox>("checkBoxActivateLicense").Visible ? "offered" : "not offered");
            Click("quitButton");
            Pump(1000);
        }

        // 8: activate licence
        static void activate(string[] args)
        {
            // button2 is the third task on the welcome page. The pump gives the activation wizard
            // time to open and be closed by HandleDialogs before the page is read.
            Click("button2");
            InstallRuntimeIfAsked();
            Pump(1000);
            Report("page", Current.GetType().Name);
        }

        // 12: the fingerprint that an install writes: fingerprint <stored SerialP6> <settings' version>
        static void fingerprint(string[] args)
        {
            // Sets the stored value and the settings' version directly, then calls the static
            // writer. The value read back shows what the writer left in the registry.
            Microsoft.Win32.Registry.SetValue(Sandbox.FingerprintKey, "SerialP6", args[0]);
            WizardFrame.hardwareFingerprintVersion = int.Parse(args[1]);
            InstallPage.WriteFluidDrawP6HardwareFingerprint();
            Report("serial", (string)Microsoft.Win32.Registry.GetValue(Sandbox.FingerprintKey, "SerialP6", null));
        }

        // 3: download <folder> [retry] [pause] [quit]: the videos and presentations are fetched,
        // Previous pauses, Next resumes, Quit goes back to the videos, a file that fails its check
        // is fetched again; then the install
        static void download(string[] args)
        {
            // The queued Retry answers the first message box of the session; the test expects that
            // box to be the question about the file that failed its check.
            if (args.Contains("retry"))
                answers.Enqueue(DialogResult.Retry);
            AcceptTheAgreement();
            Click("RB_option3");
            Next();
            InstallRuntimeIfAsked();
            // Default choices are kept on every page before the videos page, except that the
            // folder is typed on the destination page.
            while (!(Current is InstallVideos_HP_Page))
            {
                if (Current is SelectDestinationFolderPage)
                    Type("destFolderTextBox", args[0]);
                Next();
            }
            Report("videos", Current.headerLabel().Text);
            // Click sets Checked to true, so both video sets are chosen whatever their default
            // was.
            Click("CB_copyHydVideos");
            Click("CB_copyPneuVideos");
            Next();
            Report("presentations", Find<RadioButton>("option1RadioButton").Text);
            Click("option1RadioButton");
            Next();
            Report("page", Current.headerLabel().Text);
            // After 1.5 s of downloading, Previous leaves the download page. The names and sizes
            // of the *.part files in the temp folder show what was kept for resuming, and Next
            // returns to the download page.
            if (args.Contains("pause"))
            {
                Pump(1500);
                Click("previousButton");
                Pump(500);
                Report("paused", Current.GetType().Name);
                Report("part", string.Join("|", System.IO.Directory.GetFiles(WizardFrame.GetTempPathAS(), "*.part").Select(f => System.IO.Path.GetFileName(f) + ":" + new System.IO.FileInfo(f).Length)));
                Next();
            }
            // Quit during the download goes back to the videos page, which is reported. The two
            // Next calls then lead through the presentations page back to the download page.
            if (args.Contains("quit"))
            {
                Pump(1500);
                Click("quitButton");
                Pump(500);
                Report("quit", OnScreen());
                Next();
                Next();
            }
            // Allows up to 120 s for every file to finish before the page changes.
            WaitFor(() => !(Current is DownloadFilesPage), 120);
            Report("after", Current.GetType().Name);
            while (!(Current is InstallPage))
                Next();
            RunInstallPage();
        }

        /// <summary>
        /// Clicks button0 on the welcome page, then accepts the agreement; Next leads on from the
        /// licence page only after acceptCheckBox is checked.
        /// </summary>
        static void AcceptTheAgreement()
        {
            Click("button0");
            Click("acceptCheckBox");
            Next();
        }

        /// <summary>
        /// Reports "runtime" only when the runtime page is current, so a missing report means the
        /// page was skipped. The wait ends when any other page is visible, and comparing with the
        /// saved page also covers a return to the welcome page.
        /// </summary>
        static void InstallRuntimeIfAsked()
        {
            if (!(Current is CodeMeterInstallationPage))
                return;
            WizardPage page = Current;
            Report("runtime", "page shown");
            Next();
            WaitFor(() => Current != page, 60);
        }

        /// <summary>
        /// Reports the install page as it is before the click, including its button text
        /// ("Uninstall" under /x). The click goes through the real mouse, and the page is done when
        /// Quit is enabled and the progress bar is hidden, within 120 s.
        /// </summary>
        static void RunInstallPage()
        {
            Report("ready", Current.headerLabel().Text);
            Report("button", Find<Button>("nextButton").Text);
            Report("onscreen", OnScreen());
            ClickOnScreen("nextButton");
            WaitFor(() => Find<Button>("quitButton").Enabled && !Find<ProgressBar>("progressBar").Visible, 120);
            Report("finished", Current.headerLabel().Text);
        }

        static void ReportButtons()
        {
            // The method group Find<Button> looks up each task button on the current page. Only
            // visible buttons are listed, so "A|B|C" means three tasks are shown.
            Report("buttons", string.Join("|", new[] { "button0", "button1", "button2", "button3" }.Select(Find<Button>).Where(b => b.Visible).Select(b => b.Text)));
        }

        static void HandleDialogs()
        {
            // OpenForms is copied to a list because closing a form inside the loop changes the
            // collection. The frame, its pages and hidden forms are left alone.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form == frame || form is WizardPage || !form.Visible)
                    continue;
                // The activation wizard is handled as a user would: its info text is reported with
                // line breaks shown as " / ", activate is clicked, the result is reported, and the
                // form is closed.
                if (form is FluidToolsWizard.WizardFrame)
                {
                    Report("wizard", form.Controls["infoLabel"].Text.Replace(Environment.NewLine, " / "));
                    ((Button)form.Controls["activateButton"]).PerformClick();
                    Report("wizardResult", form.Controls["resultLabel"].Text);
                    form.Close();
                }
                else
                {
                    // Message boxes whose type has the private field msgbox_text are reported by
                    // that text; other forms are reported by their caption. Setting DialogResult
                    // closes the modal form and hands that answer to the code that showed it.
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    Report("message", text != null ? (string)text.GetValue(form) : form.Text);
                    form.DialogResult = answers.Count > 0 ? answers.Dequeue() : DialogResult.OK;
                }
            }
        }

        static WizardPage Current
        {
            // The first visible page among the frame's controls, or null while no page is visible,
            // for example between two pages.
            get { return frame.Controls.OfType<WizardPage>().FirstOrDefault(p => p.Visible); }
        }

        static T Find<T>(string name) where T : Control
        {
            // Waits up to 60 s for a visible page, then searches that page's whole control tree.
            // Single throws when the name is missing or used twice, so names must be unique on the
            // page.
            WaitFor(() => Current != null, 60);
            return (T)Current.Controls.Find(name, true).Single();
        }

        static void Click(string name)
        {
            Control control = Find<Control>(name);
            // Radio buttons and check boxes are set rather than toggled, so a click on a checked
            // box leaves it checked. A control that is not a ButtonBase fails the cast to Button.
            if (control is ButtonBase && !(control is Button))
                ((dynamic)control).Checked = true;
            else
                ((Button)control).PerformClick();
            // Lets the wizard handle the click, including a page change, before the next step
            // looks for controls.
            Pump(200);
        }

        /// <summary>A click where the user sees the control: it lands on the page on screen.</summary>
        static void ClickOnScreen(string name)
        {
            Control control = Find<Control>(name);
            // This is the control's centre in screen coordinates. For example, an 80x24 button
            // whose corner is at screen (100, 200) gives (140, 212). xdotool moves the mouse there
            // and clicks button 1, and the call waits for it to exit.
            System.Drawing.Point point = control.PointToScreen(new System.Drawing.Point(control.Width / 2, control.Height / 2));
            Process.Start("xdotool", "mousemove " + point.X + " " + point.Y + " click 1").WaitForExit();
            Pump(200);
        }

        /// <summary>The pages that X draws (not only the one whose Visible is true).</summary>
        static string OnScreen()
        {
            // Pages without a window handle cannot be drawn, so they are skipped before xwininfo
            // is asked.
            return string.Join("|", frame.Controls.OfType<WizardPage>().Where(p => p.IsHandleCreated && IsViewable(p.Handle)).Select(p => p.GetType().Name));
        }

        static bool IsViewable(IntPtr window)
        {
            // xwininfo prints the window's map state, and IsViewable appears only for a window
            // that is mapped along with all its ancestors.
            var info = new ProcessStartInfo("xwininfo", "-id " + window) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
                return process.StandardOutput.ReadToEnd().Contains("IsViewable");
        }

        static void Uncheck(string name)
        {
            // Unlike Click, this does not pump; the following Next does.
            Find<CheckBox>(name).Checked = false;
        }

        static void Type(string name, string text)
        {
            // Setting Text raises the box's change events as typing would, and the pump lets their
            // handlers run.
            Find<TextBox>(name).Text = text;
            Pump(100);
        }

        static void Next()
        {
            Click("nextButton");
        }

        static Label headerLabel(this WizardPage page)
        {
            // The label may sit in a nested container, hence the recursive search; Single requires
            // exactly one match.
            return (Label)page.Controls.Find("headerLabel", true).Single();
        }

        static Label infoLabel(this WizardPage page)
        {
            return (Label)page.Controls.Find("infoLabel", true).Single();
        }

        static void Report(string name, string value)
        {
            // Appends one line per call to the file named in SCENARIO_REPORT. A null value becomes
            // empty, "\n" becomes " / " and "\r" is dropped, so "a\r\nb" is written as "a / b" and
            // no value breaks its line.
            System.IO.File.AppendAllText(Environment.GetEnvironmentVariable("SCENARIO_REPORT"), name + "=" + (value ?? "").Replace("\n", " / ").Replace("\r", "") + "\n");
        }

        static void WaitFor(Func<bool> condition, int seconds)
        {
            // Polls the condition with a 50 ms pump between checks, so the UI and the dialog timer
            // keep running. Past the limit it throws TimeoutException; WaitFor(c, 60) gives up
            // after at most about 1200 polls.
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("waited " + seconds + " s");
                Pump(50);
            }
        }

        static void Pump(int ms)
        {
            // The do-while calls DoEvents at least once, even for 0 ms. The 10 ms sleeps keep the
            // loop from spinning, so Pump(200) runs DoEvents about twenty times.
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            } while (watch.ElapsedMilliseconds < ms);
        }
    }
}
