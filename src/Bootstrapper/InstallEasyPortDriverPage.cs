/*
 * Wizard page that offers to install a driver. Each time it is shown it preselects the install
 * option unless WizardFrame.easyPortDriverInstalled is set, and it skips itself during an
 * uninstall run. When the first option is chosen, Next runs WizardFrame.InstallEasyPortDriver with
 * the main frame hidden, then lets the base WizardPage advance.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvsaZa;

namespace Bootstrapper
{
    /// <summary>
    /// Install EasyPort driver setup page
    /// </summary>
    public class InstallEasyPortDriverPage : WizardPage
    {

        #region Windows Form Designer generated code
        /// <summary>
        /// Designer variable
        /// </summary>
        private IContainer components;
        /// <summary> 
        /// options radio button
        /// </summary>
        public System.Windows.Forms.RadioButton option1RadioButton;
        /// <summary>
        /// The two buttons share mainPanel, so checking one clears the other; option1RadioButton is
        /// the one that triggers the install and is checked by default in the designer.
        /// </summary>
        public System.Windows.Forms.RadioButton option2RadioButton;
        #endregion

        //-----------------------------------------------------------------------------
        /// <summary>
        /// constructor
        /// </summary>
        public InstallEasyPortDriverPage()
        {
            InitializeComponent();
            // Only the header is translated here, with its ProductX placeholder replaced;
            // infoLabel and the option texts are assigned the raw tilde-prefixed keys.
            headerLabel.Text  = WizardFrame.GetTranslation("~InstallProductXDrivers").Replace("ProductX", "EasyPort");
            infoLabel.Text    = "~InstructionInstallEasyPortDriver";
            option1RadioButton.Text = "~OptionInstallEasyPortDriver";
            option2RadioButton.Text = "~OptionDontInstallEasyPortDriver";
        }


        //-----------------------------------------------------------------------------
        private void InstallEasyPortDriverPage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    // During an uninstall the page passes control on through SkipPage and none of
                    // the controls below are touched.
                    if (WizardFrame.cl_uninstall)
                    {
                        SkipPage();
                        return;
                    }

                    headerLabel.Text  = WizardFrame.GetTranslation("~InstallProductXDrivers").Replace("ProductX", "EasyPort");
                    // The radio state follows the installed flag each time the page appears,
                    // discarding any earlier choice: not installed selects the install option,
                    // installed selects the other one.
                    option1RadioButton.Checked = !WizardFrame.easyPortDriverInstalled;
                    option2RadioButton.Checked = WizardFrame.easyPortDriverInstalled;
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
                // If InstallEasyPortDriver throws, the catch swallows it, the Show calls and
                // base.nextButton_Click are skipped, and the wizard does not advance.
                if (option1RadioButton.Checked)
                {
                    WizardFrame.frame.Hide();
                    WizardFrame.InstallEasyPortDriver();
                    WizardFrame.frame.Show();
                    WizardFrame.frame.BringToFront();
                }

                base.nextButton_Click(sender, e);
            }
            catch {}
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
            // InstallEasyPortDriverPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "InstallEasyPortDriverPage";
            this.Text = "InstallEasyPortDriverPage";
            this.VisibleChanged += new System.EventHandler(this.InstallEasyPortDriverPage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
