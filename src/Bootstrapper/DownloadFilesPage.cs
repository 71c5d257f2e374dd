/*
 * This page downloads the optional hydraulic video, pneumatic video and presentation cab files the
 * user selected. When shown during forward navigation, it appends each selected cab name to the
 * base file-list URL from the settings. It then has a FileListDownloadControl fetch the files into
 * WizardFrame's temp folder. The downloadInProgress flag ties the asynchronous download to the
 * Previous and Quit buttons: they clear it and cancel through the control's
 * CancellationTokenSource, and the awaiting handler then returns without navigating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using EvsaZa;


namespace Bootstrapper
{
    public class DownloadFilesPage : WizardPage
    {
        /// <summary>
        /// True only between the start of the awaited Download and its outcome. Clearing it in
        /// PauseDownload is how the awaiting handler learns that it must not navigate.
        /// </summary>
        bool downloadInProgress=false;

        private FileListDownloadCtrl.FileListDownloadControl fileListDownloadControl;

        public DownloadFilesPage()
        {
            InitializeComponent();
            headerLabel.Text = "~TitleDownloadFiles";
            infoLabel.Text = "~InstructionDownloadFiles";
            // Next is hidden; once the download ends, the visibility handler moves on by itself.
            nextButton.Visible = false;
            fileListDownloadControl.UserAgent = "FluidSIM 6 Setup";
            fileListDownloadControl.Text = "FluidSIM Setup";
            fileListDownloadControl.Text_DownloadFinished = "";

        }

        /// <summary>
        /// Cab names are appended in a fixed order: hydraulic videos, then pneumatic videos, then
        /// presentations. Each selected group contributes every name in its array.
        /// </summary>
        async Task<List<string>> Download()
        {
            fileListDownloadControl.FileListUrl = Properties.Settings.Default.CabFileListUrl;
            if (WizardFrame.installHydVideos)
            {
                foreach(var cabFileName in WizardFrame.videoCabFilesHyd)
                {
                    fileListDownloadControl.FileListUrl += cabFileName + ".cab,";
                }
            }
            if (WizardFrame.installPneuVideos)
            {
                foreach (var cabFileName in WizardFrame.videoCabFilesPneu)
                {
                    fileListDownloadControl.FileListUrl += cabFileName + ".cab,";
                }
            }
            if (WizardFrame.installPresentations)
            {
                foreach (var cabFileName in WizardFrame.presentationCabFiles)
                {
                    fileListDownloadControl.FileListUrl += cabFileName + ".cab,";
                }
            }
            // Drops the final character. Example: a base setting ending "list=" plus the cabs a
            // and b gives "list=a.cab,b.cab," and becomes "list=a.cab,b.cab".
            fileListDownloadControl.FileListUrl = fileListDownloadControl.FileListUrl.Substring(0, fileListDownloadControl.FileListUrl.Length - 1);
            // Files are written to WizardFrame.GetTempPathAS(), and the control's result list is
            // returned unchanged.
            return await fileListDownloadControl.DownloadFiles(WizardFrame.GetTempPathAS());
        }

        /// <summary>
        /// Does nothing unless a download is running. The flag is cleared before Cancel, so it is
        /// already false when the awaiting handler resumes. A failure from Cancel is only traced.
        /// </summary>
        void PauseDownload()
        {
            if (downloadInProgress == false)
                return;
            downloadInProgress = false;
            try
            {
                if (fileListDownloadControl.CancellationTokenSource != null)
                {
                    fileListDownloadControl.CancellationTokenSource.Cancel();
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine("Exception in PauseDownload: " + ex.Message);
            }
        }

        private async void DownloadFilesPage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    // The page is skipped on uninstall and on backward navigation, so returning
                    // through it with Previous does not start a new download.
                    if (WizardFrame.cl_uninstall || !WizardFrame.isNavigationDirNext)
                    {
                        SkipPage();
                        return;
                    }
                    // The page is also skipped when no download is needed or when none of the
                    // three selection flags is set.
                    if (!WizardFrame.downloadCabFiles || (!WizardFrame.installHydVideos && (!WizardFrame.installPneuVideos && !WizardFrame.installPresentations)) )
                    {
                        SkipPage();
                        return;
                    }

                    // Messages are translated on each show, so they follow the language that is
                    // current at that time.
                    fileListDownloadControl.Text_FileListDownloadFailed = WizardFrame.GetTranslation("~MessageNoInternetConnectionAvailable");
                    fileListDownloadControl.Text_File_0_CouldNotBeDownloadedTryAgain = WizardFrame.GetTranslation("~MessageDownloadFailedTryAgain");
                    fileListDownloadControl.Text_DownloadingFile = WizardFrame.GetTranslation("~TitleProgressDownloadingFiles");
                    fileListDownloadControl.Text_CurrentFile = WizardFrame.GetTranslation("~TitleProgressCurrentFile");


                    downloadInProgress = true;
                    var error = await Download();
                    // After a pause, Previous or Quit has already moved on from the click.
                    if (downloadInProgress == false) // Pause was pressed
                    {
                        return;
                    }
                    // A null result shows installVideos_HP_Page and hides this page; any other
                    // result continues as if Next had been clicked.
                    if (error == null)
                    {
                        downloadInProgress = false;
                        WizardFrame.installVideos_HP_Page.Show();
                        Hide();
                        return;
                    }
                    downloadInProgress = false;
                    nextButton_Click(sender, e);
                }
            }
            catch { }
        }

        protected override void previousButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The download is cancelled before navigating back, so it does not keep running
                // behind the previous page.
                PauseDownload();
                base.previousButton_Click(sender, e);
            }
            catch { }
        }

        protected override void quitButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Quit during a download does not quit: it cancels the download and switches to
                // installVideos_HP_Page. Only when idle does the base quit logic run.
                if (downloadInProgress)
                {
                    PauseDownload();
                    WizardFrame.installVideos_HP_Page.Show();
                    Hide();

                }
                else
                {
                    base.quitButton_Click(sender, e);
                }
            }
            catch
            {
            }
        }





        #region Designer Code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileListDownloadControl = new FileListDownloadCtrl.FileListDownloadControl();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.fileListDownloadControl);
            // 
            // fileListDownloadControl1
            // 
            this.fileListDownloadControl.FileListUrl = null;
            this.fileListDownloadControl.Location = new System.Drawing.Point(12, 33);
            this.fileListDownloadControl.MinimumSize = new System.Drawing.Size(400, 150);
            this.fileListDownloadControl.Name = "fileListDownloadControl1";
            this.fileListDownloadControl.Size = new System.Drawing.Size(476, 150);
            this.fileListDownloadControl.TabIndex = 0;
            this.fileListDownloadControl.Text_CurrentFile = "Current file";
            this.fileListDownloadControl.Text_DownloadFinished = "Download finished.";
            this.fileListDownloadControl.Text_DownloadingFile = "Downloading file";
            this.fileListDownloadControl.Text_EmptyFileList = "The list of the files to download was empty!";
            this.fileListDownloadControl.Text_File_0_CouldNotBeDownloadedTryAgain = "The file \'{0}\' could not be downloaded successfully. Try again?";
            this.fileListDownloadControl.Text_FileListDownloadFailed = "Failed to get the list of files to download!";
            this.fileListDownloadControl.Text_FileListUrlMissing = "The Url of the file list is not specified!";
            this.fileListDownloadControl.UserAgent = null;
            // 
            // DownloadFilesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "DownloadFilesPage";
            this.Text = "InstallEasyPortDriverPage";
            this.VisibleChanged += new System.EventHandler(this.DownloadFilesPage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
