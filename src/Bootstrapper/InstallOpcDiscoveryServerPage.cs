/*
 * This page offers to install the OPC UA Local Discovery Server, with "don't install" preselected.
 * It is skipped for uninstall runs and for users without admin rights. When shown, it rebuilds the
 * translated texts, and if WizardFrame reports the server as installed, it forces the "don't
 * install" option. On Next, with the install option chosen and admin rights still present, the
 * main frame is hidden while WizardFrame.InstallOpcDiscoveryServer runs and is shown again before
 * normal navigation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvsaZa;

namespace Bootstrapper
{
    public class InstallOpcDiscoveryServerPage : WizardPage
    {

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        public RadioButton option1RadioButton;
        public RadioButton option2RadioButton;

        public InstallOpcDiscoveryServerPage()
        {
            InitializeComponent();
            // The placeholder "ProductX" in the translated template is replaced by the quoted
            // server name. Example: "Install ProductX drivers" becomes "Install 'OPC UA Local
            // Discovery Server' drivers".
            headerLabel.Text = WizardFrame.GetTranslation("~InstallProductXDrivers").Replace("ProductX", "'OPC UA Local Discovery Server'");
            infoLabel.Text = "~InstructionInstallLocalDiscoveryServer";
            option1RadioButton.Text = WizardFrame.GetTranslation("~OptionInstallLocalDiscoveryServer") + "\n\n" + WizardFrame.GetTranslation("~AdministrativePrivilegesAreRequired");
            option2RadioButton.Text = "~OptionDontInstallLocalDiscoveryServer";
            // This overrides the designer default, which checks option 1.
            option1RadioButton.Checked = false;
            option2RadioButton.Checked = true;

        }

        private void InstallOpcDiscoveryServerPage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // The test runs before the Visible check, so it is evaluated on every visibility
                // change, including when the page is being hidden.
                if (WizardFrame.cl_uninstall || !EvsaZa.Tools.IsUserAdmin())
                {
                    SkipPage();
                    return;
                }
                if (Visible)
                {
                    // Texts are rebuilt on each show so they use the current language.
                    headerLabel.Text = WizardFrame.GetTranslation("~InstallProductXDrivers").Replace("ProductX", "'OPC UA Local Discovery Server'");
                    option1RadioButton.Text = WizardFrame.GetTranslation("~OptionInstallLocalDiscoveryServer")
                        + "\n\n" + WizardFrame.GetTranslation("~AdministrativePrivilegesAreRequired");
                    
                    WizardFrame.CheckOpcDiscoveryServerInstallation();

                    // An existing installation forces "don't install" but does not force the
                    // reverse; otherwise the user's last choice is kept.
                    if (WizardFrame.opcDiscoveryServerInstalled)
                    {
                        option1RadioButton.Checked = false;
                        option2RadioButton.Checked = true;
                    }
                }
            }
            catch { }
        }

        protected override void nextButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Admin rights are checked again at click time, not only when the page was shown.
                if (option1RadioButton.Checked && Tools.IsUserAdmin())
                {
                    WizardFrame.frame.Hide();
                    WizardFrame.InstallOpcDiscoveryServer();
                    WizardFrame.frame.Show();
                    WizardFrame.frame.BringToFront();
                }
                // Base navigation runs whether or not the install was performed.
                base.nextButton_Click(sender, e);
            }
            catch { }
        }

        #region Designer Code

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
            this.VisibleChanged += new System.EventHandler(this.InstallOpcDiscoveryServerPage_VisibleChanged);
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
