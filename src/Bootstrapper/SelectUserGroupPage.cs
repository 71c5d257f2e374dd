/*
 * Asks whether to install for all users or only the current user, and keeps the answer in
 * WizardFrame.allUsersInstallation. The page is skipped for an installed product. Otherwise its
 * texts are translated, and the all-users option is enabled only when EvsaZa.Tools.IsUserAdmin
 * returns true. The radio buttons are then set from the shared flag, and option 1's handler writes
 * each later change back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bootstrapper
{
  public class SelectUserGroupPage : TwoOptionsPage
  {
    private System.ComponentModel.IContainer components;

    public SelectUserGroupPage()
    {
      InitializeComponent();
      headerLabel.Text = "~" + "SelectUserGroup";
      option2RadioButton.Text = "~" + "OptionForUserCurrentlyLoggedInOnly";
    }

    private void SelectUserGroupPage_VisibleChanged(object sender, System.EventArgs e)
    {
      try
      {
        if (Visible)
        {
          if (WizardFrame.productInstalled)
          {
            SkipPage();
          }
          else
          {
            infoLabel.Text = WizardFrame.GetTranslation("~" + "SelectUserGroupInfo").Replace("ProductX", WizardFrame.GetTranslation(WizardFrame.productName));

            option1RadioButton.Text = WizardFrame.GetTranslation("~" + "OptionForAllUsers") +
              "\n\n" + WizardFrame.GetTranslation("~" + "AdministrativePrivilegesAreRequired");

            // only enable options for administrators
            if (EvsaZa.Tools.IsUserAdmin())
            {
              option1RadioButton.Enabled = true;
            }
            else
            {
              option1RadioButton.Enabled = false;
              // Clearing the flag before the buttons are set means a disabled option 1 is never
              // left checked.
              WizardFrame.allUsersInstallation = false;
            }

            // When this changes the check state, option1RadioButton_CheckedChanged writes the same
            // value back into the flag.
            option1RadioButton.Checked = WizardFrame.allUsersInstallation;
            option2RadioButton.Checked = !WizardFrame.allUsersInstallation;
          }
        }
      }
      catch { }
    }

    private void option1RadioButton_CheckedChanged(object sender, EventArgs e)
    {
      // Only option 1 is wired. Both buttons sit in mainPanel, so checking option 2 unchecks
      // option 1, and that change arrives here as false.
      WizardFrame.allUsersInstallation = option1RadioButton.Checked;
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
      // option1RadioButton
      // 
      this.option1RadioButton.CheckedChanged += new System.EventHandler(this.option1RadioButton_CheckedChanged);
      // 
      // SelectUserGroupPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(500, 370);
      this.Name = "SelectUserGroupPage";
      this.Text = "SelectUserGroupPage";
      this.VisibleChanged += new System.EventHandler(this.SelectUserGroupPage_VisibleChanged);
      this.header.ResumeLayout(false);
      this.header.PerformLayout();
      this.footer.ResumeLayout(false);
      this.footer.PerformLayout();
      this.infoPanel.ResumeLayout(false);
      this.mainPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    }
}
