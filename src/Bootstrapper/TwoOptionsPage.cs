/*
 * Base page with two radio buttons in the main panel, option 1 checked by default. Subclasses set
 * the texts and handle changes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Bootstrapper
{
    public class TwoOptionsPage : WizardPage
    {
      private System.ComponentModel.IContainer components;

      public RadioButton option1RadioButton;
      public RadioButton option2RadioButton;

      public TwoOptionsPage()
      {
        InitializeComponent();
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
      this.option1RadioButton = new System.Windows.Forms.RadioButton();
      this.option2RadioButton = new System.Windows.Forms.RadioButton();
      this.header.SuspendLayout();
      this.footer.SuspendLayout();
      this.infoPanel.SuspendLayout();
      this.mainPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // mainPanel
      // 
      this.mainPanel.Controls.Add(this.option2RadioButton);
      this.mainPanel.Controls.Add(this.option1RadioButton);
      // 
      // option1RadioButton
      // 
      this.option1RadioButton.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
      this.option1RadioButton.Checked = true;
      this.option1RadioButton.Location = new System.Drawing.Point(46, 33);
      this.option1RadioButton.Name = "option1RadioButton";
      this.option1RadioButton.Size = new System.Drawing.Size(442, 70);
      this.option1RadioButton.TabIndex = 0;
      this.option1RadioButton.TabStop = true;
      this.option1RadioButton.Text = "* Option 1 *";
      this.option1RadioButton.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      this.option1RadioButton.UseVisualStyleBackColor = true;
      // 
      // option2RadioButton
      // 
      this.option2RadioButton.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
      this.option2RadioButton.Location = new System.Drawing.Point(46, 129);
      this.option2RadioButton.Name = "option2RadioButton";
      this.option2RadioButton.Size = new System.Drawing.Size(442, 70);
      this.option2RadioButton.TabIndex = 1;
      this.option2RadioButton.Text = "* Option 2 *";
      this.option2RadioButton.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      this.option2RadioButton.UseVisualStyleBackColor = true;
      // 
      // TwoOptionsPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(500, 370);
      this.Name = "TwoOptionsPage";
      this.Text = "FullInstallOrLinkPage";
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
