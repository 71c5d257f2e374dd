/*
 * Wizard page that runs a license server's setup in the background and then offers license
 * activation. Next hides the navigation buttons, disables Quit and starts
 * installLicenseServerWorker. The worker's DoWork runs an executable under Program Files twice and
 * reports success as a bool in e.Result. RunWorkerCompleted restores Quit and shows either a
 * success text with the activation checkbox or an error box. Quit closes the main frame, first
 * opening a separate activation wizard modally when the checkbox is checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvsaZa;

namespace Bootstrapper
{
    /// <summary>
    /// Install License server setup page
    /// </summary>
    public class InstallLicenseServerPage : WizardPage
    {

        #region Windows Form Designer generated code
        /// <summary>
        /// Designer variable
        /// </summary>
        private IContainer components;

        private Label info2Label;
        private ProgressBar progressBar;
        /// <summary>
        /// DoWork and RunWorkerCompleted are wired to this worker in InitializeComponent; it is
        /// started only from nextButton_Click.
        /// </summary>
        private BackgroundWorker installLicenseServerWorker;
        private Label progressStatusTitleLabel;
        /// <summary>
        /// Checked by default but hidden until a successful run; it decides whether Quit opens the
        /// activation wizard.
        /// </summary>
        private CheckBox checkBoxActivateLicense;
        private Label activateLicenseInfoTxt;
        #endregion

        //-----------------------------------------------------------------------------
        /// <summary>
        /// constructor
        /// </summary>
        public InstallLicenseServerPage()
        {
            helpId = null;
            InitializeComponent();
            headerLabel.Text = "~ButtonInstallLicenseServer";
            infoLabel.Text = "~InstallLicenseServerInfoText";
        }

        //-----------------------------------------------------------------------------
        private void InstallLicenseServerPage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    // The translated Next caption is wrapped in single quotes and substituted for
                    // '#' in the continue instruction.
                    string buttonName = "'" + WizardFrame.GetTranslation("~ButtonNext") + "'";
                    info2Label.Text = WizardFrame.GetTranslation("~ClickOnNextToContinueSetup").Replace("#", buttonName);

                    // remove trailing dots
                    checkBoxActivateLicense.Text = WizardFrame.GetTranslation("~ButtonActivateLicense").TrimEnd('.');
                }
            }
            catch {}
        }


        //-----------------------------------------------------------------------------
        /// <summary>
        /// go to next setup stage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void nextButton_Click(object sender, EventArgs e)
        {
            try
            {
                info2Label.Text = "";
                progressStatusTitleLabel.Text = WizardFrame.GetTranslation("~InfoInstallingLicenseServer");
                progressStatusTitleLabel.Visible = true;

                // Hiding Previous and Next and disabling Quit keeps the user from leaving or
                // restarting the page while the worker runs; RunWorkerAsync throws if called again
                // while the worker is busy.
                previousButton.Visible   = false;
                nextButton.Visible       = false;
                SetQuitButtonEnabledFlag(false);

                progressBar.Visible      = true;
                progressBar.Enabled      = true;
                progressStatusTitleLabel.Enabled = true;
                // The call returns at once, and the page stays in this busy state until
                // installLicenseServerWorker_RunWorkerCompleted runs.
                installLicenseServerWorker.RunWorkerAsync(null);
            }
            catch {}
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// close current setup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void quitButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The flag is cleared first, so it is already false when WizardFrame.frame.Close
                // runs at the end, on both the activate path and the plain quit path.
                WizardFrame.showCancelDialog = false;
                if (checkBoxActivateLicense.Checked)
                {
                    WizardFrame.frame.Hide();

                    // The activation wizard takes the current language and is shown modally while
                    // the main frame is hidden; the using block disposes it once it closes.
                    using (FluidToolsWizard.WizardFrame wizardFrame = new FluidToolsWizard.WizardFrame())
                    {
                        wizardFrame.StartLang = WizardFrame.translationTable.currentLanguage.langXmlCode;
                        wizardFrame.StartPosition = FormStartPosition.CenterScreen;

                        if (!String.IsNullOrWhiteSpace(WizardFrame.ticket))
                        {
                            // The static ticket list is cleared before adding, so the activation
                            // wizard sees only the ticket entered in this setup; with a blank
                            // ticket the list is left as it was.
                            FluidToolsWizard.WizardFrame.ticketIds.Clear();
                            FluidToolsWizard.WizardFrame.ticketIds.Add(WizardFrame.ticket);
                        }

                        if (WizardFrame.isFluidsimInstallation)
                        {
                            wizardFrame.CalledFromFluidSIM = true;
                        }

                        if (WizardFrame.isHelpPdfEmbedded)
                        {
                            wizardFrame.HelpDelegate = new FluidToolsWizard.WizardFrame.HelpDelegateType(WizardFrame.HelpCallbackFn);
                        }

                        wizardFrame.ShowDialog();
                    }
                }

                WizardFrame.frame.Close();
            }
            catch {}
        }

        //-----------------------------------------------------------------------------
        private void installLicenseServerWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // e.Result starts as false, so every early return and any caught exception report
            // failure; only reaching the end sets it to true.
            e.Result = false;

            try
            {
                // ProgramW6432 gives the 64-bit Program Files folder even to a 32-bit process;
                // when it is unset or empty, SpecialFolder.ProgramFiles is used instead.
                string programFilesFolder = Environment.GetEnvironmentVariable("ProgramW6432");

                if (string.IsNullOrEmpty(programFilesFolder))
                {
                    programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                }

                string clPathAndName = programFilesFolder + @"\CodeMeter\Runtime\bin\CodeMeter.exe";

                if (!System.IO.File.Exists(clPathAndName))
                {
                    return;
                }

                string clParameters = "/s";
                // The executable is started twice with different argument sets, the second time
                // only after the first returns 0; any nonzero value from Tools.StartProcess ends
                // the run as a failure.
                if (Tools.StartProcess(clPathAndName, clParameters, true, int.MaxValue) != 0)
                {
                    return;
                }

                clParameters = "/i /n+";
                if (Tools.StartProcess(clPathAndName, clParameters, true, int.MaxValue) != 0)
                {
                    return;
                }

                e.Result = true;
            }
            catch {}
        }

        //-----------------------------------------------------------------------------
        private void installLicenseServerWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork finishes; Quit is re-enabled and relabelled while Previous and
            // Next stay hidden, so Quit is the only button left.
            SetQuitButtonEnabledFlag(true);
            progressBar.Visible    = false;
            progressBar.Enabled    = false;
            progressStatusTitleLabel.Visible = false;
            quitButton.Text        = WizardFrame.GetTranslation("~MenuItemQuit");

            bool result = false;

            try
            {
                // The cast sits in its own try so that a null or non-bool e.Result leaves result
                // false and takes the error branch.
                result = (bool)e.Result;
            }
            catch {}

            if (result)
            {
                infoLabel.Text = WizardFrame.GetTranslation("~MessageInstallationSuccessfullyCompleted");
                // Only on success do the activation checkbox and its explanation become visible.
                checkBoxActivateLicense.Visible = true;
                activateLicenseInfoTxt.Visible  = true;
            }
            else
            {
                MessageBox.Show(WizardFrame.GetTranslation("~MessageAnUnknownErrorHasOccurred"), WizardFrame.GetTranslation(WizardFrame.productName) + " Setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
                infoLabel.Text = WizardFrame.GetTranslation("~MessageAnUnknownErrorHasOccurred");
            }
        }

        #region internal helper methods

        //-----------------------------------------------------------------------------
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.info2Label = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.installLicenseServerWorker = new System.ComponentModel.BackgroundWorker();
            this.progressStatusTitleLabel = new System.Windows.Forms.Label();
            this.checkBoxActivateLicense = new System.Windows.Forms.CheckBox();
            this.activateLicenseInfoTxt = new System.Windows.Forms.Label();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.activateLicenseInfoTxt);
            this.mainPanel.Controls.Add(this.checkBoxActivateLicense);
            this.mainPanel.Controls.Add(this.progressStatusTitleLabel);
            this.mainPanel.Controls.Add(this.progressBar);
            this.mainPanel.Controls.Add(this.info2Label);
            // 
            // info2Label
            // 
            this.info2Label.Location = new System.Drawing.Point(12, 21);
            this.info2Label.Name = "info2Label";
            this.info2Label.Size = new System.Drawing.Size(476, 95);
            this.info2Label.TabIndex = 1;
            this.info2Label.Text = "~ClickOnNextToContinueSetup";
            // 
            // progressBar
            // 
            this.progressBar.Enabled = false;
            this.progressBar.Location = new System.Drawing.Point(12, 182);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(476, 20);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 13;
            this.progressBar.Visible = false;
            // 
            // installLicenseServerWorker
            // 
            this.installLicenseServerWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.installLicenseServerWorker_DoWork);
            this.installLicenseServerWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.installLicenseServerWorker_RunWorkerCompleted);
            // 
            // progressStatusTitleLabel
            // 
            this.progressStatusTitleLabel.Location = new System.Drawing.Point(12, 154);
            this.progressStatusTitleLabel.Name = "progressStatusTitleLabel";
            this.progressStatusTitleLabel.Size = new System.Drawing.Size(208, 23);
            this.progressStatusTitleLabel.TabIndex = 15;
            this.progressStatusTitleLabel.Text = "~LabelProgressStatus";
            this.progressStatusTitleLabel.Visible = false;
            // 
            // checkBoxActivateLicense
            // 
            this.checkBoxActivateLicense.AutoSize = true;
            this.checkBoxActivateLicense.Checked = true;
            this.checkBoxActivateLicense.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxActivateLicense.Location = new System.Drawing.Point(15, 57);
            this.checkBoxActivateLicense.Name = "checkBoxActivateLicense";
            this.checkBoxActivateLicense.Size = new System.Drawing.Size(140, 17);
            this.checkBoxActivateLicense.TabIndex = 16;
            this.checkBoxActivateLicense.Text = "~ButtonActivateLicense";
            this.checkBoxActivateLicense.UseVisualStyleBackColor = true;
            this.checkBoxActivateLicense.Visible = false;
            // 
            // activateLicenseInfoTxt
            // 
            this.activateLicenseInfoTxt.Location = new System.Drawing.Point(12, 83);
            this.activateLicenseInfoTxt.Name = "activateLicenseInfoTxt";
            this.activateLicenseInfoTxt.Size = new System.Drawing.Size(476, 45);
            this.activateLicenseInfoTxt.TabIndex = 17;
            this.activateLicenseInfoTxt.Text = "~ActivateLicenseInfoText";
            this.activateLicenseInfoTxt.Visible = false;
            // 
            // InstallLicenseServerPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "InstallLicenseServerPage";
            this.Text = "InstallLicenseServerPage";
            this.VisibleChanged += new System.EventHandler(this.InstallLicenseServerPage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
