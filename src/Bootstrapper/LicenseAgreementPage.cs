/*
 * Shows the license text as rich text and keeps Next disabled until the accept box is checked. The
 * Load handler disables Next, and the check box handler then makes Next follow the box's state.
 * When the page becomes visible, it is skipped if WizardFrame.productInstalled is set. Otherwise
 * it loads an embedded RTF file named after the current language code, falling back to the enus
 * file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Bootstrapper
{
    public class LicenseAgreementPage : WizardPage
    {
        private System.ComponentModel.IContainer components;
        private CheckBox acceptCheckBox;
        private RichTextBox licenseInfoRtf;

        public LicenseAgreementPage()
        {
            InitializeComponent();
      
      headerLabel.Text = "~" + "EndUserLicenseAgreement";
      infoLabel.Text = "~" + "ReadLicenseAgreementCarefully";
    }

    private void LicenseAgreementPage_Load(object sender, System.EventArgs e)
    {
            // Runs on Load, before the user can touch the box. acceptCheckBox_CheckedChanged is
            // the only code here that enables Next again.
            nextButton.Enabled = false;
    }

    private void LicenseAgreementPage_VisibleChanged(object sender, System.EventArgs e)
    {
            // Any exception while choosing or loading the file is swallowed, and the text box then
            // keeps what it held.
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
                        string fileName = "agreement-enus.rtf";

                        if (WizardFrame.translationTable.currentLanguage != null)
                        {
                            // Example: a langXmlCode of "AbCd" gives "agreement-abcd.rtf", in the
                            // same lower-case form as the default name.
                            fileName = "agreement-" + WizardFrame.translationTable.currentLanguage.langXmlCode.ToLower() + ".rtf";
                        }

                        Stream stream;

                        // The stream is disposed at the end of this block. The variable is reused
                        // for the fallback, which gets its own using block.
                        using (stream = WizardFrame.GetEmbeddedFileStream(fileName))
                        {
                            if (stream != null)
                            {
                      licenseInfoRtf.LoadFile(stream, RichTextBoxStreamType.RichText);                          
                            }
                            else
                            {
                                // Reached when GetEmbeddedFileStream returns null for the language
                                // file. If the default file is also null, nothing is loaded.
                                using (stream = WizardFrame.GetEmbeddedFileStream("agreement-enus.rtf"))
                      {
                          if (stream != null)
                          {
                              licenseInfoRtf.LoadFile(stream, RichTextBoxStreamType.RichText);
                          }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
    }

    private void acceptCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
            nextButton.Enabled = acceptCheckBox.Checked;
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
      this.licenseInfoRtf = new System.Windows.Forms.RichTextBox();
      this.acceptCheckBox = new System.Windows.Forms.CheckBox();
      this.header.SuspendLayout();
      this.footer.SuspendLayout();
      this.infoPanel.SuspendLayout();
      this.mainPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // mainPanel
      // 
      this.mainPanel.Controls.Add(this.acceptCheckBox);
      this.mainPanel.Controls.Add(this.licenseInfoRtf);
      // 
      // licenseInfoRtf
      // 
      this.licenseInfoRtf.BackColor = System.Drawing.SystemColors.Window;
      this.licenseInfoRtf.Location = new System.Drawing.Point(15, 24);
      this.licenseInfoRtf.Name = "licenseInfoRtf";
      this.licenseInfoRtf.ReadOnly = true;
      this.licenseInfoRtf.Size = new System.Drawing.Size(473, 143);
      this.licenseInfoRtf.TabIndex = 0;
      this.licenseInfoRtf.Text = "";
      // 
      // acceptCheckBox
      // 
      this.acceptCheckBox.AutoSize = true;
      this.acceptCheckBox.Location = new System.Drawing.Point(15, 188);
      this.acceptCheckBox.Name = "acceptCheckBox";
      this.acceptCheckBox.Size = new System.Drawing.Size(164, 17);
      this.acceptCheckBox.TabIndex = 1;
      this.acceptCheckBox.Text = "~I_AcceptLicenseAgreement";
      this.acceptCheckBox.UseVisualStyleBackColor = true;
      this.acceptCheckBox.CheckedChanged += new System.EventHandler(this.acceptCheckBox_CheckedChanged);
      // 
      // LicenseAgreementPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(500, 370);
      this.Name = "LicenseAgreementPage";
      this.Text = "LicenseAgreementPage";
      this.Load += new System.EventHandler(this.LicenseAgreementPage_Load);
      this.VisibleChanged += new System.EventHandler(this.LicenseAgreementPage_VisibleChanged);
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
