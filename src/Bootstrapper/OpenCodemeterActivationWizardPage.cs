/*
 * This page asks whether to activate the ticket held in WizardFrame.ticket. It is shown only
 * during an install, only when CodeMeter is needed and only when a ticket is present. It displays
 * the ticket, and if the first option is chosen, Next opens the FluidToolsWizard dialog modally
 * with the same settings that CodemeterActivationWizardDialog passes, then continues with base
 * navigation. Unlike that page, this one leaves the main frame visible behind the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Bootstrapper
{
    public class OpenCodemeterActivationWizardPage : WizardPage
    {
        private IContainer components;
        private Label Label_ticketNumber;
        private Label Label_ticketNumberDes;
        private RadioButton RB_option2;
        private RadioButton RB_option1;

        public OpenCodemeterActivationWizardPage()
        {
            InitializeComponent();
            headerLabel.Text = "~QuestionActivateTicket";
            infoLabel.Text = "~InstructionActivateTicket";

            // The designer leaves both options unchecked, so activation is preselected here.
            RB_option1.Checked = true;
        }

        private void OpenCodemeterActivationWizardPage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    // codeMeterNeeded is set by CodeMeterForActivationInstallationPage when that
                    // page is shown. The page is also skipped for either uninstall flag or an
                    // empty ticket.
                    if (WizardFrame.uninstallProduct || WizardFrame.cl_uninstall || !WizardFrame.codeMeterNeeded || String.IsNullOrWhiteSpace(WizardFrame.ticket))
                    {
                        SkipPage();
                        return;
                    }

                    // Replaces the designer's placeholder text with the actual ticket.
                    Label_ticketNumber.Text = WizardFrame.ticket;
                }
            }
            catch { }
        }

        protected override void nextButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (RB_option1.Checked)
                {
                    using (FluidToolsWizard.WizardFrame wizard = new FluidToolsWizard.WizardFrame())
                    {
                        wizard.StartLang = WizardFrame.translationTable.currentLanguage.langXmlCode;
                        wizard.StartPosition = FormStartPosition.CenterScreen;
                        if (!String.IsNullOrWhiteSpace(WizardFrame.ticket))
                        {
                            // The static ticketIds list is cleared first, so only the current
                            // ticket is passed.
                            FluidToolsWizard.WizardFrame.ticketIds.Clear();
                            FluidToolsWizard.WizardFrame.ticketIds.Add(WizardFrame.ticket);
                        }
                        if (WizardFrame.isFluidsimInstallation)
                        {
                            wizard.CalledFromFluidSIM = true;
                        }
                        if (WizardFrame.isHelpPdfEmbedded)
                        {
                            wizard.HelpDelegate = new FluidToolsWizard.WizardFrame.HelpDelegateType(WizardFrame.HelpCallbackFn);
                        }
                        wizard.ShowDialog();
                    }
                }
                // Runs after the dialog closes and is disposed, and also when option 2 is chosen.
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
            this.Label_ticketNumberDes = new System.Windows.Forms.Label();
            this.Label_ticketNumber = new System.Windows.Forms.Label();
            this.RB_option1 = new System.Windows.Forms.RadioButton();
            this.RB_option2 = new System.Windows.Forms.RadioButton();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.RB_option2);
            this.mainPanel.Controls.Add(this.RB_option1);
            this.mainPanel.Controls.Add(this.Label_ticketNumber);
            this.mainPanel.Controls.Add(this.Label_ticketNumberDes);
            // 
            // Label_ticketNumberDes
            // 
            this.Label_ticketNumberDes.Location = new System.Drawing.Point(12, 32);
            this.Label_ticketNumberDes.Name = "Label_ticketNumberDes";
            this.Label_ticketNumberDes.Size = new System.Drawing.Size(140, 23);
            this.Label_ticketNumberDes.TabIndex = 0;
            this.Label_ticketNumberDes.Text = "~TicketNumber";
            this.Label_ticketNumberDes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Label_ticketNumber
            // 
            this.Label_ticketNumber.AutoSize = true;
            this.Label_ticketNumber.Location = new System.Drawing.Point(158, 37);
            this.Label_ticketNumber.Name = "Label_ticketNumber";
            this.Label_ticketNumber.Size = new System.Drawing.Size(40, 13);
            this.Label_ticketNumber.TabIndex = 1;
            this.Label_ticketNumber.Text = "XYZ12";
            // 
            // RB_option1
            // 
            this.RB_option1.AutoSize = true;
            this.RB_option1.Location = new System.Drawing.Point(15, 84);
            this.RB_option1.Name = "RB_option1";
            this.RB_option1.Size = new System.Drawing.Size(101, 17);
            this.RB_option1.TabIndex = 2;
            this.RB_option1.TabStop = true;
            this.RB_option1.Text = "~ActivateTicket";
            this.RB_option1.UseVisualStyleBackColor = true;
            // 
            // RB_option2
            // 
            this.RB_option2.AutoSize = true;
            this.RB_option2.Location = new System.Drawing.Point(15, 131);
            this.RB_option2.Name = "RB_option2";
            this.RB_option2.Size = new System.Drawing.Size(132, 17);
            this.RB_option2.TabIndex = 3;
            this.RB_option2.TabStop = true;
            this.RB_option2.Text = "~DoNotActivateTicket";
            this.RB_option2.UseVisualStyleBackColor = true;
            // 
            // OpenCodemeterActivationWizardPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "OpenCodemeterActivationWizardPage";
            this.VisibleChanged += new System.EventHandler(this.OpenCodemeterActivationWizardPage_VisibleChanged);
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
