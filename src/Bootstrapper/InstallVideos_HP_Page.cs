/*
 * This page uses two independent check boxes to choose whether to install hydraulic and pneumatic
 * video cab files. At construction each set is checked under Support\Msi beside the executable. A
 * missing set turns its install flag off and sets WizardFrame.downloadCabFiles, so when the page
 * is shown, both labels switch to download wording. Each check box writes directly to its
 * WizardFrame flag, and DownloadFilesPage reads these flags to build its file list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Bootstrapper
{
    public class InstallVideos_HP_Page : WizardPage
    {

        // Required designer variable.
        private IContainer components = null;
        private CheckBox CB_copyHydVideos;
        private CheckBox CB_copyPneuVideos;


        public InstallVideos_HP_Page()
        {
            InitializeComponent();
            headerLabel.Text = "~TitleCopyFilmFiles";
            infoLabel.Text = "~InstructionCopyHydPneuFilmFiles";
            // The two sets are checked separately, but a missing file in either one sets the
            // shared downloadCabFiles flag, so both check boxes then use the download texts.
            if (!AreHydVideoFilesAvailable())
            {
                WizardFrame.installHydVideos = false;
                WizardFrame.downloadCabFiles = true;
            }
            if (!ArePneuVideoFilesAvailable())
            {
                WizardFrame.installPneuVideos = false;
                WizardFrame.downloadCabFiles = true;
            }
        }

        /// <summary>
        /// Example: for the entries h1 and h2, both "&lt;StartupPath&gt;\Support\Msi\h1.cab" and
        /// "...\h2.cab" must exist. An empty list, a missing file or any exception returns false.
        /// ArePneuVideoFilesAvailable applies the same rule to videoCabFilesPneu.
        /// </summary>
        bool AreHydVideoFilesAvailable()
        {
            try
            {
                if (WizardFrame.videoCabFilesHyd.Length == 0)
                    return false;
                string msiFolder = Path.Combine(Application.StartupPath, "Support\\Msi");
                foreach (string cab in WizardFrame.videoCabFilesHyd)
                {
                    if (!File.Exists(Path.Combine(msiFolder, cab + ".cab")))
                        return false;
                }
            }
            catch { return false; }
            return true;
        }

        bool ArePneuVideoFilesAvailable()
        {
            try
            {
                if (WizardFrame.videoCabFilesPneu.Length == 0)
                    return false;
                string msiFolder = Path.Combine(Application.StartupPath, "Support\\Msi");
                foreach (string cab in WizardFrame.videoCabFilesPneu)
                {
                    if (!File.Exists(Path.Combine(msiFolder, cab + ".cab")))
                        return false;
                }
            }
            catch { return false; }
            return true;
        }



        private void InstallVideos_HP_Page_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    if (WizardFrame.cl_uninstall)
                    {
                        // On uninstall both flags are cleared before skipping, so no video
                        // download is selected.
                        WizardFrame.installHydVideos = WizardFrame.installPneuVideos = false;
                        SkipPage();
                        return;
                    }
                    if (WizardFrame.downloadCabFiles)
                    {
                        headerLabel.Text = WizardFrame.GetTranslation("~TitleDownloadFilmFiles");
                        // The literals 4300, 2600 and 1700 replace the "#0#" placeholder in their
                        // translated strings.
                        infoLabel.Text = WizardFrame.GetTranslation("~InstructionDownloadFilmFiles").Replace("#0#", "4300");
                        CB_copyHydVideos.Text = WizardFrame.GetTranslation("~TitleDownloadHydVideos").Replace("#0#", "2600");
                        CB_copyPneuVideos.Text = WizardFrame.GetTranslation("~TitleDownloadPneuVideos").Replace("#0#", "1700");
                    }
                    // Setting Checked raises CheckedChanged only when the value changes, and the
                    // handler then writes back the same value it was given.
                    CB_copyHydVideos.Checked = WizardFrame.installHydVideos;
                    CB_copyPneuVideos.Checked = WizardFrame.installPneuVideos;
                }
            }
            catch { }
        }


        /// <summary>
        /// The handler keeps installHydVideos equal to the check box, so the selection holds even
        /// if the page is never shown again.
        /// </summary>
        private void CB_copyHydVideos_CheckedChanged(object sender, EventArgs e)
        {
            WizardFrame.installHydVideos = CB_copyHydVideos.Checked;
        }

        private void CB_copyPneuVideos_CheckedChanged(object sender, EventArgs e)
        {
            WizardFrame.installPneuVideos = CB_copyPneuVideos.Checked;
        }





        #region Designer Generated Code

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
            this.CB_copyHydVideos = new System.Windows.Forms.CheckBox();
            this.CB_copyPneuVideos = new System.Windows.Forms.CheckBox();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.CB_copyPneuVideos);
            this.mainPanel.Controls.Add(this.CB_copyHydVideos);
            // 
            // CB_copyHydVideos
            // 
            this.CB_copyHydVideos.AutoSize = true;
            this.CB_copyHydVideos.Location = new System.Drawing.Point(46, 33);
            this.CB_copyHydVideos.Name = "CB_copyHydVideos";
            this.CB_copyHydVideos.Size = new System.Drawing.Size(128, 17);
            this.CB_copyHydVideos.TabIndex = 1;
            this.CB_copyHydVideos.Text = "~TitleCopyHydVideos";
            this.CB_copyHydVideos.UseVisualStyleBackColor = true;
            this.CB_copyHydVideos.CheckedChanged += new System.EventHandler(this.CB_copyHydVideos_CheckedChanged);
            // 
            // CB_copyPneuVideos
            // 
            this.CB_copyPneuVideos.AutoSize = true;
            this.CB_copyPneuVideos.Location = new System.Drawing.Point(46, 129);
            this.CB_copyPneuVideos.Name = "CB_copyPneuVideos";
            this.CB_copyPneuVideos.Size = new System.Drawing.Size(134, 17);
            this.CB_copyPneuVideos.TabIndex = 2;
            this.CB_copyPneuVideos.Text = "~TitleCopyPneuVideos";
            this.CB_copyPneuVideos.UseVisualStyleBackColor = true;
            this.CB_copyPneuVideos.CheckedChanged += new System.EventHandler(this.CB_copyPneuVideos_CheckedChanged);
            // 
            // InstallVideos_HP_Page
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "InstallVideos_HP_Page";
            this.Text = "LicenseAgreementPage";
            this.VisibleChanged += new System.EventHandler(this.InstallVideos_HP_Page_VisibleChanged);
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
        #endregion
    }
}
