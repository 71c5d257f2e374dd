/*
 * Lets the user choose between a license server on the same subnet and one typed into a text box.
 * The page is skipped for an installed product or when codeMeterNeeded is off. lastServersString
 * remembers the typed servers while option 1 is selected, so choosing option 2 again restores
 * them. Next passes WizardFrame.licenseServersString to AddCodemeterServers before moving on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bootstrapper
{
  public class SpecifyLicenseServerPage : TwoOptionsPage
  {
    private System.ComponentModel.IContainer components;
    private string lastServersString = "";
    private TextBox serverTextBox;
    private Label serverLabel;

    public SpecifyLicenseServerPage()
    {
      InitializeComponent();

      headerLabel.Text = "~" + "SpecifyLicenseServer";

      option1RadioButton.Text = "~" + "LicenseServerSameSubnet";
      option2RadioButton.Text = "~" + "LicenseServerDifferentSubnet";

      lastServersString = WizardFrame.licenseServersString;
    }

    private void SpecifyLicenseServerPage_VisibleChanged(object sender, System.EventArgs e)
    {
      try
      {
        if (Visible)
        {
          if (WizardFrame.productInstalled || !WizardFrame.codeMeterNeeded)
          {
            SkipPage();
          }
          else
          {
            // A non-empty stored server string selects option 2 and shows the string. Otherwise
            // option 1 stays selected, since TwoOptionsPage checks it by default.
            if (!string.IsNullOrEmpty(WizardFrame.licenseServersString))
            {
              option2RadioButton.Checked = true;
              serverTextBox.Enabled = true;
              serverTextBox.Text = WizardFrame.licenseServersString;
            }

            infoLabel.Text = WizardFrame.GetTranslation("~SpecifyLicenseServerInfo2").Replace("FluidDraw",  WizardFrame.GetTranslation(WizardFrame.productName));
          }
        }
      }
      catch { }
    }

    protected override void nextButton_Click(object sender, EventArgs e)
    {
      if (option2RadioButton.Checked)
      {
        // Only option 2 takes the typed text. Otherwise the stored string is passed on as it is.
        lastServersString = WizardFrame.licenseServersString = serverTextBox.Text;
      }

      WizardFrame.AddCodemeterServers(WizardFrame.licenseServersString);

      base.nextButton_Click(sender, e);
    }

    private void option1RadioButton_CheckedChanged(object sender, EventArgs e)
    {
      // The text box and label are usable only while option 2 is checked.
      serverTextBox.Enabled = option2RadioButton.Checked;
      serverLabel.Enabled = option2RadioButton.Checked;

      // Choosing option 1 first saves the typed text, then clears the box, the shared string and
      // the server list.
      if (option1RadioButton.Checked)
      {
        lastServersString = serverTextBox.Text;
        serverTextBox.Text = "";
        WizardFrame.licenseServersString = "";
        WizardFrame.codemeterServers.Clear();
      }
      else
      {
        // Chained assignment: the remembered text goes both into the box and into the shared
        // string.
        serverTextBox.Text =
          WizardFrame.licenseServersString = lastServersString;
      }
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
      this.serverLabel = new System.Windows.Forms.Label();
      this.serverTextBox = new System.Windows.Forms.TextBox();
      this.header.SuspendLayout();
      this.footer.SuspendLayout();
      this.infoPanel.SuspendLayout();
      this.mainPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // option2RadioButton
      // 
      this.option2RadioButton.Location = new System.Drawing.Point(46, 102);
      this.option2RadioButton.Size = new System.Drawing.Size(442, 37);
      // 
      // option1RadioButton
      // 
      this.option1RadioButton.Size = new System.Drawing.Size(442, 37);
      this.option1RadioButton.CheckedChanged += new System.EventHandler(this.option1RadioButton_CheckedChanged);
      // 
      // mainPanel
      // 
      this.mainPanel.Controls.Add(this.serverTextBox);
      this.mainPanel.Controls.Add(this.serverLabel);
      this.mainPanel.Controls.SetChildIndex(this.serverLabel, 0);
      this.mainPanel.Controls.SetChildIndex(this.serverTextBox, 0);
      this.mainPanel.Controls.SetChildIndex(this.option1RadioButton, 0);
      this.mainPanel.Controls.SetChildIndex(this.option2RadioButton, 0);
      // 
      // serverLabel
      // 
      this.serverLabel.AutoSize = true;
      this.serverLabel.Enabled = false;
      this.serverLabel.Location = new System.Drawing.Point(110, 156);
      this.serverLabel.Name = "serverLabel";
      this.serverLabel.Size = new System.Drawing.Size(138, 13);
      this.serverLabel.TabIndex = 1;
            this.serverLabel.Text = "~IP_AddressOrServerName";
      this.serverLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // serverTextBox
      // 
      this.serverTextBox.Enabled = false;
      this.serverTextBox.Location = new System.Drawing.Point(254, 153);
      this.serverTextBox.Name = "serverTextBox";
      this.serverTextBox.Size = new System.Drawing.Size(236, 20);
      this.serverTextBox.TabIndex = 2;
      // 
      // SpecifyLicenseServerPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(500, 370);
      this.Name = "SpecifyLicenseServerPage";
      this.Text = "EnterLicenseServerPage";
      this.VisibleChanged += new System.EventHandler(this.SpecifyLicenseServerPage_VisibleChanged);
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
