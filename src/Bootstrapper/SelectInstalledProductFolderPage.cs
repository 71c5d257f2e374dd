/*
 * Folder-selection page that accepts a folder only if that folder, or its parent, contains the
 * file at WizardFrame.versionFileRelPath. On success it stores the accepted folder in
 * WizardFrame.installdir and advances through the base Next handler. Otherwise it shows an error
 * box and the page stays open.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Bootstrapper
{
    public partial class SelectInstalledProductFolderPage : SelectFolderPage
    {
        public SelectInstalledProductFolderPage()
        {
            InitializeComponent();
            this.headerLabel.Text = "~TitleSelectProgramFolder";
            this.infoLabel.Text = "~PleaseLocateExistingNetworkFolder";
        }

        protected override void nextButton_Click(object sender, EventArgs e)
        {
            bool isInstallationAvailable = false;
            try
            {
                // Trailing backslashes are stripped so the appended separator is not doubled. For
                // example, "C:\App\" becomes "C:\App", and the checked path is "C:\App\" followed
                // by versionFileRelPath.
                string folderName = destFolderTextBox.Text.Trim().TrimEnd('\\');
                if (File.Exists(folderName + "\\" + WizardFrame.versionFileRelPath))
                {
                    WizardFrame.installdir = folderName;
                    isInstallationAvailable = true;
                }
                else
                {
                    // The check falls back to the parent folder, so choosing a subfolder such as
                    // "C:\App\bin" still resolves to "C:\App". Any exception from a malformed path
                    // is swallowed by the empty catch and counts as no installation found.
                    folderName = Path.GetFullPath(folderName + "\\..");
                    if (File.Exists(folderName + "\\" + WizardFrame.versionFileRelPath))
                    {
                        WizardFrame.installdir = folderName;
                        isInstallationAvailable = true;
                    }
                }
            }
            catch {}

            if(isInstallationAvailable)
            {
                base.nextButton_Click(sender, e);
            }
            else
            {
                string str = WizardFrame.GetTranslation(WizardFrame.productName);
                // The translated product name replaces the literal product word in the translated
                // message and also titles the box.
                MessageBox.Show(WizardFrame.GetTranslation("~MessageNoValidInstallationOfFluidDrawInSelectedFolder").Replace("FluidDraw", str), str + " Setup", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
