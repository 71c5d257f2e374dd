/*
 * This two-option page lets the user choose whether to install the presentation cab files. At
 * construction it checks that every cab in WizardFrame.presentationCabFiles exists under
 * Support\Msi beside the executable. If the list is empty or any file is missing, it turns
 * presentations off and sets downloadCabFiles, and the page then shows download wording instead.
 * The radio buttons follow WizardFrame.installPresentations both ways: the shown state is loaded
 * from it, and option 1's CheckedChanged writes back to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Bootstrapper
{
    public class InstallPresentationsPage : TwoOptionsPage
    {
        public InstallPresentationsPage()
        {
            InitializeComponent();
            headerLabel.Text = "~TitleExtendedPresentations";
            infoLabel.Text = "~InstructionExtendedPresentations";
            option1RadioButton.Text = "~OptionPresentations";
            option2RadioButton.Text = "~OptionDoNotCopyPresentations";
            if (!ArePresentationFilesAvailable())
            {
                // downloadCabFiles is shared with the video page, and either page can set it. Once
                // set, it stays true here.
                WizardFrame.installPresentations = false;
                WizardFrame.downloadCabFiles = true;
            }
        }

        /// <summary>
        /// Example: for the entries p1 and p2, both "&lt;StartupPath&gt;\Support\Msi\p1.cab" and
        /// "...\p2.cab" must exist. An empty list, a missing file or any exception, such as a null
        /// array, returns false.
        /// </summary>
        bool ArePresentationFilesAvailable()
        {
            try
            {
                if (WizardFrame.presentationCabFiles.Length == 0)
                    return false;
                string msiFolder = Path.Combine(Application.StartupPath, "Support\\Msi");
                foreach (string cab in WizardFrame.presentationCabFiles)
                {
                    if (!File.Exists(Path.Combine(msiFolder, cab + ".cab")))
                        return false;
                }
            }
            catch { return false; }
            return true;
        }

        private void InstallPresentationsPage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    // On uninstall the flag is cleared before skipping, so DownloadFilesPage sees
                    // no presentations selected.
                    if (WizardFrame.cl_uninstall)
                    {
                        WizardFrame.installPresentations = false;
                        SkipPage();
                        return;
                    }
                    if (WizardFrame.downloadCabFiles)
                    {
                        headerLabel.Text = WizardFrame.GetTranslation("~TitleDownloadAdditionalDidacticsMaterial");
                        // The literal "62" is substituted for the "#0#" placeholder in the
                        // translated instruction.
                        infoLabel.Text = WizardFrame.GetTranslation("~InstructionDownloadAdditionalDidacticsMaterial").Replace("#0#", "62");
                        option1RadioButton.Text = WizardFrame.GetTranslation("~OptionDownloadPresentations");
                        option2RadioButton.Text = WizardFrame.GetTranslation("~OptionDontDownloadPresentations");
                    }
                    // The radio buttons are set from the shared flag on every show, so they
                    // reflect any change made elsewhere since the last visit.
                    option1RadioButton.Checked = WizardFrame.installPresentations;
                    option2RadioButton.Checked = !WizardFrame.installPresentations;
                }
            }
            catch { }
        }

        /// <summary>
        /// Only option 1 is wired: its Checked value alone sets the flag.
        /// </summary>
        private void option1RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            WizardFrame.installPresentations = option1RadioButton.Checked;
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
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // option1RadioButton
            // 
            this.option1RadioButton.CheckedChanged += new System.EventHandler(this.option1RadioButton_CheckedChanged);
            // 
            // InstallPresentationsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "InstallPresentationsPage";
            this.VisibleChanged += new System.EventHandler(this.InstallPresentationsPage_VisibleChanged);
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
