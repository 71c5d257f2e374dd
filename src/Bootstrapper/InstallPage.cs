/*
 * Runs the wizard's install or uninstall step. nextButton_Click refuses to start while the product
 * is running, may first remove an existing installation, then starts installAppWorker. That worker
 * extracts the embedded setup MSI and any selected cab files into a temp folder, runs MSI tasks
 * through MSI.RunMsiExecute, and checks file dates afterwards. Meanwhile determineProgressWorker
 * turns the growing MSI log's line count into the progress bar value. The install worker reports
 * codes 1–3 to start that counter or to switch the bar style. Static fields carry the temp path,
 * byte total and once-only flags between the static helpers, and a shortcut-only path creates a
 * desktop link without running MSI.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Text;
using EvsaZa;
using Microsoft.Win32;
using System.Threading;

namespace Bootstrapper
{
    public partial class InstallPage : WizardPage
    {

        /// <summary>
        /// Carried from installAppWorker_DoWork through e.Result to
        /// installAppWorker_RunWorkerCompleted, where ShowErrorDialog picks its text from it.
        /// WRITE_TMPFILE_FAILED covers a failed temp write, a missing cab and the free-space check,
        /// so all three show the same disk-space message.
        /// </summary>
        public enum InstallationResult
        {
            UNKNOWN_ERROR = 0,
            SUCCESSFUL = 1,
            WRITE_TMPFILE_FAILED = 2,
            MSI_RUN_FAILED = 3
        }

        /// <summary>
        /// Read by quitButton_Click to choose between launching the app and closing, or falling
        /// back to the base quit handler. It is set on the worker thread in installAppWorker_DoWork
        /// and in the shortcut-only completion handler.
        /// </summary>
        private bool installationSuccessful;
       

        /// <summary>
        /// Path of the executable offered for launch. After a full install it comes from
        /// DetermineMainExeForStart; on the shortcut-only path it is built directly from
        /// installdir.
        /// </summary>
        private string mainExe;

        /// <summary>
        /// Inserted into the disk-space error message through the "FileX" placeholder. It is
        /// updated before each temp write, so after a failure it names the last file attempted.
        /// </summary>
        private static string lastTmpFile = "";
        /// <summary>
        /// Sum of the extracted MSI size and the copied cab sizes for the current attempt.
        /// InstallProduct requires free space of at least 1.5 times this value; for example, a 400
        /// MB total needs at least 600 MB free on the install drive.
        /// </summary>
        private static long totalMsiAndCabFilesize = 0;
        private static bool msiSizeCounted = false;
        /// <summary>
        /// Static, so installAppWorker writes the hardware fingerprint at most once per process,
        /// even when the user retries the install.
        /// </summary>
        private static bool firstCall = true;

        public InstallPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Installer starten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void nextButton_Click(object sender, EventArgs e)
        {
            // Translated product name. It replaces the literal placeholder word inside several
            // translated messages below.
            string pn = WizardFrame.GetTranslation(WizardFrame.productName);

            try
            {
                // Both values are reset before CopyCabFiles and InstallProduct add to them.
                // Without the reset, a retry would count the earlier attempt's bytes twice.
                totalMsiAndCabFilesize = 0;
                msiSizeCounted = false;

                bool aNewMutexCreated;
                // If a mutex named WizardFrame.productMutexGuid already exists, aNewMutexCreated
                // is false and setup stops with a warning. The handle is only used for this test
                // and is disposed right away.
                Mutex productMutex = new Mutex(true, WizardFrame.productMutexGuid, out aNewMutexCreated);
                productMutex.Dispose();

                if (!aNewMutexCreated)
                {
                    MessageBox.Show(
                        WizardFrame.GetTranslation("~MessagePleaseCloseApplicationBeforeSetup").Replace("FluidDraw", pn),
                        pn + " Setup",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                    return;
                }


                // Separate from the mutex test: any running process with the product's process
                // name also blocks setup.
                Process[] processes = Process.GetProcessesByName(WizardFrame.productProcessName);
                if (processes != null  &&  processes.Length > 0)
                {
                    MessageBox.Show(
                        WizardFrame.GetTranslation("~MessagePleaseCloseApplicationBeforeSetup").Replace("FluidDraw", pn),
                        pn + " Setup",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                    return;
                }


                // Labels auf Installation einstellen
                if (WizardFrame.uninstallProduct)
                {
                    headerLabel.Text = WizardFrame.GetTranslation("~TitleUninstallingFluidDraw").Replace("FluidDraw", pn);
                    infoLabel.Text = WizardFrame.GetTranslation("~UninstallingFluidDrawDescription").Replace("FluidDraw", pn);
                }
                else
                {
                    headerLabel.Text = WizardFrame.GetTranslation("~TitleInstallingFluidDraw").Replace("FluidDraw", pn);
                    infoLabel.Text = WizardFrame.GetTranslation("~InstallingFluidDrawDescription").Replace("FluidDraw", pn);
                }

                // Logfile loeschen
                if (File.Exists(WizardFrame.logFile))
                {
                    // The progress bar is computed from the line count of this log. A leftover log
                    // would make the bar start partly filled.
                    File.Delete(WizardFrame.logFile);
                }


                // Hiding both navigation buttons stops a second start while the worker is running.
                previousButton.Visible = false;
                nextButton.Visible = false;

                // When installing rather than uninstalling, an existing installation is removed
                // first. This happens for a per-user setup, or when cl_remove_first is set, and
                // only if an install directory and an installed version are known. The wizard
                // frame stays hidden while the removal shows its own progress.
                if (!WizardFrame.uninstallProduct
                   && (!WizardFrame.allUsersInstallation || WizardFrame.cl_remove_first)
                   && !String.IsNullOrWhiteSpace(WizardFrame.installdir)
                   && WizardFrame.productInstalled
                   && WizardFrame.installedProductVersion != null)
                {
                    WizardFrame.frame.Hide();
                    int msiResult = MSI.RunMsiExecute(WizardFrame.productGuid, WizardFrame.logFile, MSI.TASK.REMOVE, MSI.MODE.ONLY_PROGRESS, null);
                    WizardFrame.frame.TopMost = true;        // Nach MSI-Installation ist sonst Dialog überdeckt
                    WizardFrame.frame.Show();
                    WizardFrame.frame.Focus();
                    WizardFrame.frame.BringToFront();
                    WizardFrame.frame.TopMost = false;
                    // A failed removal aborts the install. ShowErrorDialog then shows the MSI log
                    // and copies it to the clipboard.
                    if (msiResult != 0)
                    {
                        headerLabel.Text = WizardFrame.GetTranslation("~MessageErrorOccurred");
                        infoLabel.Text = "";
                        ShowErrorDialog(InstallationResult.MSI_RUN_FAILED);
                        return;
                    }

                    // With this flag cleared, InstallProduct takes the fresh INSTALL path with
                    // INSTALLDIR instead of UPDATE.
                    WizardFrame.productInstalled = false;
                }


                // Quit stays disabled until installAppWorker_RunWorkerCompleted enables it again.
                SetQuitButtonEnabledFlag(false);
                progressStatusLabel.Visible = true;
                progressStatusTitleLabel.Visible = true;
                progressBar.Visible = true;
                progressBar.Enabled = true;

                // Installer starten
                installAppWorker.RunWorkerAsync();

            }
            catch
            {
                // Wir ignorieren weitere Fehler einfach so
            }
        }


        /// <summary>
        /// Hier Programm nach Setup-Dialog starten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void quitButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Only after a successful install or link creation: the app may be launched and
                // the frame closed directly. Otherwise the base handler's quit behaviour applies.
                if (installationSuccessful)
                {
                    if (startAppCheckBox.Checked  &&  !string.IsNullOrEmpty(mainExe))
                    {
                        Process.Start(mainExe);
                    }

                    WizardFrame.showCancelDialog = false;

                    // Fenster schließen
                    WizardFrame.frame.Close();
                }
                else
                {                   
                    base.quitButton_Click(sender, e);                
                }
            }
            catch
            {
                // Wir ignorieren weitere Fehler einfach so
            }
        }


        /// <summary>
        /// Stores a hex-encoded hash from WMI.CalcWmiHash as the SerialP6 value, under HKLM for
        /// admins and under HKCU otherwise. A new hash is computed only when no value exists, or
        /// when the stored hash passes CheckWmiHash but its version is below
        /// hardwareFingerprintVersion. A version of 0 or less turns the whole method off. All
        /// registry errors are swallowed.
        /// </summary>
        public static void WriteFluidDrawP6HardwareFingerprint()
        {
            if (WizardFrame.hardwareFingerprintVersion <= 0)
            {
                return;
            }

            bool firstCreation = false;
            string serialP6 = "";
            byte[] hash = new byte[WMI.HashLength];

            bool isAdmin = Tools.IsUserAdmin();
            string keyString;
            if (isAdmin)
            {
                keyString = @"HKEY_LOCAL_MACHINE\SOFTWARE\ValdeVan\FluidDraw";
            }
            else
            {
                keyString = @"HKEY_CURRENT_USER\SOFTWARE\ValdeVan\FluidDraw";
            }

            try { serialP6 = (string)Registry.GetValue(keyString, "SerialP6", ""); }
            catch { }

            if (!String.IsNullOrWhiteSpace(serialP6))
            {
                WMI.HexStringToHash(serialP6, hash);
                // A stored value that fails CheckWmiHash is left untouched. For example, a valid
                // stored version 1 with a required version 2 triggers regeneration; an invalid
                // value does not.
                if (WMI.CheckWmiHash(hash)
                   && WMI.GetVersionOfHash(hash) < WizardFrame.hardwareFingerprintVersion)
                {
                    firstCreation = true;
                }
            }
            else
            {
                firstCreation = true;
            }
            // The parsed buffer is reused as the output buffer for CalcWmiHash, so it is cleared
            // first.
            Array.Clear(hash, 0, hash.Length);


            // A return of 0 from CalcWmiHash counts as success; any other result writes nothing.
            if (firstCreation && WMI.CalcWmiHash(hash, WizardFrame.hardwareFingerprintVersion, 0, null) == 0)
            {
                serialP6 = WMI.HashToHexString(hash);

                // Admins also get the value written through the explicit 64-bit registry view.
                // Registry.SetValue below writes to the process's default view, which differs for
                // a 32-bit process on 64-bit Windows.
                if (isAdmin)
                {
                    try
                    {
                        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                        using (RegistryKey keyLocal = baseKey.CreateSubKey(@"SOFTWARE\ValdeVan\FluidDraw"))
                        {
                            if (keyLocal != null)
                            {
                                keyLocal.SetValue("SerialP6", serialP6);
                            }
                        }
                    }
                    catch { }
                }

                try { Registry.SetValue(keyString, "SerialP6", serialP6); }
                catch { }
            }
        }

        /// <summary>
        /// Extracts the embedded setup.msi into the temp folder, builds the MSI property set,
        /// checks free space and runs INSTALL or UPDATE. For an existing install it then runs
        /// ADD_FEATURE, and finally deletes the temp MSI. msiResult stays -1 whenever MSI is never
        /// run. The result is SUCCESSFUL only when the last MSI run returns 0.
        /// </summary>
        public static InstallationResult InstallProduct(MSI.MODE msiMode, out int msiResult)
        {
            msiResult = -1;
            bool success = true;

            string msiPath = WizardFrame.msiFile;

            try
            {
                msiPath = WizardFrame.GetTempPathAS() + WizardFrame.msiFile;

                // A stale copy from an earlier run is removed. If it still exists after Delete,
                // extraction counts as a temp write failure.
                if (File.Exists(msiPath))
                {
                    File.Delete(msiPath);
                }
                if (File.Exists(msiPath))
                {
                    success = false;
                }
            }
            catch
            {
                success = false;
            }
            // Set even when preparation failed, so the error message names the MSI path.
            lastTmpFile = msiPath;

            // Setup-MSI extrahieren
            if (success)
            {
                try
                {

                    using (Stream source = WizardFrame.GetEmbeddedFileStream("setup.msi"))
                    using (FileStream destination = new FileStream(msiPath, FileMode.Create))
                       source.CopyTo(destination);


                    // The MSI size is only added once per install attempt; nextButton_Click resets
                    // the flag and the total. A second extraction in the same attempt, as after
                    // the repair reinstall, is not counted again.
                    if (!File.Exists(msiPath))
                    {
                        success = false;
                    }
                    else if (!msiSizeCounted)
                    {
                        msiSizeCounted = true;
                        totalMsiAndCabFilesize += new FileInfo(msiPath).Length;
                    }
                }
                catch
                {
                    success = false;
                }
            }
            if (!success)
            {
                return InstallationResult.WRITE_TMPFILE_FAILED;
            }


            // Extraktion hat funktioniert, optionale Parameter fuer MSI-InstallExecuteSequence zusammenstellen
            Dictionary<string, string> props = new Dictionary<string, string>();
            // The remaining entries are passed to the MSI run as public properties. LANGUAGE
            // carries the current UI language code.
            props["LANGUAGE"] = WizardFrame.translationTable.currentLanguage.langXmlCode;

            // Features the user deselected are turned off through these opt-out flags.
            if (!WizardFrame.installHydVideos)
            {
                props["NOVIDEOS_HYD"] = "1";
            }
            if (!WizardFrame.installPneuVideos)
            {
                props["NOVIDEOS_PNEU"] = "1";
            }
            if (!WizardFrame.installPresentations)
            {
                props["NOPRESENTATIONS"] = "1";
            }

            if (!String.IsNullOrWhiteSpace(WizardFrame.cl_auto_updates))
            {
                props["AUTOUPDATES"] = WizardFrame.cl_auto_updates;
            }
            if (!String.IsNullOrWhiteSpace(WizardFrame.cl_proxy))
            {
                props["PROXY"] = WizardFrame.cl_proxy;
            }

            // Non-English languages get a transform, but only if msiLanguages lists that code. For
            // language code C the value is ":C.mst"; the leading colon is the Windows Installer
            // form for a transform stored inside the package.
            if (WizardFrame.translationTable.currentLanguage.twoLetterISOLanguageName != "en"
               && WizardFrame.msiLanguages.Contains(WizardFrame.translationTable.currentLanguage.msiLanguageCode))
            {
                props["TRANSFORMS"] = ":" + WizardFrame.translationTable.currentLanguage.msiLanguageCode + ".mst";
            }

            MSI.TASK msiTask = MSI.TASK.UPDATE;

            string addLocal = null;

            // For an existing installation, a comma list of features to add is built. Each item is
            // prefixed with a comma, and the first comma is cut off below. Example: Hyd videos
            // plus presentations give ",VideosH,Presentations", which becomes
            // "VideosH,Presentations".
            if (WizardFrame.productInstalled)
            {
                // installierte Videos ueber eventuelle neue Videos updaten

                addLocal = "";
                if (WizardFrame.installHydVideos)
                {
                    addLocal += ",VideosH";
                }
                if (WizardFrame.installPneuVideos)
                {
                    addLocal += ",VideosP";
                }
                if (WizardFrame.installPresentations)
                {
                    addLocal += ",Presentations";
                }

                if (!String.IsNullOrWhiteSpace(WizardFrame.cl_auto_updates))
                {
                    addLocal += ",FeatCreateAutomaticUpdatesHKLM";
                    addLocal += ",FeatCreateAutomaticUpdatesHKCU";
                    addLocal += ",FeatRemoveAutomaticUpdatesHKLM";
                    addLocal += ",FeatRemoveAutomaticUpdatesHKCU";
                }

                if (addLocal.Length > 0)
                {
                    addLocal = addLocal.Substring(1);
                }
                else
                {
                    addLocal = null;    // produkt ist katalog only und hat noch nie videos installiert
                }
            }
            else
            {
                // Fresh install. INSTALLDIR sets the target folder, and an empty ALLUSERS value
                // requests a per-user install.
                msiTask = MSI.TASK.INSTALL;
                props["INSTALLDIR"] = WizardFrame.installdir;
                if (!WizardFrame.allUsersInstallation)
                {
                    props["ALLUSERS"] = "";
                }
                // The license servers are joined with a trailing semicolon after each one.
                // Example: servers "a" and "b" give "a;b;".
                if (WizardFrame.codemeterServers.Count > 0)
                {
                    string licServers = "";
                    foreach (string server in WizardFrame.codemeterServers)
                    {
                        licServers = licServers + server + ";";
                    }
                    props["LICSERVER"] = licServers;
                }
            }


            // The log is deleted again so the progress counter starts from zero for this MSI run.
            if (File.Exists(WizardFrame.logFile))
            {
                try
                {
                    File.Delete(WizardFrame.logFile);
                }
                catch
                {
                }
            }


            if (addLocal != null)
            {
                // Bei vorhandener Installation kann dieser Parameter auch bei neuauswahl nicht wieder entfernt werden
                props["NOVIDEOS_HYD"] = "1";
                props["NOVIDEOS_PNEU"] = "1";
                props["NOPRESENTATIONS"] = "1";
            }


            // The first character of installdir is used as the drive letter. Inputs and result are
            // appended to a log file in the temp folder. An empty installdir makes Substring
            // throw, and nothing here catches it, so the exception leaves InstallProduct.
            string fsFileName = Path.GetTempPath() + "free_space_as.log";
            if (File.Exists(fsFileName))
            {
                File.Delete(fsFileName);
            }
            long freeBytesOnDisk = Tools.GetLocalDriveTotalFreeSpace(WizardFrame.installdir.Substring(0, 1), fsFileName);
            try
            {
                string tmpLog = "installdir: " + WizardFrame.installdir + "\n";
                tmpLog += string.Format("freeBytesOnDisk: {0}\n", freeBytesOnDisk);
                tmpLog += string.Format("totalMsiAndCabFilesize: {0}\n", totalMsiAndCabFilesize);

                using (TextWriter tw = File.AppendText(fsFileName))
                {
                    tw.WriteLine(tmpLog);
                }
            }
            catch
            { }
            // Example: 400 MB of MSI and cabs need at least 600 MB free. lastTmpFile is set to the
            // frame's window text, which ShowErrorDialog then puts into the message.
            if (1.5 * totalMsiAndCabFilesize > freeBytesOnDisk)
            {
                lastTmpFile = WizardFrame.frame.Text;
                return InstallationResult.WRITE_TMPFILE_FAILED;
            }


            // The preview handler is removed only when the flag asks for it and the user is an
            // administrator.
            if (WizardFrame.deletePreviewHandler
               && Tools.IsUserAdmin())
            {
                TryToDeletePreviewHandler();
            }


            // MSI-Installation ausfuehren
            msiResult = MSI.RunMsiExecute(msiPath, WizardFrame.logFile, msiTask, msiMode, props);
            // The second run uses the same properties plus ADDLOCAL, and its result replaces
            // msiResult. A failed first run skips it.
            if (msiResult == 0  &&  addLocal != null)
            {
                props.Remove("NOVIDEOS_HYD");
                props.Remove("NOVIDEOS_PNEU");
                props.Remove("NOPRESENTATIONS");
                props["ADDLOCAL"] = addLocal;

                msiResult = MSI.RunMsiExecute(msiPath, WizardFrame.logFile, MSI.TASK.ADD_FEATURE, msiMode, props);
            }


            // The temp MSI is deleted after the MSI runs whatever their outcome. A failed delete
            // is ignored.
            try
            {
                if (File.Exists(msiPath))
                {
                    File.Delete(msiPath);
                }
            }
            catch
            {
            }

            if (msiResult == 0)
            {
                return InstallationResult.SUCCESSFUL;
            }
            else
            {
                return InstallationResult.MSI_RUN_FAILED;
            }
        }


        /// <summary>
        /// Removes Windows Installer product registration keys named by uninstallGuid. For
        /// all-users installs it clears both the HKLM Classes entry and the HKCU entry; for
        /// per-user installs only the HKCU one. The false argument makes a missing key no error,
        /// and nothing happens when uninstallGuid is blank.
        /// </summary>
        private static void DeleteInstallRegEntries()
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(WizardFrame.uninstallGuid))
                {
                    if (WizardFrame.allUsersInstallation)
                    {
                        // Eintrag mit GUID loeschen
                        string uninstallPath = @"Software\Classes\Installer\Products\" + WizardFrame.uninstallGuid;
                        Registry.LocalMachine.DeleteSubKeyTree(uninstallPath, false);
                        // Eintrag mit Hashstring loeschen
                        uninstallPath = @"Software\Microsoft\Installer\Products\" + WizardFrame.uninstallGuid;
                        Registry.CurrentUser.DeleteSubKeyTree(uninstallPath, false);
                    }
                    else
                    {
                        string uninstallPath = @"Software\Microsoft\Installer\Products\" + WizardFrame.uninstallGuid;
                        Registry.CurrentUser.DeleteSubKeyTree(uninstallPath, false);
                    }
                }
            }
            catch
            {
                // Wir ignorieren weitere Fehler einfach so
            }
        }


        /// <summary>
        /// Produkt deinstallieren
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static int UninstallProduct(MSI.MODE mode)
        {
            // The log is cleared so the progress counter measures only this removal.
            if (File.Exists(WizardFrame.logFile))
            {
                try
                {
                    File.Delete(WizardFrame.logFile);
                }
                catch
                {
                }
            }

            // MSI-Installation ausfuehren
            int msiResult = MSI.RunMsiExecute(WizardFrame.productGuid, WizardFrame.logFile, MSI.TASK.REMOVE, mode, null);

            // The registration keys are removed whatever msiResult the removal returned.
            DeleteInstallRegEntries();

            return msiResult;
        }

        /// <summary>
        /// Seite soll angezeigt werden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InstallPage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                string pn = WizardFrame.GetTranslation(WizardFrame.productName);

                // VisibleChanged also fires when the page is hidden, so the labels are set only
                // while it is shown.
                if (Visible)
                {
                    // Labels fuer Installation / Deinstallation einstellen
                    if (WizardFrame.uninstallProduct)
                    {
                        string ButtonUninstall = WizardFrame.GetTranslation("~ButtonUninstall");
                        string ButtonCancel = WizardFrame.GetTranslation("~ButtonCancel");

                        headerLabel.Text = WizardFrame.GetTranslation("~TitleReadyToUninstallFluidDraw").Replace("FluidDraw", pn);
                        // The #1# and #2# placeholders become the button captions in single
                        // quotes, so the text names the buttons exactly as shown.
                        infoLabel.Text = WizardFrame.GetTranslation("~BeginUninstallationDescription")
                                         .Replace("#1#", '\'' + ButtonUninstall + '\'')
                                         .Replace("#2#", '\'' + ButtonCancel + '\'');
                        nextButton.Text = ButtonUninstall;
                        progressStatusLabel.Text = WizardFrame.GetTranslation("~ProgressTextUninstallFiles");
                    }
                    else
                    {
                        headerLabel.Text = WizardFrame.GetTranslation("~TitleReadyToInstallFluidDraw").Replace("FluidDraw", pn);
                        infoLabel.Text = WizardFrame.GetTranslation("~BeginInstallationDescription");
                        nextButton.Text = WizardFrame.GetTranslation("~ButtonInstall");
                        progressStatusLabel.Text = WizardFrame.GetTranslation("~ProgressTextInstallFiles");
                        startAppCheckBox.Text = WizardFrame.GetTranslation("~LaunchAppNow").Replace("FluidDraw", pn);
                    }


                    // nur Shortcut erstellen
                    if (!WizardFrame.fullInstallation)
                    {
                        // Shortcut-only mode starts working as soon as the page appears. All
                        // buttons are hidden until installOnlyShortcutWorker_RunWorkerCompleted
                        // shows Quit again.
                        previousButton.Visible = false;
                        nextButton.Visible = false;
                        quitButton.Visible = false;
                        headerLabel.Text = WizardFrame.GetTranslation("~TitleInstallingFluidDraw").Replace("FluidDraw", pn);
                        infoLabel.Text = WizardFrame.GetTranslation("~InstallingFluidDrawDescription").Replace("FluidDraw", pn);
                        progressBar.Style = ProgressBarStyle.Marquee;
                        progressBar.Visible = true;
                        progressBar.Enabled = true;

                        // Installer starten
                        installOnlyShortcutWorker.RunWorkerAsync();
                    }
                }
            }
            catch
            {
                // Wir ignorieren Fehler beim Anzeigen der Seite
            }
        }


        /// <summary>
        /// Fehlermeldung ausgeben
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private string ShowErrorDialog(InstallationResult result)
        {
            // Shows the error and returns the same text, which the caller puts into infoLabel.
            string caption = WizardFrame.GetTranslation(WizardFrame.productName) + " Setup";
            string errorText;
            if (result == InstallationResult.WRITE_TMPFILE_FAILED)
            {
                // "FileX" is replaced by lastTmpFile, which holds either the temp file last
                // written or the frame title after the free-space check.
                errorText = WizardFrame.GetTranslation("~MessageNotEnoughDiskSpace").Replace("FileX", lastTmpFile);
            }
            else if (result == InstallationResult.MSI_RUN_FAILED)
            {
                errorText = WizardFrame.GetTranslation("~MSI_InstallationFailed");
                try
                {
                    // Only a readable, non-empty log is shown in the text box over the page and
                    // copied to the clipboard. Any failure leaves just the plain failure message.
                    string[] newLines = System.IO.File.ReadAllLines(WizardFrame.logFile);
                    if (newLines != null  &&  newLines.Length > 0)
                    {
                        errorText += "\n\n" + WizardFrame.GetTranslation("~LogFileHasBeenCopiedToClipboard");
                        logFileTextBox.Lines = newLines;
                        logFileTextBox.Visible = true;
                        StringBuilder sb = new StringBuilder();
                        foreach(string s in newLines)
                        {
                            sb.AppendLine(s);
                        }
                        Clipboard.SetText(sb.ToString());
                    }
                }
                catch
                {
                    // Fehler ignorieren
                }
            }
            else
            {
                errorText = WizardFrame.GetTranslation("~MessageAnUnknownErrorHasOccurred");
            }


            // Fehlermeldung ausgeben
            MessageBox.Show(errorText, caption,
               MessageBoxButtons.OK, MessageBoxIcon.Error);

            return errorText;
        }


        /// <summary>
        /// Copies the cab files of each selected group from Support\Msi next to the executable into
        /// the temp folder, and adds each source size to totalMsiAndCabFilesize. It does nothing
        /// when cabs are downloaded instead. A missing cab turns off that group's install flag,
        /// stops that group's loop and makes the result false, but later groups are still copied.
        /// Any exception returns false at once.
        /// </summary>
        public static bool CopyCabFiles()
        {
            if (WizardFrame.downloadCabFiles)
            {
                return true;
            }

            bool success = true;

            try
            {
                string cabPath = Path.Combine(Application.StartupPath, "Support\\Msi");

                if (WizardFrame.installHydVideos)
                {
                    foreach (string cabName in WizardFrame.videoCabFilesHyd)
                    {
                        string cabSrc = Path.Combine(cabPath, cabName + ".cab");
                        string cabTmp = Path.Combine(WizardFrame.GetTempPathAS(), cabName + ".cab");
                        // Set before each copy so a later disk-space message names this file.
                        lastTmpFile = cabTmp;

                        if (File.Exists(cabSrc))
                        {
                            WizardFrame.DeleteFile(cabTmp);
                            File.Copy(cabSrc, cabTmp, true);

                            totalMsiAndCabFilesize += new FileInfo(cabSrc).Length;
                        }
                        else
                        {
                            WizardFrame.installHydVideos = false;
                            success = false;
                            break;
                        }
                    }
                }

                if (WizardFrame.installPneuVideos)
                {
                    foreach (string cabName in WizardFrame.videoCabFilesPneu)
                    {
                        string cabSrc = Path.Combine(cabPath, cabName + ".cab");
                        string cabTmp = Path.Combine(WizardFrame.GetTempPathAS(), cabName + ".cab");
                        lastTmpFile = cabTmp;

                        if (File.Exists(cabSrc))
                        {
                            WizardFrame.DeleteFile(cabTmp);
                            File.Copy(cabSrc, cabTmp, true);
                            totalMsiAndCabFilesize += new FileInfo(cabSrc).Length;
                        }
                        else
                        {
                            WizardFrame.installPneuVideos = false;
                            success = false;
                            break;
                        }
                    }
                }

                if (WizardFrame.installPresentations)
                {
                    foreach (string cabName in WizardFrame.presentationCabFiles)
                    {
                        string cabSrc = Path.Combine(cabPath, cabName + ".cab");
                        string cabTmp = Path.Combine(WizardFrame.GetTempPathAS(), cabName + ".cab");
                        lastTmpFile = cabTmp;

                        if (File.Exists(cabSrc))
                        {
                            WizardFrame.DeleteFile(cabTmp);
                            File.Copy(cabSrc, cabTmp, true);
                            totalMsiAndCabFilesize += new FileInfo(cabSrc).Length;
                        }
                        else
                        {
                            WizardFrame.installPresentations = false;
                            success = false;
                            break;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }


            return success;
        }


        /// <summary>
        /// Deletes the temp copies of every cab in all three lists, selected or not, and then the
        /// temp MSI. Errors are ignored.
        /// </summary>
        public static void DeleteSetupMsiAndCabFiles()
        {
            try
            {
                foreach (string cabName in WizardFrame.videoCabFilesHyd)
                {
                    string cabTmp = Path.Combine(WizardFrame.GetTempPathAS(), cabName + ".cab");
                    WizardFrame.DeleteFile(cabTmp);
                }
                foreach (string cabName in WizardFrame.videoCabFilesPneu)
                {
                    string cabTmp = Path.Combine(WizardFrame.GetTempPathAS(), cabName + ".cab");
                    WizardFrame.DeleteFile(cabTmp);
                }
                foreach (string cabName in WizardFrame.presentationCabFiles)
                {
                    string cabTmp = Path.Combine(WizardFrame.GetTempPathAS(), cabName + ".cab");
                    WizardFrame.DeleteFile(cabTmp);
                }

                // Setup-MSI loeschen
                string msiPath = Path.Combine(WizardFrame.GetTempPathAS(), WizardFrame.msiFile);
                WizardFrame.DeleteFile(msiPath);
            }
            catch
            {
                // Fehler ignorieren
            }
        }


        /// <summary>
        /// Installer Thread soll starten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void installAppWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Progress code 1 starts the log counter, 2 switches the
            // bar to marquee and 3 switches it to blocks. The uninstall path reports SUCCESSFUL
            // whatever the removal returned.
            installationSuccessful = false;

            // deinstallieren
            if (WizardFrame.uninstallProduct)
            {
                installAppWorker.ReportProgress(3);
                installAppWorker.ReportProgress(1);
                UninstallProduct(MSI.MODE.SILENT);
                e.Result = InstallationResult.SUCCESSFUL;
                installationSuccessful = true;
                return;
            }


            // The bar shows marquee during preparation, covering the fingerprint, registry values
            // and cab copy.
            installAppWorker.ReportProgress(2);



            // HT1 v2
            if (firstCall && WizardFrame.hardwareFingerprintVersion > 0)
            {
                firstCall = false;
                WriteFluidDrawP6HardwareFingerprint();
            }



            // For an online license with a group, the default group and, if set, the default user
            // are written under the CurrentUser key shown. Registry errors are ignored.
            if (!String.IsNullOrWhiteSpace(WizardFrame.onlineGroup) && WizardFrame.licenseType == WizardFrame.LicenseType.OnlineLicense)
            {
                try
                {
                    using (RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
                    {
                        var regKey = reg.CreateSubKey(@"SOFTWARE\Zallevia Didactic\RLA6");
                        if (regKey != null)
                        {
                            regKey.SetValue("DefaultGroup", WizardFrame.onlineGroup);
                            regKey.Close();
                        }

                        if (!String.IsNullOrWhiteSpace(WizardFrame.onlineUser))
                        {
                            regKey = reg.CreateSubKey(@"SOFTWARE\Zallevia Didactic\RLA6");
                            if (regKey != null)
                            {
                                regKey.SetValue("DefaultUser", WizardFrame.onlineUser);
                                regKey.Close();
                            }
                        }
                    }
                }
                catch
                {
                    // ignorieren
                }
            }


            // A failed cab copy ends the attempt with the disk-space message.
            if (!CopyCabFiles())
            {
                e.Result = InstallationResult.WRITE_TMPFILE_FAILED;
                return;
            }


            // installieren / updaten
            installAppWorker.ReportProgress(3);
            // Starts the log-line counter for this MSI run.
            installAppWorker.ReportProgress(1);
            int msiResult;
            InstallationResult installResult = InstallProduct(MSI.MODE.SILENT, out msiResult);


            e.Result = installResult;

            // Success also requires CheckInstalledFilesConsistency. If it fails, the product is
            // removed and installed again instead of repaired.
            if (installResult == InstallationResult.SUCCESSFUL  &&  msiResult == 0)
            {
                if (CheckInstalledFilesConsistency())
                {
                    installationSuccessful = true;
                }
                else
                {
                    // repair kann zu korrupten Verzeichnissen fuehren
                    // daher deinstallieren und neu installieren
                    msiResult = MSI.RunMsiExecute(WizardFrame.productGuid, WizardFrame.logFile, MSI.TASK.REMOVE, MSI.MODE.ONLY_PROGRESS, null);
                    // If that removal fails, the temp files are cleaned and the result becomes
                    // MSI_RUN_FAILED.
                    if (msiResult != 0)
                    {
                        DeleteSetupMsiAndCabFiles();
                        e.Result = InstallationResult.MSI_RUN_FAILED;
                        return;
                    }
                    installAppWorker.ReportProgress(2);
                    installAppWorker.ReportProgress(1);
                    // installation state product wieder auf uninstalled setzen
                    WizardFrame.productInstalled = false;
                    // InstallProduct extracts the MSI again here. Because productInstalled was
                    // cleared, it takes the INSTALL path.
                    installResult = InstallProduct(MSI.MODE.SILENT, out msiResult);
                    e.Result = installResult;
                    if (installResult == InstallationResult.SUCCESSFUL  &&  msiResult == 0)
                    {
                        installationSuccessful = true;
                    }
                }
            }


            // Temp MSI and cab copies are removed on both the success and failure paths that reach
            // this point.
            DeleteSetupMsiAndCabFiles();
        }



        /// <summary>
        /// Starten Installer Thread beendet
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void installAppWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reading e.Result throws when DoWork ended with an exception. The catch then turns
            // that case into UNKNOWN_ERROR.
            InstallationResult result = InstallationResult.UNKNOWN_ERROR;
            try
            {
                result = (InstallationResult)e.Result;
            }
            catch
            {
                result = InstallationResult.UNKNOWN_ERROR;
            }

            nextButton.Enabled = true;

            SetQuitButtonEnabledFlag(true);

            // Statusanzeige wieder ausblenden
            progressStatusLabel.Visible = false;
            progressStatusTitleLabel.Visible = false;
            progressBar.Visible = false;
            progressBar.Enabled = false;

            // Quit-Button Text aendern
            quitButton.Text = WizardFrame.GetTranslation("~MenuItemQuit");
            // The "#" placeholder becomes the quoted Quit caption.
            infoLabel.Text = WizardFrame.GetTranslation("~ClickExitToExitWizard").Replace("#", '\'' + quitButton.Text + '\'');


            // Close-Button am caption ausblenden
            WizardFrame.showCancelDialog = false;


            // Ergebnisanzeige
            if (result != InstallationResult.SUCCESSFUL)
            {
                headerLabel.Text = WizardFrame.GetTranslation("~MessageErrorOccurred");
                infoLabel.Text = "";

                string errMsg = ShowErrorDialog(result);
                infoLabel.Text = errMsg;              
            }
            else  // Installation erfolgreich beendet
            {
                // The launch checkbox appears only when DetermineMainExeForStart finds an
                // executable whose version matches this setup.
                if (WizardFrame.startAppAfterInstallation)
                {
                    mainExe = DetermineMainExeForStart();
                    if (mainExe != null)
                    {
                        startAppCheckBox.Checked = WizardFrame.startAppAfterInstallation;
                        startAppCheckBox.Visible = true;
                    }
                }

                headerLabel.Text = WizardFrame.GetTranslation("~CompletedFluidDrawSetup").Replace("FluidDraw", WizardFrame.GetTranslation(WizardFrame.productName));
            }
        }


        /// <summary>
        /// Polls every 333 ms while installAppWorker is busy. Each pass counts the lines of the MSI
        /// log, opened with FileShare.ReadWrite so it can be read while still being written.
        /// Progress is 100 × lines / numOfMsiLogfileLines; for example, 1500 of 3000 expected lines
        /// gives 50. A failed read keeps the previous count.
        /// </summary>
        private void determineProgressWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            double count = 0;

            while (installAppWorker.IsBusy)
            {
                if (File.Exists(WizardFrame.logFile))
                {
                    try
                    {
                        using (FileStream fileStream = File.Open(WizardFrame.logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (StreamReader logStream = new StreamReader(fileStream))
                        {
                            int lineCount = 0;
                            while (!logStream.EndOfStream)
                            {
                                logStream.ReadLine();
                                lineCount++;
                            }
                            count = lineCount;
                        }
                    }
                    catch
                    {
                        // ignore
                    }

                    determineProgressWorker.ReportProgress((int)(100 * count / WizardFrame.numOfMsiLogfileLines));

                    System.Threading.Thread.Sleep(333);
                }
            }
        }

        private void installAppWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // If the counter is still running when code 1 arrives again, as in the reinstall
                // path, RunWorkerAsync throws. The catch ignores it, so the running counter keeps
                // serving.
                if (e.ProgressPercentage == 1)
                {
                    determineProgressWorker.RunWorkerAsync();
                }
                else if (e.ProgressPercentage == 2)
                {
                    progressBar.Style = ProgressBarStyle.Marquee;
                }
                else if (e.ProgressPercentage == 3)
                {
                    progressBar.Style = ProgressBarStyle.Blocks;
                }
            }
            catch
            {
                // ignore
            }
        }

        private void determineProgressWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // The log can grow beyond the expected line count, so the value is clamped to the
                // bar's 0–100 range.
                progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Returns the path of versionFileRelPath under the directory only if that file's
        /// ProductVersion string equals productVersion.ToString(); otherwise it returns null.
        /// Trailing separators are trimmed first, so "C:\App\" and "C:\App" give the same path.
        /// </summary>
        private static string ContainsDirectoryCurrentMainExe(string directory)
        {
            directory = directory.TrimEnd(new char[] { '\\', '/' });

            string versionFilePath = directory + "\\" + WizardFrame.versionFileRelPath;
            if (!File.Exists(versionFilePath))
            {
                return null;
            }
            try
            {
                System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(versionFilePath);
                if (fileVersionInfo != null && WizardFrame.productVersion.ToString().Equals(fileVersionInfo.ProductVersion))
                {
                    return versionFilePath;
                }
            }
            catch
            {
            }

            return null;
        }


        /// <summary>
        /// Looks for a matching executable in installdir, then in the directory stored under HKLM,
        /// then under HKCU, and returns the first match or null. It overwrites
        /// WizardFrame.installdir with each registry value it reads; Registry.GetValue yields null
        /// for a missing key. CheckInstalledFilesConsistency relies on that updated installdir.
        /// </summary>
        private static string DetermineMainExeForStart()
        {
            string versionFilePath = null;

            if (String.IsNullOrWhiteSpace(WizardFrame.versionFileRelPath))
            {
                return null;
            }

            if (!String.IsNullOrWhiteSpace(WizardFrame.installdir))
            {
                versionFilePath = ContainsDirectoryCurrentMainExe(WizardFrame.installdir);
                if (versionFilePath != null)
                {
                    return versionFilePath;
                }
            }


            // installdir aus der Registry bestimmen
            string installdirKey = @"HKEY_LOCAL_MACHINE\" + WizardFrame.regentryInstalldirKey;
            try
            {
                WizardFrame.installdir = (string)Registry.GetValue(installdirKey, WizardFrame.regentryInstalldirValueName, "");
            }
            catch
            {
                // ignore
            }
            if (!String.IsNullOrWhiteSpace(WizardFrame.installdir))
            {
                versionFilePath = ContainsDirectoryCurrentMainExe(WizardFrame.installdir);
                if (versionFilePath != null)
                {
                    return versionFilePath;
                }
            }

            installdirKey = @"HKEY_CURRENT_USER\" + WizardFrame.regentryInstalldirKey;
            try
            {
                WizardFrame.installdir = (string)Registry.GetValue(installdirKey, WizardFrame.regentryInstalldirValueName, "");
            }
            catch
            {
                // ignore
            }
            if (!String.IsNullOrWhiteSpace(WizardFrame.installdir))
            {
                versionFilePath = ContainsDirectoryCurrentMainExe(WizardFrame.installdir);
            }


            return versionFilePath;
        }


        /// <summary>
        /// Passes when checking is off. It fails when no matching executable is found, or when any
        /// listed file that exists was created on a different calendar day than the executable.
        /// Only year, month and day are compared, so 23:59 and 00:01 on the next day differ.
        /// Missing files are skipped, and an exception counts as a pass.
        /// </summary>
        public static bool CheckInstalledFilesConsistency()
        {
            if (!WizardFrame.checkConsistency)
            {
                return true;
            }


            string versionFilePath = DetermineMainExeForStart();
            if (String.IsNullOrWhiteSpace(versionFilePath))
            {
                return false;
            }


            try
            {
                DateTime targetDate = System.IO.File.GetCreationTime(versionFilePath);

                foreach (string relativePath in WizardFrame.checkDateFiles)
                {
                    string filePath = WizardFrame.installdir + "\\" + relativePath;

                    if (File.Exists(filePath))
                    {
                        DateTime fileDate = File.GetCreationTime(filePath);
                        if (targetDate.Year != fileDate.Year ||
                           targetDate.Month != fileDate.Month ||
                           targetDate.Day != fileDate.Day)
                        {
                            return false;
                        }
                    }
                }
            }
            catch
            {
            }

            return true;
        }



        /// <summary>
        /// Shortcut-only work: writes the fingerprint without the firstCall limit and registers the
        /// license servers. It then creates a desktop link named after the product, on the common
        /// desktop for all-users installs and on the user's desktop otherwise, but only if the
        /// executable exists.
        /// </summary>
        private void installOnlyShortcutWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (WizardFrame.hardwareFingerprintVersion > 0)
            {
                WriteFluidDrawP6HardwareFingerprint();
            }


            WizardFrame.AddCodeMeterServersToRuntime(WizardFrame.codemeterServers);


            // Built directly from installdir without the version check that
            // DetermineMainExeForStart applies.
            mainExe = WizardFrame.installdir + "\\" + WizardFrame.versionFileRelPath;

            if (File.Exists(mainExe))
            {
                string ln = WizardFrame.GetTranslation(WizardFrame.productName);
                if (WizardFrame.allUsersInstallation)
                {
                    EvsaZa.Tools.CreateShortcut(mainExe, Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory) + "\\" + ln + ".lnk");
                }
                else
                {
                    EvsaZa.Tools.CreateShortcut(mainExe, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + ln + ".lnk");
                }
            }
        }


        private void installOnlyShortcutWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // installationSuccessful is set only when launching is possible. Otherwise Quit goes
            // through the base handler.
            if (WizardFrame.startAppAfterInstallation  &&  File.Exists(mainExe))
            {
                installationSuccessful = true;
                startAppCheckBox.Checked = WizardFrame.startAppAfterInstallation;
                startAppCheckBox.Visible = true;
            }
            
            progressBar.Visible = false;
            progressBar.Enabled = false;
            headerLabel.Text = WizardFrame.GetTranslation("~CompletedFluidDrawSetup").Replace("FluidDraw", WizardFrame.GetTranslation(WizardFrame.productName));
            infoLabel.Text = WizardFrame.GetTranslation("~NoFilesCopiedOnlyLinkCreated");
            quitButton.Text = WizardFrame.GetTranslation("~MenuItemQuit");
            quitButton.Visible = true;
        }



        /// <summary>
        /// Unregisters and deletes the preview handler helper and DLL under Common Program Files
        /// (x86). It waits for the unregister run before deleting the helper. Everything shares one
        /// try block, so any failure skips the remaining steps silently.
        /// </summary>
        public static void TryToDeletePreviewHandler()
        {
            try
            {
                string commonProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
                string previewHandlerDll = Path.Combine(commonProgramFilesX86, @"FluidTools\FTPreviewHandler.dll");
                string registerPreviewHandlerExe = Path.Combine(commonProgramFilesX86, @"FluidTools\RegisterPreviewHandler.exe");

                if (File.Exists(registerPreviewHandlerExe))
                {
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.CreateNoWindow = true;
                    info.UseShellExecute = true;
                    info.FileName = registerPreviewHandlerExe;
                    info.Arguments = "unregister";
                    using (Process reg = Process.Start(info))
                       reg.WaitForExit();

                    File.Delete(registerPreviewHandlerExe);
                }

                if (File.Exists(previewHandlerDll))
                {
                    File.Delete(previewHandlerDll);
                }
            }
            catch
            {
                // ignore
            }
        }
    }
}
