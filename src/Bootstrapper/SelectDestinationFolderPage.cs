/*
 * Lets the user pick the installation folder, using the text box and browse button of
 * SelectFolderPage. On becoming visible, the page skips itself for an installed product or when
 * fullInstallation is off. Otherwise it sets the subfolder name that browsing appends and fills
 * the box from the folder remembered for the current user scope. Previous and Next both store the
 * text back, and Next moves on only when the write permission check passes.
 */
using System;
using System.Windows.Forms;

namespace Bootstrapper
{
  public class SelectDestinationFolderPage : SelectFolderPage
  {
    private System.ComponentModel.IContainer components;

    public SelectDestinationFolderPage()
    {
      InitializeComponent();

      headerLabel.Text = "~" + "SelectDestinationFolderTitle";
      infoLabel.Text = "~" + "SelectDestinationFolderTitleDescription";
    }

    private void SelectDestinationFolderPage_VisibleChanged(object sender, System.EventArgs e)
    {
      try
      {
        if (Visible)
        {
          if (WizardFrame.productInstalled || !WizardFrame.fullInstallation)
          {
            SkipPage();
          }
          else
          {
            additionalPath = WizardFrame.msiInstallDir;

            // Only the last path segment is kept, so "C:\Apps\Tool" gives "Tool". Without a
            // backslash, the whole value is used.
            int pos = additionalPath.LastIndexOf('\\');

            if (pos >= 0)
            {
              additionalPath = additionalPath.Substring(pos + 1);
            }

            // Replace changes nothing when the placeholder is absent.
            infoLabel.Text = infoLabel.Text.Replace("ProductX", WizardFrame.GetTranslation(WizardFrame.productName));
                        
            // Each user scope keeps its own remembered folder, so switching scope shows that
            // scope's last value.
            destFolderTextBox.Text = WizardFrame.allUsersInstallation ? WizardFrame.lastInstalldirAlluser : WizardFrame.lastInstalldirPerUser;
          }
        }
      }
      catch { }
    }

    private void SetInstallDir()
    {
      // Example: " C:\Apps\ " is trimmed to "C:\Apps\" and then becomes "C:\Apps".
      WizardFrame.installdir = destFolderTextBox.Text.Trim().TrimEnd('\\');
   
      if (WizardFrame.allUsersInstallation)
      {
        WizardFrame.lastInstalldirAlluser = WizardFrame.installdir;
      }
      else
      {
        WizardFrame.lastInstalldirPerUser = WizardFrame.installdir;
      }
    }

    protected override void previousButton_Click(object sender, System.EventArgs e)
    {
      // Saving before going back keeps a typed folder for when the user returns to this page.
      SetInstallDir();

      base.previousButton_Click(sender, e);
    }

    protected override void nextButton_Click(object sender, System.EventArgs e)
    {
      SetInstallDir();

      // SetInstallDir runs first so the check sees the trimmed path. On failure the method returns
      // before base.nextButton_Click, and the wizard stays on this page.
      if (!EvsaZa.Tools.HasDirectoryWritePermission(WizardFrame.installdir))
      {
        string caption = WizardFrame.GetTranslation(WizardFrame.productName) + " " + "Setup";
        string simpleQuotedPath = "'" + WizardFrame.installdir + "'";

        // Each '#' in the translated message is replaced by the path in single quotes.
        MessageBox.Show(WizardFrame.GetTranslation("~" +  "MessageFolderCannotBeCreated").Replace("#", simpleQuotedPath), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

        return;
      }

      base.nextButton_Click(sender, e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.header.SuspendLayout();
      this.footer.SuspendLayout();
      this.infoPanel.SuspendLayout();
      this.mainPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // SelectDestinationFolderPage
      // 
      this.VisibleChanged += new System.EventHandler(this.SelectDestinationFolderPage_VisibleChanged);
      this.header.ResumeLayout(false);
      this.header.PerformLayout();
      this.footer.ResumeLayout(false);
      this.footer.PerformLayout();
      this.infoPanel.ResumeLayout(false);
      this.mainPanel.ResumeLayout(false);
      this.mainPanel.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
